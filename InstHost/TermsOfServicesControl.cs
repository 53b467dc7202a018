/*
 * Shows a terms text with an acceptance check box. IsAgree reads and sets the box, and each change
 * of the box's state raises IsAgreeChanged with this control as the sender.
 */
using System;
using DevExpress.XtraEditors;

namespace InstHost
{
    public class TermsOfServicesControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private LabelControl lblTerms;
        private CheckEdit chkAgree;

        public event EventHandler IsAgreeChanged;

        public bool IsAgree
        {
            get { return chkAgree.Checked; }
            set { chkAgree.Checked = value; }
        }

        public TermsOfServicesControl()
        {
            InitializeComponent();
        }

        private void chkAgree_CheckedChanged(object sender, EventArgs e)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // handler list, even if a subscriber detaches in between.
            EventHandler handler = IsAgreeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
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
            this.lblTerms = new DevExpress.XtraEditors.LabelControl();
            this.chkAgree = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAgree.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTerms
            // 
            this.lblTerms.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblTerms.Location = new System.Drawing.Point(3, 3);
            this.lblTerms.Name = "lblTerms";
            this.lblTerms.Size = new System.Drawing.Size(480, 26);
            this.lblTerms.TabIndex = 0;
            this.lblTerms.Text = "The software is installed under the terms of service of its licence. Accept them to continue.";
            // 
            // chkAgree
            // 
            this.chkAgree.Location = new System.Drawing.Point(3, 200);
            this.chkAgree.Name = "chkAgree";
            this.chkAgree.Properties.Caption = "I accept the terms of service";
            this.chkAgree.Size = new System.Drawing.Size(480, 19);
            this.chkAgree.TabIndex = 1;
            this.chkAgree.CheckedChanged += new System.EventHandler(this.chkAgree_CheckedChanged);
            // 
            // TermsOfServicesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAgree);
            this.Controls.Add(this.lblTerms);
            this.Name = "TermsOfServicesControl";
            this.Size = new System.Drawing.Size(492, 240);
            ((System.ComponentModel.ISupportInitialize)(this.chkAgree.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
