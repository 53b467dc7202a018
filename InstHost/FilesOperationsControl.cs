/*
 * A progress page with a bold header, a line for the current operation and a progress bar, each
 * set through a property.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    public class FilesOperationsControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private LabelControl lblHeader;
        private LabelControl lblOperation;
        private ProgressBar pbProgress;

        public string HeaderText
        {
            get { return lblHeader.Text; }
            set { lblHeader.Text = value; }
        }

        public string OperationText
        {
            get { return lblOperation.Text; }
            set { lblOperation.Text = value; }
        }

        /// <summary>
        /// Percent done; values outside 0..100 are clamped.
        /// </summary>
        public int Progress
        {
            get { return pbProgress.Value; }
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, and
            // Maximum is 100, so clamping keeps bad input from throwing: 150 shows as 100 and -5
            // as 0.
            set { pbProgress.Value = value < 0 ? 0 : value > 100 ? 100 : value; }
        }

        public FilesOperationsControl()
        {
            InitializeComponent();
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
            this.lblHeader = new DevExpress.XtraEditors.LabelControl();
            this.lblOperation = new DevExpress.XtraEditors.LabelControl();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblHeader.Appearance.Options.UseFont = true;
            this.lblHeader.Location = new System.Drawing.Point(3, 3);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(400, 16);
            this.lblHeader.TabIndex = 0;
            // 
            // lblOperation
            // 
            this.lblOperation.Location = new System.Drawing.Point(3, 40);
            this.lblOperation.Name = "lblOperation";
            this.lblOperation.Size = new System.Drawing.Size(480, 13);
            this.lblOperation.TabIndex = 1;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(3, 62);
            this.pbProgress.Maximum = 100;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(480, 20);
            this.pbProgress.TabIndex = 2;
            // 
            // FilesOperationsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblOperation);
            this.Controls.Add(this.lblHeader);
            this.Name = "FilesOperationsControl";
            this.Size = new System.Drawing.Size(492, 264);
            this.ResumeLayout(false);
        }
    }
}
