/*
 * Offers two check boxes for uninstall options, read and set through ProgramFiles and AppData. The
 * control only holds the choices: nothing here acts on them or raises an event when they change.
 */
using DevExpress.XtraEditors;

namespace InstHost
{
    public class UninstalDetailsControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private CheckEdit chkProgramFiles;
        private CheckEdit chkAppData;

        /// <summary>
        /// Whether the uninstall also deletes the product's install folder.
        /// </summary>
        public bool ProgramFiles
        {
            get { return chkProgramFiles.Checked; }
            set { chkProgramFiles.Checked = value; }
        }

        /// <summary>
        /// Whether the uninstall also deletes the product's application data.
        /// </summary>
        public bool AppData
        {
            get { return chkAppData.Checked; }
            set { chkAppData.Checked = value; }
        }

        public UninstalDetailsControl()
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

        /// <summary>
        /// Designer layout: the two boxes are stacked 30 pixels apart, and BeginInit/EndInit around
        /// their Properties batch the editor settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkProgramFiles = new DevExpress.XtraEditors.CheckEdit();
            this.chkAppData = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkProgramFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAppData.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // chkProgramFiles
            // 
            this.chkProgramFiles.Location = new System.Drawing.Point(3, 13);
            this.chkProgramFiles.Name = "chkProgramFiles";
            this.chkProgramFiles.Properties.Caption = "Delete the program folder";
            this.chkProgramFiles.Size = new System.Drawing.Size(480, 19);
            this.chkProgramFiles.TabIndex = 0;
            // 
            // chkAppData
            // 
            this.chkAppData.Location = new System.Drawing.Point(3, 43);
            this.chkAppData.Name = "chkAppData";
            this.chkAppData.Properties.Caption = "Delete the program's settings and data";
            this.chkAppData.Size = new System.Drawing.Size(480, 19);
            this.chkAppData.TabIndex = 1;
            // 
            // UninstalDetailsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAppData);
            this.Controls.Add(this.chkProgramFiles);
            this.Name = "UninstalDetailsControl";
            this.Size = new System.Drawing.Size(492, 240);
            ((System.ComponentModel.ISupportInitialize)(this.chkProgramFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAppData.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
