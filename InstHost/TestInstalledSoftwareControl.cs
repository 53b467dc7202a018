/*
 * Asks whether to test the installed software, and shows the test's progress once it runs.
 * IsShowQuestion switches between two groups at the same positions: the question label with the
 * Test and Skip buttons, or the operation label with the progress bar. The buttons only raise
 * TestButtonClicked and SkipButtonClicked. The host then drives the display through
 * IsShowQuestion, OperationText and Progress.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    public class TestInstalledSoftwareControl : XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private LabelControl lblHeader;
        private LabelControl lblQuestion;
        private SimpleButton btnTest;
        private SimpleButton btnSkip;
        private LabelControl lblOperation;
        private ProgressBar pbProgress;
        private bool isShowQuestion = true;

        public event EventHandler TestButtonClicked;
        public event EventHandler SkipButtonClicked;

        public string HeaderText
        {
            get { return lblHeader.Text; }
            set { lblHeader.Text = value; }
        }

        /// <summary>
        /// True shows the question with its Test and Skip buttons, false shows the test progress.
        /// </summary>
        public bool IsShowQuestion
        {
            get { return isShowQuestion; }
            set
            {
                isShowQuestion = value;
                // The chained assignment gives all three question controls one visibility, and the
                // next line gives the progress pair the opposite value, so the two groups are
                // always set opposite to each other.
                lblQuestion.Visible = btnTest.Visible = btnSkip.Visible = value;
                lblOperation.Visible = pbProgress.Visible = !value;
            }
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
            // ProgressBar.Value throws outside the Minimum..Maximum range (0..100 here), so the
            // value is clamped first: 130 becomes 100 and -5 becomes 0.
            set { pbProgress.Value = value < 0 ? 0 : value > 100 ? 100 : value; }
        }

        public TestInstalledSoftwareControl()
        {
            InitializeComponent();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            EventHandler handler = TestButtonClicked;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void btnSkip_Click(object sender, EventArgs e)
        {
            EventHandler handler = SkipButtonClicked;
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
            this.lblHeader = new DevExpress.XtraEditors.LabelControl();
            this.lblQuestion = new DevExpress.XtraEditors.LabelControl();
            this.btnTest = new DevExpress.XtraEditors.SimpleButton();
            this.btnSkip = new DevExpress.XtraEditors.SimpleButton();
            this.lblOperation = new DevExpress.XtraEditors.LabelControl();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblHeader.Appearance.Options.UseFont = true;
            this.lblHeader.Location = new System.Drawing.Point(13, 13);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(400, 16);
            this.lblHeader.TabIndex = 0;
            // 
            // lblQuestion
            // 
            this.lblQuestion.Location = new System.Drawing.Point(13, 45);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new System.Drawing.Size(480, 13);
            this.lblQuestion.TabIndex = 1;
            this.lblQuestion.Text = "Test the installed software now?";
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(13, 70);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 2;
            this.btnTest.Text = "Test";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnSkip
            // 
            this.btnSkip.Location = new System.Drawing.Point(94, 70);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(75, 23);
            this.btnSkip.TabIndex = 3;
            this.btnSkip.Text = "Skip";
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // lblOperation
            // 
            this.lblOperation.Location = new System.Drawing.Point(13, 45);
            this.lblOperation.Name = "lblOperation";
            this.lblOperation.Size = new System.Drawing.Size(480, 13);
            this.lblOperation.TabIndex = 4;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(13, 70);
            this.pbProgress.Maximum = 100;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(480, 20);
            this.pbProgress.TabIndex = 5;
            // 
            // TestInstalledSoftwareControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblOperation);
            this.Controls.Add(this.btnSkip);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.lblHeader);
            this.Name = "TestInstalledSoftwareControl";
            this.Size = new System.Drawing.Size(534, 240);
            this.ResumeLayout(false);
        }
    }
}
