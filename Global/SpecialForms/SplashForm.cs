/*
 * Shows a borderless, 85% opaque, topmost dim-gray box centered on screen, holding one white
 * centered label that fills it. Setting Message measures the text and widens the form to fit, and
 * the docked label follows that width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Base;

namespace Global.SpecialForms
{
    public class SplashForm : XtraForm
    {
        private IContainer components;
        private LabelControl labelControl1;

        public SplashForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the message widens the form to the text width plus 20 px, never below the
        /// minimum of 187. For example, 250 px of text gives a width of 270. Height stays fixed.
        /// </summary>
        public string Message
        {
            get { return labelControl1.Text; }
            set
            {
                var minWidth = this.MinimumSize.Width;
                // The Graphics from a small off-screen bitmap serves only to measure the text in
                // the label's font.
                var bitmap = new Bitmap(10, 10);
                var graphics = Graphics.FromImage(bitmap);
                var textSize = graphics.MeasureString(value, labelControl1.Font);
                Width = Math.Max(Convert.ToInt32(textSize.Width + 20), minWidth);

                labelControl1.Text = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Contained components are released only on an explicit Dispose, when disposing is
            // true.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The label is docked to fill, so it resizes with the form when Message changes the width.
        /// </summary>
        private void InitializeComponent()
        {
            labelControl1 = new LabelControl();
            SuspendLayout();

            labelControl1.Appearance.Font = new Font("Tahoma", 10F);
            labelControl1.Appearance.ForeColor = Color.White;
            labelControl1.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl1.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            labelControl1.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            labelControl1.AutoSizeMode = LabelAutoSizeMode.None;
            labelControl1.Dock = DockStyle.Fill;
            labelControl1.Location = new Point(0, 0);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(187, 40);
            labelControl1.TabIndex = 0;
            labelControl1.Text = "---";

            Appearance.BackColor = Color.DimGray;
            Appearance.Options.UseBackColor = true;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(187, 40);
            MinimumSize = new Size(187, 40);
            Controls.Add(labelControl1);
            FormBorderStyle = FormBorderStyle.None;
            Name = "SplashForm";
            Opacity = 0.85;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SplashForm";
            TopMost = true;
            ResumeLayout(false);
        }
    }
}
