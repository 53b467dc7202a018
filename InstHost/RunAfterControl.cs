using System;
using System.Diagnostics;
using System.IO;
using DevExpress.XtraEditors;
using InstInterface;

namespace InstHost
{
    public class RunAfterControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private CheckEdit chkRun;
        private RunAfterProcessDesc runAfter;

        /// <summary>
        /// Must be set before ShowList, which reads its run-after process.
        /// </summary>
        public IProductInstallInstruction InstalledProduct { get; set; }

        public RunAfterControl()
        {
            InitializeComponent();
        }

        public void ShowList()
        {
            runAfter = InstalledProduct.GetRunAfterProcess();
            chkRun.Text = runAfter.Name;
            chkRun.Checked = runAfter.Checked;
        }

        /// <summary>
        /// Starts the program when its box is ticked. A missing file or a failed start is only
        /// logged.
        /// </summary>
        public void RunSelected()
        {
            if (runAfter == null || !chkRun.Checked)
                return;
            // The recipe joins its paths with backslashes; the started program gets its folder
            // from the path, so it is given with this system's separator.
            string path = runAfter.Path.Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                if (File.Exists(path))
                    Process.Start(new ProcessStartInfo(path) { WorkingDirectory = Path.GetDirectoryName(path) });
                else
                    Logger.Write("Run after: file not found " + path, Logger.MessageStatus.Warning);
            }
            catch (Exception ex)
            {
                Logger.Write("Run after: cannot start " + path + ": " + ex.Message, Logger.MessageStatus.Error);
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
            this.chkRun = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRun.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // chkRun
            // 
            this.chkRun.Location = new System.Drawing.Point(13, 13);
            this.chkRun.Name = "chkRun";
            this.chkRun.Size = new System.Drawing.Size(480, 19);
            this.chkRun.TabIndex = 0;
            // 
            // RunAfterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkRun);
            this.Name = "RunAfterControl";
            this.Size = new System.Drawing.Size(534, 240);
            ((System.ComponentModel.ISupportInitialize)(this.chkRun.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
