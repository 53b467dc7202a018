/*
 * A wizard page for choosing the install folder. The text box starts with the Program Files
 * folder, or with the personal folder when that has no path, and Browse can replace it through a
 * folder dialog. The choice is read back through UserSelectedInstallPath.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    public class ChoosePathControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private LabelControl lblPath;
        private TextBox tbPath;
        private SimpleButton btnBrowse;

        /// <summary>
        /// The folder as typed or picked; the wizard checks it when the page is left.
        /// </summary>
        public string UserSelectedInstallPath
        {
            // Trimmed on read, so spaces typed around the path are dropped; the text box itself
            // keeps them.
            get { return tbPath.Text.Trim(); }
            set { tbPath.Text = value; }
        }

        public ChoosePathControl()
        {
            InitializeComponent();

            string root = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // GetFolderPath returns an empty string when the special folder does not exist on this
            // system.
            if (string.IsNullOrEmpty(root))
                root = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            UserSelectedInstallPath = root;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the current path only if that folder exists; otherwise it
                // starts at its own default.
                if (Directory.Exists(UserSelectedInstallPath))
                    dialog.SelectedPath = UserSelectedInstallPath;
                // Cancelling the dialog leaves the typed path unchanged.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    UserSelectedInstallPath = dialog.SelectedPath;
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
            this.lblPath = new DevExpress.XtraEditors.LabelControl();
            this.tbPath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lblPath
            // 
            this.lblPath.Location = new System.Drawing.Point(13, 13);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(300, 13);
            this.lblPath.TabIndex = 0;
            this.lblPath.Text = "Install the software into this folder:";
            // 
            // tbPath
            // 
            this.tbPath.Location = new System.Drawing.Point(13, 35);
            this.tbPath.Name = "tbPath";
            this.tbPath.Size = new System.Drawing.Size(410, 20);
            this.tbPath.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(429, 33);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // ChoosePathControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.tbPath);
            this.Controls.Add(this.lblPath);
            this.Name = "ChoosePathControl";
            this.Size = new System.Drawing.Size(534, 240);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
