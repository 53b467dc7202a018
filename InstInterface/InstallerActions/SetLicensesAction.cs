/*
 * Writes each license's content to disk, unpacks it, and then deletes the saved archive, all as
 * child steps of one composite action. Do builds three child steps per license, in this order:
 * save, extract into the archive's own folder, then delete. The composite is given this action's
 * product, processor and progress range and run once, and its result becomes Do's result. Save
 * paths come from CustomSaveDir when it is set, otherwise from a resource format filled with the
 * install directory and product details.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;

namespace InstInterface.InstallerActions
{
    public class SetLicensesAction : InstallerAction
    {
        /// <summary>
        /// Holds the child steps built in Do so that they all run together; it is created with the
        /// instance and Do only appends to it.
        /// </summary>
        private CompositeAction mPackAction = new CompositeAction();
        private List<ILicense> mLicenses;
        private string customInstallDir;

        public override string Name
        {
            get { return ResourceService.I.GetString(5692); }
        }

        /// <summary>
        /// 需要释放打开程序的许可证
        /// </summary>
        public List<ILicense> Licenses
        {
            get { return mLicenses; }
            set { mLicenses = value; }
        }

        /// <summary>
        /// 如果Processor为空，则把许可证保存在该目录
        /// </summary>
        public string CustomInstallDir
        {
            get { return customInstallDir; }
            set { customInstallDir = value; }
        }

        private ProductDescription customProduct;
        /// <summary>
        /// 如果Product为空，则以该产品信息计算路径
        /// </summary>
        public ProductDescription CustomProduct
        {
            get { return customProduct; }
            set { customProduct = value; }
        }

        private string customSaveDir;
        /// <summary>
        /// 如果不为空，则以该目录保存许可证
        /// </summary>
        public string CustomSaveDir
        {
            get { return customSaveDir; }
            set { customSaveDir = value; }
        }

        private string localExtractDirectory;
        public string LocalExtractDirectory
        {
            get
            {
                return localExtractDirectory;
            }
            set
            {
                localExtractDirectory = value;
            }
        }

        public override bool Do()
        {
            List<string> copyLicenses;
            string installDir;
            copyLicenses = new List<string>();

            // Licenses must be assigned before Do, since it is enumerated directly.
            foreach (ILicense license in Licenses)
            {
                string savePath;
                // A set CustomSaveDir overrides path building, so every license is written to the
                // same file in that folder.
                if (string.IsNullOrEmpty(CustomSaveDir))
                {
                    // With no Processor, the install directory falls back to CustomInstallDir.
                    installDir = Processor == null ? CustomInstallDir : Processor.InstallPath;
                    ProductDescription productDescription = null;
                    // Either Product or CustomProduct must be non-null, because Locale, Name and
                    // Version are read from the chosen description below.
                    if (Product != null)
                    {
                        productDescription = Product.ProductDescription;

                    }
                    else
                    {
                        productDescription = CustomProduct;
                    }

                    // Resource 5732 is used as a format string, filled with the install directory,
                    // locale, name, version and LocalExtractDirectory in that order.
                    savePath = string.Format(ResourceService.I.GetString(5732),
                        installDir, productDescription.Locale, productDescription.Name, productDescription.Version, LocalExtractDirectory);
                }
                else
                {
                    // The folder is created here so that the later save step has somewhere to
                    // write.
                    Directory.CreateDirectory(CustomSaveDir);
                    savePath = Path.Combine(CustomSaveDir, "license.zip");
                }

                copyLicenses.Add(savePath);

                SaveFileAction saveFile = new SaveFileAction();
                saveFile.SavePath = savePath;
                saveFile.FileContent = license.Content;
                mPackAction.Actions.Add(saveFile);

                ExtractFilesAction extract = new ExtractFilesAction();
                // The archive is unpacked into the same folder it was saved to.
                extract.TargetDir = Path.GetDirectoryName(savePath);
                extract.ArchivePath = savePath;
                extract.NeedRegister = true;
                extract.FilesOnly = true;
                mPackAction.Actions.Add(extract);

                CustomAction deleteLicense = new CustomAction();
                deleteLicense.CustomName = ResourceService.I.GetString(5790);
                // The delete step waits one second on the running thread, then deletes on a new
                // thread, so it returns true even when the delete or thread start fails.
                deleteLicense.DoFunc = delegate
                {
                    Thread.Sleep(1000);
                    ThreadStart ts = delegate
                    {
                        try
                        {
                            File.Delete(savePath);
                        }
                        catch
                        {
                            return;
                        }
                    };
                    try
                    {
                        Thread t = new Thread(ts);
                        t.Start();
                    }
                    catch
                    {
                    }
                    return true;
                };
                mPackAction.Actions.Add(deleteLicense);
            }

            // These are set after every child step has been added and just before the composite
            // runs.
            mPackAction.Product = Product;
            mPackAction.Processor = this.Processor;
            mPackAction.StartPercent = StartPercent;
            mPackAction.EndPercent = EndPercent;

            return mPackAction.Do();
        }

        /// <summary>
        /// Undo does nothing here, and the composite's own Undo is never called from this action.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
