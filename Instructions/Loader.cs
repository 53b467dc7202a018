/*
 * Describes one product package to an installer framework, where the Instructions subclass
 * supplies ProductInstallInstructionBase with a product description, prerequisite checks,
 * shortcuts, a run-after-install target and ordered action lists for install, uninstall and
 * update. Each action carries a StartPercent, and within each list the values never fall in the
 * order the actions are added. UpdateActions reuses the install and uninstall lists and rescales
 * them into the lower and upper halves of a 0 to 100 range. Several members branch on a fixed
 * name-prefix test that is false for this product's literal name, so only one side of each branch
 * runs. The private helpers read, rebuild or delete a modules settings XML file under the roaming
 * application data folder, and one of them runs as the final install action.
 */
using InstInterface;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Instructions
{
    public class Loader
    {
        /// <summary>
        /// Returns the runtime type of a fresh Loader, which is the same as typeof(Loader) and not
        /// the type of the Instructions class below.
        /// </summary>
        public static Type Init()
        {
            return new Loader().GetType();
        }
    }
    /// <summary>
    /// Holds no fields of its own; every property and list is rebuilt on each call from literals
    /// and base-class members such as InstallProductPath, UpdatedProduct, Licenses and
    /// ImportOldSettings.
    /// </summary>
    public class Instructions: ProductInstallInstructionBase
    {
        /// <summary>
        /// Both settings go to the base class when the object is created, before any description,
        /// requirement or action list is requested.
        /// </summary>
        public Instructions()
        {            
            AddCustomParam("IsDemoWithLicense", "true");
            OnlyUpdateOldVersion = true;
        }

        /// <summary>
        /// Builds a new ProductDescription on every read, so each access repeats the icon decoding
        /// and returns a separate object; GetShortcuts reads it several times per shortcut name.
        /// The name-prefix test inside the initializer is false, so UninstallIconName takes the
        /// second path, and ToLowerInvariant leaves each of the three links fully lower case,
        /// including the locale segment.
        /// </summary>
        public override ProductDescription ProductDescription
        {
            get
            {
                ProductDescription retVal = new ProductDescription()
                {
                    Manufacturer = "CyneRex",
                    Name = "GallaNo Demo",
                    TypeID = "b25f21f0-5270-414c-aa1a-2d768ad7d572",
                    BuildDate = new DateTime(2017, 1, 27),
                    Version = "2.6.2.0",
                    Locale = "RU",
                    ProductType = ProductTypeEnum.Trial,
                    UninstallIconName = "GallaNo Demo".StartsWith("GallaNo MCS") ? "\\Progs\\GallaNoMCS.exe" : "\\Progs\\GallaNo.exe",
                    HelpLink = "http://vendor.example/RU/products/main/".ToLowerInvariant(),
                    URLInfoAbout = "http://vendor.example/RU/products/main/".ToLowerInvariant(),
                    URLUpdateInfo = "http://vendor.example/RU/products/main/".ToLowerInvariant(),
                };
                // A failed decode is swallowed by the empty catch, so the description is still
                // returned, with Icon left at whatever the base type sets by default.
                try
                {
                    retVal.Icon = Base64ToImage("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAIGNIUk0AAHolAACAgwAA+f8AAIDpAAB1MAAA6mAAADqYAAAXb5JfxUYAAAAJcEhZcwAACxIAAAsSAdLdfvwAAAPtSURBVDhPTZNvSBtnHIB/d2d6iYl3GuOyuNR6NfGS06rzzNR2UI26rBv9Q1tZCxvtKIyhbFiUfRCKZWMwUVZZmTCZJYoRNY0Gk2DUUoyRNlo7VsfEdqtLYqoxtUnqXGNidLu4fdgLD++3h+d9+f1gdXUVVrxeCIfD4Gw6i862N0COVIzOttXtfVRWgLna6+MKaVoShqKIRYqgE0/WYNJmhsnxsX3A5/OB1+NBQglBw/vY9NdXEVdr447zetOuo7kx7rh+Ne6q027dv1yO3RJD0uSSD+6MGmHSakY4AAKBAAS4ikTB9Gfv7gvm2ur5C5218dgiBO82fBp3NF1Kn7lSKhhl5bilQIob6TR8MIfA7iwtY+Bf84N/dQ1JCGaazyUEXH7jpvNaU3SquTHmaP74levLC8+mLpRJbeVZrpEyBT1Epy0O58lShlgZD/z+AKxxknAmIM0EcH/wBTbbWkfea7m87mypl7m++sQ3dUWrdFxS5ds/0PgsJ9mXY2dL/PYzqqNWHZMGAZ8HAu7lxBOQRgKwgNfN/6nt86SZlovJrmsfCiYvatJNRRLT2Kk8T2iRiGw9JLfDC2RkvLZ43aZjPMAdZMPnQVokgH+TCkR3Jp//yGoQdlLJeGsmT6TPSU41aQ4V2s6wwa158lXElRrn7m3bafZPq66wACq1lejCQBfeJsYyOcFIp5zP9uWTVBctUre9jjm6KFH2kIq8az1Br4QekZGtB6kxrmB7/Dy7bqmivYAC8DtkvDc65ELtTUr0i0lDPjaVCH+1HSfne4uynuoZqcZw5DWVrfrgOxO1mtWRKnpzorbEP3GOKRrVMSTwECC/lSC3u9WSBXOVbH3NkhILj4t2Nuwpf9lOKVb07CFPDyOZM5UfzhqtYH42H1Mzo9WqJbOuSGR978gBwBBEoM8Ts/bTyt/9djIacRC7O05iL3qP2H0xQ273H1ev6/Pk1EDBQaG5khHYtAxurM49YD9JYdYaFQYdN24Ie948nD1QQT0JThHx6Ayxt+Mg/o46iL3wfWLnx1L62Q80lWGuUOIjBRLswQk1NqbLR8dqGIQDEgX4d5RY0VUo8z+fFsUSgugUuRed5gTzKdH+t1VBQ7Eiw3hMgUW+b0A70wD6qWQwZAv2AR6K4O2SpEU9I/ebtOpgeE4U3ZwnYi/nRLERLR00FCqCxsocm6UmF+NmBQ2EwpDYm+f/ASgC2E25UNDDyDMNJcqNvhI63F2k3LhVnLvZW0qH+lll+qBGyRs8qkC8Kyuoe/kp/MvyPsAZMb0qVWisUAuGq9Qv+t6iM7qUlKiXzRUPV6lCxgoV3sOQwsSk/vHbY/C43f/DDf8AFY3PvOIVCJ8AAAAASUVORK5CYII=");
                }
                catch
                {
                }
                return retVal;
            }
        }

        /// <summary>
        /// Requirements are returned in a fixed order: the WMI check, the warning check, the .NET
        /// Framework check, three Visual C++ runtime packages and then the running-process checks.
        /// </summary>
        public override List<InstInterface.Requirements.ProductRequirement> GetRequirements()
        {
            List<InstInterface.Requirements.ProductRequirement> retVal = new List<InstInterface.Requirements.ProductRequirement>()
            {
                 new InstInterface.Requirements.WMIRequirement(),
                 new InstInterface.Requirements.BitGuardWarningRequirement(),
            };

            // Code 0 is plain success, and 1641 and 3010 are the standard Windows Installer codes
            // for a restart started or needed, so they appear in both SuccessCodes and
            // RebootCodes.
            retVal.Add(new InstInterface.Requirements.DotNetFrameworkRequirement()
            {
                VersionDotNet = "v4.0 Full",
                ResourceName = "dotnet",
                Parameters = "/norestart",
                SuccessCodes = new List<int> {0, 1641, 3010},
                RebootCodes = new List<int> { 1641, 3010 },
            });

            // The three runtime packages differ only in resource name, version label and link;
            // each runs with quiet, no-restart switches and accepts the exit codes listed in
            // SuccessCodes as success.
            retVal.Add(new InstInterface.Requirements.RedistributableRequirement()
            {
                ResourceName = "vcredist2010x86",
                Version = "2010 x86",
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=5555",
                Parameters = "/q /norestart",
                SuccessCodes = new List<int> { 0, 3010, 5100}
            });

            retVal.Add(new InstInterface.Requirements.RedistributableRequirement()
            {
                ResourceName = "vcredist2010x64",
                Version = "2010 x64",
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=14632",
                Parameters = "/q /norestart",
                SuccessCodes = new List<int> { 0, 3010, 5100}
            });

            retVal.Add(new InstInterface.Requirements.RedistributableRequirement()
            {
                ResourceName = "vcredist2013x86",
                Version = "2013 x86",
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=40784",
                Parameters = "/q /norestart",
                SuccessCodes = new List<int> { 0, 3010, 5100 }
            });

            // This process check is added unconditionally, before the name-prefix test below
            // decides whether a second one is added.
            retVal.Add(new InstInterface.Requirements.RunningProcessRequirement()
            {
                ProcessName = "GallaNoMCS"
            });

            // The literal name never starts with "GallaNo MCS", so both process checks are
            // added here. GallaNoMCS is checked regardless of the name.
            if (!"GallaNo Demo".StartsWith("GallaNo MCS"))
            {
                retVal.Add(new InstInterface.Requirements.RunningProcessRequirement()
                {
                    ProcessName = "GallaNo"
                });
            }
            // With the fixed name, the returned list holds eight requirements.
            return retVal;
        }

        /// <summary>
        /// The path is relative to the application data folder; the base class combines the two when
        /// an uninstall removes the product's data.
        /// </summary>
        public override string ProductAppDataPath
        {
            get
            {
                // The prefix test is false for the literal name, so the getter always returns the
                // shorter two-level folder path below.
                if ("GallaNo Demo".StartsWith("GallaNo MCS"))
                {
                    return "CyneRex\\GallaNo\\2\\GallaNoTrainer";
                }

                return "CyneRex\\GallaNo\\2";
            }
        }
        /// <summary>
        /// Actions are added in StartPercent order: register at 0, extract at 10, the update-only
        /// copies at 80 and 85, uninstaller at 90, licenses at 95 and the module-file trim at 98.
        /// UpdateActions later halves these values.
        /// </summary>
        protected override List<InstInterface.InstallerActions.InstallerAction> InstallActions()
        {
            List<InstInterface.InstallerActions.InstallerAction> retVal = new List<InstInterface.InstallerActions.InstallerAction>();

            InstInterface.InstallerActions.RegisterProductAction registerAction = new InstInterface.InstallerActions.RegisterProductAction()
            {
                StartPercent = 0
            };

            // NeedRegister and FromStream are set on the extract action, which unpacks the
            // embedded Product.pack resource into InstallProductPath.
            InstInterface.InstallerActions.ExtractFilesAction extractAction = new InstInterface.InstallerActions.ExtractFilesAction()
            {
                StartPercent = 10,
                NeedRegister = true,
                FromStream = true,
                ArchiveResource = "Product.pack",
                TargetDir = InstallProductPath
            };

            // Stays null for a fresh install; it is built below only when UpdatedProduct is set,
            // and it is added to the list under that same test.
            InstInterface.InstallerActions.CopyFolderAction copyOldRC2Action = null;

            // Importing settings is switched on here only for an old-style install; otherwise
            // ImportOldSettings keeps whatever value the base class already holds.
            if (UpdatedProduct != null)
            {
                if (UpdatedProduct.OldInstallStyle)
                {
                    ImportOldSettings = true;
                }

                // Copies the previous install's Progs\RC2 folder into the same relative place
                // under the new install path.
                copyOldRC2Action = new InstInterface.InstallerActions.CopyFolderAction()
                {
                    StartPercent = 80,
                    FolderPath = Path.Combine(UpdatedProduct.InstallDir, "Progs\\RC2"),
                    CopyFolderPath = Path.Combine(InstallProductPath, "Progs\\RC2")
                };
            }

            //copy configs
            InstInterface.InstallerActions.CopyFolderAction copyConfigsAction = null;
            // Is built whenever ImportOldSettings is true, but is added below only when
            // UpdatedProduct is set and uses the old install style. Its source is
            // UpdatedProduct.InstallDir, so it depends on an updated product being present.
            if (ImportOldSettings)
            {
                copyConfigsAction = new InstInterface.InstallerActions.CopyFolderAction()
                {
                    StartPercent = 85,
                    WhiteList = new List<string>() {
                        "JsdatiCaptcha.dll.config",
                        "MicrosoftTranslate.dll.config",
                        "RipCaptcha.dll.config",
                        "RuCaptcha.dll.config",
                        "RuoKuaiCaptcha.dll.config",
                        "SmsActivate.dll.config",
                        "SmsReg.dll.config",
                        "SmsVk.dll.config",
                        "UuwiseCaptcha.dll.config",
                        "YandexTranslate.dll.config",
                        "CyneRex.Spintax.ArticleForge.dll.config",
                        "CyneRex.Spintax.WordAi.dll.config",
                        "Anti-Captcha.dll.config",
                        "BaiduTranslate.dll.config",
                        "BypassCaptcha.dll.config",
                        "GallaNo2.dll.config",
                        "CaptchaBot.dll.config",
                        "DeathByCaptcha.dll.config",
                        "DeCaptcher.dll.config",
                        "GoogleTranslate.dll.config",
                        "GoogleTranslateGet.dll.config",
                        "GoogleTranslateViaWebInterface.dll.config",
                        "ImageDecodersCaptchaModule.dll.config",
                        "ImageTyperzCaptchaModule.config",
                        "ImageTyperzCaptchaModule.dll.config",
            },
                    FolderPath = UpdatedProduct.InstallDir + "\\Progs",
                    CopyFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CyneRex\\Configs",
                };
            }

            // The uninstaller is created from this assembly's name and the "uninstall" resource,
            // so the DLL name must match the built assembly name.
            var createUninstallerAction = new InstInterface.InstallerActions.CreateUninstallerAction()
            {
                StartPercent = 90,
                UninstallDllName = "Instructions.dll",
                UninstallResourceName = "uninstall"
            };

            // Passes the Licenses held by the base class to the action, and LocalExtractDirectory
            // is relative, naming the Progs folder.
            var setLicensesAction = new InstInterface.InstallerActions.SetLicensesAction()
            {
                StartPercent = 95,
                Licenses = this.Licenses,
                LocalExtractDirectory = @"Progs"
            };

            // Runs DeleteZLModuleDescriptions as the last install step; that method returns true
            // on every path, so it never reports this action as failed.
            var deleteZLDescriptionsAction = new InstInterface.InstallerActions.CustomAction()
            {
                CustomName = "Delete CyneRex module description",
                StartPercent = 98,
                DoFunc = DeleteZLModuleDescriptions
            };
            // The order of Add calls sets the run order, and it matches the ascending StartPercent
            // values, with the two update copies placed between extract and uninstaller creation.
            retVal.Add(registerAction);
            retVal.Add(extractAction);
            if (UpdatedProduct != null)
            {
                retVal.Add(copyOldRC2Action);
                if (UpdatedProduct.OldInstallStyle)
                {
                    retVal.Add(copyConfigsAction);
                }

            }
            retVal.Add(createUninstallerAction);
            retVal.Add(setLicensesAction);
            retVal.Add(deleteZLDescriptionsAction);
            return retVal;
        }

        /// <summary>
        /// Removal runs in four steps: stop processes working in the install folder, read the
        /// recorded file list, delete those files and then unregister the product.
        /// </summary>
        protected override List<InstInterface.InstallerActions.InstallerAction> UninstallActions()
        {
            List<InstInterface.InstallerActions.InstallerAction> retVal = new List<InstInterface.InstallerActions.InstallerAction>();

            InstInterface.InstallerActions.KillProcessesAction killAction = new InstInterface.InstallerActions.KillProcessesAction()
            {
                StartPercent = 0,
                WorkingDirectory = InstallProductPath
            };

            // When no product is being updated, RegistryPath is an empty string rather than null.
            InstInterface.InstallerActions.GetFileListAction getFileListAction = new InstInterface.InstallerActions.GetFileListAction()
            {
                StartPercent = 0,
                RegistryPath = UpdatedProduct != null ? UpdatedProduct.RegistryPath : string.Empty
            };

            // PathList is read from getFileListAction once, here at construction, and that action
            // is added to the list ahead of this one.
            InstInterface.InstallerActions.RemoveFilesAction removeFilesAction = new InstInterface.InstallerActions.RemoveFilesAction()
            {
                StartPercent = 10,
                //call get pathlist from getfilelistaction
                PathList = getFileListAction.PathList,
            };

            // Updated passes UpdatedProduct along, so it is null when no older product is present.
            InstInterface.InstallerActions.UnregisterProductAction unregisterAction = new InstInterface.InstallerActions.UnregisterProductAction()
            {
                StartPercent = 90,
                Updated = UpdatedProduct
            };

            // The kill and file-list actions both start at 0, so their order in the list rather
            // than their percent decides which runs first.
            retVal.Add(killAction);
            retVal.Add(getFileListAction);
            retVal.Add(removeFilesAction);
            retVal.Add(unregisterAction);
            return retVal;
        }

        /// <summary>
        /// Returns the full install sequence followed by the full uninstall sequence, each with its
        /// percents rescaled into half of the range.
        /// </summary>
        protected override List<InstInterface.InstallerActions.InstallerAction> UpdateActions()
        {
            List<InstInterface.InstallerActions.InstallerAction> retVal = new List<InstInterface.InstallerActions.InstallerAction>();

            List<InstInterface.InstallerActions.InstallerAction> installActions = InstallActions();
            List<InstInterface.InstallerActions.InstallerAction> uninstallActions = UninstallActions();

            // Integer division maps install percents into 0 to 49, for example extract 10 to 5,
            // licenses 95 to 47 and the module trim 98 to 49.
            foreach (InstInterface.InstallerActions.InstallerAction action in installActions)
            {
                action.StartPercent = action.StartPercent / 2;
            }

            // Uninstall percents are shifted into 50 to 95, for example kill 0 to 50, remove 10 to
            // 55 and unregister 90 to 95.
            foreach (InstInterface.InstallerActions.InstallerAction action in uninstallActions)
            {
                action.StartPercent = 50 + action.StartPercent / 2;
            }

            // Install actions come first in the list, so every uninstall step, which also uses
            // InstallProductPath, runs after the new files are in place.
            retVal.AddRange(installActions);
            retVal.AddRange(uninstallActions);

            return retVal;
        }
        /// <summary>
        /// With the fixed name, five shortcuts are returned: a menu and desktop pair for each of
        /// the two executables, then one desktop shortcut for Diagnostic.exe.
        /// </summary>
        protected override List<ProductShortcut> GetShortcuts()
        {
            List<ProductShortcut> retVal = new List<ProductShortcut>();
            string installPath = InstallProductPath;
            ProductShortcut shortcutMenu;
            ProductShortcut shortcutDesktop;
            // The test is true here, so the GallaNo.exe shortcuts are always created for this
            // product.
            if (!"GallaNo Demo".StartsWith("GallaNo MCS"))
            {
                // The format puts the label first, then the locale and then the version, giving
                // "label locale version".
                shortcutMenu = new ProductShortcut()
                {
                    Destination = ShortcutDestinationEnum.ProgramsMenu,
                    Name = string.Format("{2} {0} {1}", ProductDescription.Locale, ProductDescription.Version, "GallaNo 2 Pro"),
                    IconLocation = Path.Combine(installPath, "Progs\\GallaNo.exe"),
                    TargetPath = Path.Combine(installPath, "Progs\\GallaNo.exe")
                };

                shortcutDesktop = new ProductShortcut()
                {
                    Destination = ShortcutDestinationEnum.Desktop,
                    Name = string.Format("{2} {0} {1}", ProductDescription.Locale, ProductDescription.Version, "GallaNo 2 Pro"),
                    IconLocation = Path.Combine(installPath, "Progs\\GallaNo.exe"),
                    TargetPath = Path.Combine(installPath, "Progs\\GallaNo.exe")
                };

                // Replaces the names set in both initializers above, so both shortcuts in this
                // pair carry the Demo label instead of the Pro label.
                shortcutDesktop.Name = shortcutMenu.Name = string.Format("{2} {0} {1}", ProductDescription.Locale, ProductDescription.Version, "GallaNo 2 Demo");

                retVal.Add(shortcutMenu);
                retVal.Add(shortcutDesktop);
            }

            // Added whether or not the test above passed, after the first pair when it did.
            shortcutMenu = new ProductShortcut()
            {
                Destination = ShortcutDestinationEnum.ProgramsMenu,
                Name = string.Format("{2} {0} {1}", ProductDescription.Locale, ProductDescription.Version, "GallaNo MCS"),
                IconLocation = Path.Combine(installPath, "Progs\\GallaNoMCS.exe"),
                TargetPath = Path.Combine(installPath, "Progs\\GallaNoMCS.exe")
            };

            shortcutDesktop = new ProductShortcut()
            {
                Destination = ShortcutDestinationEnum.Desktop,
                Name = string.Format("{2} {0} {1}", ProductDescription.Locale, ProductDescription.Version, "GallaNo MCS"),
                IconLocation = Path.Combine(installPath, "Progs\\GallaNoMCS.exe"),
                TargetPath = Path.Combine(installPath, "Progs\\GallaNoMCS.exe")
            };

            retVal.Add(shortcutMenu);
            retVal.Add(shortcutDesktop);

            // A single desktop shortcut with a fixed name and no locale or version in it.
            ProductShortcut diagnosticShortcut = new ProductShortcut()
            {
                Destination = ShortcutDestinationEnum.Desktop,
                Name = "Diagnostic",
                IconLocation = Path.Combine(installPath, "Progs\\Diagnostic.exe"),
                TargetPath = Path.Combine(installPath, "Progs\\Diagnostic.exe")
            };

            retVal.Add(diagnosticShortcut);

            return retVal;
        }

        /// <summary>
        /// Adds no extra steps beyond the action lists.
        /// </summary>
        public override void DoCustomOperations()
        {
        }

        /// <summary>
        /// Runs nothing after installation.
        /// </summary>
        public override void PostActions()
        {
        }

        /// <summary>
        /// Both branches give the same label and leave the box checked; they differ only in which
        /// executable under Progs is started.
        /// </summary>
        public override RunAfterProcessDesc GetRunAfterProcess()
        {
            // The test is false here, so the launch target is GallaNo.exe.
            if ("GallaNo Demo".StartsWith("GallaNo MCS"))
            {
                return new RunAfterProcessDesc()
                {
                    Name = "Запустить программу после установки",
                    Path = InstallProductPath + "\\Progs\\GallaNoMCS.exe",
                    Checked = true
                };
            }
            else
            {
                // The path is the product folder's Progs\GallaNo.exe, where the shortcuts point, and the
                // launch box starts checked.
                return new RunAfterProcessDesc()
                {
                    Name = "Запустить программу после установки",
                    Path = InstallProductPath + "\\Progs\\GallaNo.exe",
                    Checked = true
                };
            }
        }


        /// <summary>
        /// Deletes the modules settings file outright instead of trimming it. The method returns
        /// true after a delete, when the file is absent and even after a logged exception.
        /// </summary>
        private bool DeleteModuleDescriptions()
        {
            try
            {
                if ("GallaNo Demo".StartsWith("GallaNo MCS"))
                {
                    return true;
                }

                Logger.Write("DeleteModuleDescriptions start");
                // Builds the vendor folder under roaming application data, so the file path
                // depends on the user running the code.
                string appPath = String.Format(@"{0}\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                string configPath = Path.Combine(appPath, @"GallaNo\2\GallaNo\ModulesSettings.xml");

                // A missing file is skipped instead of treated as an error.
                if (File.Exists(configPath))
                {
                    File.Delete(configPath);
                }

                Logger.Write("DeleteModuleDescriptions finish");
            }
            catch (Exception ex)
            {
                Logger.Write("DeleteModuleDescriptions error:" + ex.Message, Logger.MessageStatus.Error);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Rewrites the modules settings file so that only the user-modules category survives. It
        /// returns true on every path, including after a logged exception.
        /// </summary>
        private bool DeleteZLModuleDescriptions()
        {
            try
            {
                // The product name is fixed to "GallaNo Demo", so this prefix test is false and
                // the trimming always proceeds.
                if ("GallaNo Demo".StartsWith("GallaNo MCS"))
                {
                    return true;
                }

                // The same file path is built in DeleteModuleDescriptions and
                // CreateModuleDescriptions, so all three helpers act on one file.
                Logger.Write("DeleteZLModuleDescriptions start");
                string appPath = String.Format(@"{0}\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                string configPath = Path.Combine(appPath, @"GallaNo\2\GallaNo\ModulesSettings.xml");

                if (File.Exists(configPath))
                {
                    // When the file is absent nothing is created, and only the two log lines are
                    // written.
                    XmlDocument doc = new XmlDocument();
                    // With a null resolver, the load does not fetch any external DTD or entity
                    // that the file refers to.
                    doc.XmlResolver = null;
                    doc.Load(configPath);
                    XmlNode settingsRoot = doc.DocumentElement;
                    string userModulesXml = String.Empty;

                    if (settingsRoot != null)
                    {
                        // Only the root's direct children are searched, and nodes without
                        // attributes, such as text, are skipped. An element that has attributes
                        // but no Name attribute makes the indexer return null, so reading .Value
                        // throws; the catch then logs it and the file is left unsaved and
                        // unchanged.
                        foreach (XmlNode categoryNode in settingsRoot)
                        {
                            // Only the first element whose Name attribute equals "* User modules"
                            // is kept. Its inner XML is copied as is, and an absent category
                            // leaves userModulesXml empty.
                            if (categoryNode.Attributes != null && categoryNode.Attributes["Name"].Value == "* User modules")
                            {
                                userModulesXml = categoryNode.InnerXml;
                                break;
                            }
                        }
                    }

                    // The settings file is rebuilt from scratch. It holds one root,
                    // GallaNoModules, with a single Category0 named "* User modules", so every
                    // other category is dropped.
                    XmlDocument usersDoc = new XmlDocument();
                    // For example, a root whose children are Category0 named "Std" and Category1
                    // named "* User modules" holding <M/> becomes GallaNoModules with one
                    // Category0 named "* User modules" holding <M/>, so the kept category is
                    // renamed to Category0.
                    XmlNode root = usersDoc.CreateNode(XmlNodeType.Element, "GallaNoModules", String.Empty);
                    XmlNode userCategory = usersDoc.CreateNode(XmlNodeType.Element, "Category0", String.Empty);

                    if (userCategory.Attributes != null)
                    {
                        userCategory.Attributes.Append(usersDoc.CreateAttribute("Name", String.Empty)).Value = "* User modules";
                    }

                    // An empty userModulesXml produces an empty user category rather than no file.
                    userCategory.InnerXml = userModulesXml;
                    // The rebuilt document has no XML declaration of its own, since none is
                    // created here.
                    root.AppendChild(userCategory);
                    usersDoc.AppendChild(root);
                    // Overwrites the file that was loaded above, in place.
                    usersDoc.Save(configPath);
                }

                Logger.Write("DeleteZLModuleDescriptions finish");
            }
            catch (Exception ex)
            {
                // Any error is logged and then reported as success, so the calling install action
                // goes on.
                Logger.Write("DeleteZLModuleDescriptions error:" + ex.Message, Logger.MessageStatus.Error);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Writes a fresh settings file listing each *.cm file under the installed Progs\Modules
        /// folder, plus an empty UserModules element. Unlike the other helpers, it returns false
        /// when an exception is caught.
        /// </summary>
        private bool CreateModuleDescriptions()
        {
            try
            {
                if ("GallaNo Demo".StartsWith("GallaNo MCS"))
                {
                    return true;
                }

                Logger.Write("CreateModuleDescriptions start");
                // The folder is built as InstallPath, then the product Name, then Progs\Modules,
                // with a trailing separator.
                string modulesPath = this.InstructionProcessor.InstallPath + "\\" + this.ProductDescription.Name + @"\Progs\Modules\";            
                // Directory.GetFiles throws if the folder does not exist, which ends in the catch
                // and a false result.
                string[] filePaths = Directory.GetFiles(modulesPath, "*.cm"); // *.cm - module extension
                XmlDocument xmlDocument = new XmlDocument();
                XmlNode root = xmlDocument.CreateNode(XmlNodeType.Element, "GallaNoModules", String.Empty);
                XmlNode zlModulesNode = xmlDocument.CreateNode(XmlNodeType.Element, "ZLModules", String.Empty);

                // Items are numbered from 1, so two modules give Item1 and Item2, and each holds
                // the full file path that GetFiles returned.
                for (int i = 0; i < filePaths.Length; i++)
                {
                    XmlNode item = xmlDocument.CreateNode(XmlNodeType.Element, String.Format("Item{0}", i + 1), String.Empty);
                    item.InnerText = filePaths[i];
                    zlModulesNode.AppendChild(item);
                }

                root.AppendChild(zlModulesNode);
                xmlDocument.AppendChild(root);
                XmlNode userModulesNode = xmlDocument.CreateNode(XmlNodeType.Element, "UserModules", String.Empty);
                root.AppendChild(userModulesNode);
                string appPath = String.Format(@"{0}\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                string configPath = Path.Combine(appPath, @"GallaNo\2\GallaNo\ModulesSettings.xml");
                // The settings folder is created first if needed, because Save does not create
                // missing directories.
                string dirPath = Path.GetDirectoryName(configPath);
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
                xmlDocument.Save(configPath);
                Logger.Write("CreateModuleDescriptions finish");
            }
            catch (Exception ex)
            {
                // A failure here is logged with the error status and returned as false.
                Logger.Write("CreateModuleDescriptions error:" + ex.Message, Logger.MessageStatus.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recursively deletes the installed Progs\Modules folder, built the same way as in
        /// CreateModuleDescriptions.
        /// </summary>
        private bool DeleteOldModules()
        {
            try
            {
                Logger.Write("DeleteOldModules start");
                string modPath = this.InstructionProcessor.InstallPath + "\\" + this.ProductDescription.Name + @"\Progs\Modules\";
                // The recursive flag removes subfolders and files too; a folder that is missing or
                // locked throws and goes to the catch.
                System.IO.Directory.Delete(modPath, true);
                Logger.Write("DeleteOldModules finish");
                return true;
            }
            catch (Exception ex)
            {
                // The logged message adds a note telling the user to uninstall the previous
                // version and install again, and the method returns false.
                Logger.Write("DeleteOldModules error:" + ex.Message + " | Note: Try to uninstall previous version and start new install again", Logger.MessageStatus.Error);

                return false;
            }
        }
    }
}
