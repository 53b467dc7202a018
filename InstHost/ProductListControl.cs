/*
 * A DevExpress user control that offers install choices for one loaded product and records the
 * user's pick back into that product's instruction. RefreshList rebuilds the list box from
 * ProductLoaded, OtherProducts and the uninstall setting, keeping productsInList aligned row for
 * row, and then selects the first row. Each selection sets Status and UpdatedProduct on
 * ProductLoaded, makes it the only entry of ProductsSelected and raises ProductSelectChanged.
 * ProductLoaded and OtherProducts must be set before RefreshList runs, and the read-only
 * properties below reflect the last rebuild. A ChooseAllProducts command from InstallerService
 * also selects the first row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;
using SupportLib;
using DotNet4Replacement;
using SupportLib.Services;

namespace InstHost
{
    public class ProductListControl : XtraUserControl
    {
        /// <summary>
        /// Parallel to lbProducts.Items by index: a null entry stands for the loaded product
        /// itself, and a non-null entry is another version offered as an update.
        /// </summary>
        private readonly List<ProductDescription> productsInList;
        /// <summary>
        /// Holds at most one instruction, ProductLoaded, after any selection.
        /// </summary>
        private readonly List<IProductInstallInstruction> selected;

        /// <summary>
        /// Raised after each handled selection and again at the end of RefreshList; the null check
        /// lets it go unset.
        /// </summary>
        public DotNet4Replacement.Action ProductSelectChanged;

        private System.ComponentModel.IContainer components = null;
        private ListBoxControl lbProducts;
        private LabelControl ProductChoice;

        public IProductInstallInstruction ProductLoaded { get; set; }

        public List<IProductInstallInstruction> ProductsSelected
        {
            get { return selected; }
        }

        public ProductListControl()
        {
            productsInList = new List<ProductDescription>();
            selected = new List<IProductInstallInstruction>();

            InitializeComponent();

            // The static event keeps a reference to this control until Dispose unsubscribes it.
            InstallerService.OnCommand += InstallerService_OnCommand;
        }

        private void InstallerService_OnCommand(object sender, ServiceCommandArgs e)
        {
            if (e.Command == InstallerServiceCommand.ChooseAllProducts)
            {
                try
                {
                    // Invoke runs the change on the control's UI thread, since the command is
                    // raised through a static event; setting index 0 fires the selection handler
                    // just like a user click would.
                    Invoke(new MethodInvoker(() => lbProducts.SelectedIndex = 0));
                }
                catch (Exception ex)
                {
                    Logger.WriteE("Error choosing products for console install " + ex);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            // Runs whatever the value of disposing, so the static event no longer refers to this
            // control once it is disposed.
            InstallerService.OnCommand -= InstallerService_OnCommand;
            base.Dispose(disposing);
        }

        private void lbProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Index -1 means nothing is selected, for example during RefreshList's reset, and
                // leaves ProductLoaded and the selection unchanged.
                if (lbProducts.SelectedIndex > -1)
                {
                    selected.Clear();

                    // The row index maps straight into productsInList because both were filled in
                    // the same order.
                    ProductDescription selectedProduct = productsInList[lbProducts.SelectedIndex];
                    if (selectedProduct != null)
                    {
                        // Another version was picked, so the loaded product is marked for update
                        // to that version.
                        ProductLoaded.Status = ProductInstructionStatusEnum.Update;
                        ProductLoaded.UpdatedProduct = selectedProduct;
                    }
                    else
                    {
                        // The loaded product's own row: it becomes Refresh normally, or Uninstall
                        // in uninstall mode.
                        ProductLoaded.Status = !AppSettings.Instance.Uninstall
                                                   ? ProductInstructionStatusEnum.Refresh
                                                   : ProductInstructionStatusEnum.Uninstall;
                        ProductLoaded.UpdatedProduct = null;
                    }

                    selected.Add(ProductLoaded);

                    ProductSelectChanged?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logger.Write("List Control Exception: " + ex, Logger.MessageStatus.Error);
            }
        }

        public void RefreshList()
        {
            try
            {
                // Detached so that clearing and refilling the items cannot run the selection logic
                // against a half-built productsInList.
                lbProducts.SelectedIndexChanged -= lbProducts_SelectedIndexChanged;
                lbProducts.Items.Clear();
                productsInList.Clear();

                if (!AppSettings.Instance.Uninstall)
                {
                    // Product not installed: only the label is shown, no rows are added and
                    // productsInList stays empty.
                    if (ProductLoaded.Status == ProductInstructionStatusEnum.NotInstalled)
                    {
                        ProductChoice.Text = $@"Update {ProductLoaded.ProductDescription}";
                        lbProducts.Visible = false;
                        ProductChoice.Visible = true;
                    }
                    else
                    {
                        // With OnlyUpdateOldVersion the product's own row appears only when there
                        // are no other versions; for example, with two other versions the list
                        // holds just those two rows.
                        if (ProductLoaded.OnlyUpdateOldVersion)
                        {
                            if (OtherProducts.Count == 0)
                            {
                                lbProducts.Items.Add($"Update {ProductLoaded.ProductDescription}");
                                productsInList.Add(null);
                            }
                        }
                        else
                        {
                            lbProducts.Items.Add($"Update {ProductLoaded.ProductDescription}");
                            productsInList.Add(null);
                        }

                        foreach (ProductDescription product in OtherProducts)
                        {
                            // Each row is the product's text followed by the loaded product's
                            // version.
                            lbProducts.Items.Add(string.Format("{0} - (v{1})", product, ProductLoaded.ProductDescription.Version));

                            productsInList.Add(product);
                        }
                    }
                }
                else
                {
                    // In uninstall mode the list holds one Uninstall row, or none when the product
                    // is not installed.
                    if (ProductLoaded.Status != ProductInstructionStatusEnum.NotInstalled)
                    {
                        lbProducts.Items.Add($@"Uninstall {ProductLoaded.ProductDescription}");
                        ProductLoaded.Status = ProductInstructionStatusEnum.Uninstall;
                        productsInList.Add(null);
                    }
                }

                // Resetting to -1 while the handler is detached makes the later change to 0 a real
                // change, so the handler runs for the first row once it is attached again.
                lbProducts.SelectedIndex = -1;
                lbProducts.SelectedIndexChanged += lbProducts_SelectedIndexChanged;
                lbProducts.SelectedIndex = 0;
                lbProducts.Invalidate();
                ProductSelectChanged?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Write("Refresh Exception: " + ex, Logger.MessageStatus.Error);
            }
        }

        public List<ProductDescription> OtherProducts { get; set; }

        /// <summary>
        /// True when the list offers another version of the product to update.
        /// </summary>
        public bool HasUpdates
        {
            get { return productsInList.Exists(p => p != null); }
        }

        /// <summary>
        /// The first other version the list offers, or null.
        /// </summary>
        public ProductDescription SelectedUpdate
        {
            get { return productsInList.Find(p => p != null); }
        }

        public string SelectedProductName
        {
            get { return ProductLoaded.ProductDescription.ToString(); }
        }

        /// <summary>
        /// True only for lists of one or two rows whose first non-null entry is an old-style
        /// install; a list of only the null entry gives false.
        /// </summary>
        public bool OnlyOldInstallerStyleUpdate
        {
            get
            {
                if (productsInList.Count != 1 && productsInList.Count != 2)
                    return false;

                foreach (ProductDescription p in productsInList)
                {
                    if (p == null)
                        continue;

                    return p.OldInstallStyle;
                }

                return false;
            }
        }

        /// <summary>
        /// Gives the Version of the first non-null entry in a list of one or two rows, otherwise an
        /// empty string.
        /// </summary>
        public string OldInstallerStyleUpdateVersion
        {
            get
            {
                string version = string.Empty;
                if (productsInList.Count != 1 && productsInList.Count != 2)
                    return version;

                foreach (ProductDescription p in productsInList)
                {
                    if (p == null)
                        continue;

                    version = p.Version;
                    break;
                }

                return version;
            }
        }

        /// <summary>
        /// Looks only at the first non-null entry in a list of one or two rows and returns it only
        /// if it is an old-style install; otherwise null.
        /// </summary>
        public ProductDescription OldInstallerProduct
        {
            get
            {
                ProductDescription returnValue = null;

                if (productsInList.Count != 1 && productsInList.Count != 2)
                    return returnValue;

                foreach (ProductDescription product in productsInList)
                {
                    if (product != null)
                    {
                        if (product.OldInstallStyle)
                            returnValue = product;
                        break;
                    }
                }

                return returnValue;
            }
        }

        /// <summary>
        /// The list box fills the control, and the label starts hidden until RefreshList shows it
        /// for a product that is not installed. The selection handler attached here is the same one
        /// that RefreshList detaches and attaches again.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbProducts = new DevExpress.XtraEditors.ListBoxControl();
            this.ProductChoice = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.lbProducts)).BeginInit();
            this.SuspendLayout();
            // 
            // lbProducts
            // 
            this.lbProducts.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbProducts.Appearance.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.lbProducts.Appearance.Options.UseFont = true;
            this.lbProducts.Appearance.Options.UseForeColor = true;
            this.lbProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbProducts.ItemHeight = 26;
            this.lbProducts.Location = new System.Drawing.Point(0, 0);
            this.lbProducts.Name = "lbProducts";
            this.lbProducts.Size = new System.Drawing.Size(492, 264);
            this.lbProducts.TabIndex = 2;
            this.lbProducts.SelectedIndexChanged += new System.EventHandler(this.lbProducts_SelectedIndexChanged);
            // 
            // ProductChoice
            // 
            this.ProductChoice.Location = new System.Drawing.Point(3, 3);
            this.ProductChoice.Name = "ProductChoice";
            this.ProductChoice.Size = new System.Drawing.Size(63, 13);
            this.ProductChoice.TabIndex = 3;
            this.ProductChoice.Text = "ProductChoice";
            this.ProductChoice.Visible = false;
            // 
            // ProductListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ProductChoice);
            this.Controls.Add(this.lbProducts);
            this.Name = "ProductListControl";
            this.Size = new System.Drawing.Size(492, 264);
            ((System.ComponentModel.ISupportInitialize)(this.lbProducts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
