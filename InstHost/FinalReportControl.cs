/*
 * Summarises an install run in a list box. Callers fill the product lists, then call
 * RefreshResult, which rebuilds the list with one line per selected product, judged by the lists
 * it appears in.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using InstInterface;

namespace InstHost
{
    public class FinalReportControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private ListBoxControl lbReport;

        public List<IProductInstallInstruction> ProductsLoaded { get; set; }
        public List<IProductInstallInstruction> ProductsSelected { get; set; }
        public List<IProductInstallInstruction> ProductsInstalled { get; set; }
        public List<IProductInstallInstruction> ProductsUpdated { get; set; }
        public List<IProductInstallInstruction> ProductsRemoved { get; set; }

        public FinalReportControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists every selected product with what happened to it. A product in the installed list
        /// is reported by the status it was run with.
        /// </summary>
        public void RefreshResult()
        {
            // Clearing first lets RefreshResult run again without repeating lines.
            lbReport.Items.Clear();
            // A null or empty selection gives a single notice line instead.
            if (ProductsSelected == null || ProductsSelected.Count == 0)
            {
                lbReport.Items.Add("No products were selected.");
                return;
            }

            foreach (IProductInstallInstruction product in ProductsSelected)
            {
                string result;
                // The order of checks settles a product found in several lists: removed wins over
                // updated, and updated over installed. A null list is skipped. Contains uses the
                // instruction's Equals, which compares references unless the type overrides it.
                if (ProductsRemoved != null && ProductsRemoved.Contains(product))
                    result = "Removed";
                else if (ProductsUpdated != null && ProductsUpdated.Contains(product))
                    result = "Updated";
                else if (ProductsInstalled != null && ProductsInstalled.Contains(product))
                    result = product.Status == ProductInstructionStatusEnum.Uninstall ? "Removed"
                        : product.Status == ProductInstructionStatusEnum.Update ? "Updated" : "Installed";
                else
                    result = "Not completed";
                // Each line is the result, a colon, then the description, for example "Updated: "
                // followed by the description of an installed product whose Status is Update.
                lbReport.Items.Add(string.Format("{0}: {1}", result, product.ProductDescription));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbReport = new DevExpress.XtraEditors.ListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.lbReport)).BeginInit();
            this.SuspendLayout();
            // 
            // lbReport
            // 
            this.lbReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbReport.ItemHeight = 20;
            this.lbReport.Location = new System.Drawing.Point(0, 0);
            this.lbReport.Name = "lbReport";
            this.lbReport.Size = new System.Drawing.Size(492, 264);
            this.lbReport.TabIndex = 0;
            // 
            // FinalReportControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbReport);
            this.Name = "FinalReportControl";
            this.Size = new System.Drawing.Size(492, 264);
            ((System.ComponentModel.ISupportInitialize)(this.lbReport)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
