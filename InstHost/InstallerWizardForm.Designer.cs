using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.UserSkins;
using DevExpress.XtraWizard;
using DevExpress.Skins.XtraForm;
using DevExpress.XtraEditors.Registrator;

using Microsoft.Win32;


using InstInterface;

namespace InstHost
{
	public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm, IProductInstallInstructionProcessor
    {
        private WizardPage testInstalledPage;
        private ProductListControl productListControl;
        private WelcomeWizardPage welcomePage;
        private WizardPage supportPage;
        private WizardPage filesOperationsPage;
        private WizardPage shortcutsPage;
        /// <summary>
        /// Set to Visible = false in the designer, though it keeps its place in the page sequence.
        /// </summary>
        private WizardPage selectSkinPage;
        private WizardPage runAfterPage;
        private WizardPage requirementsPage;
        private WizardPage termsPage;
        private CompletionWizardPage completionPage;
        private WizardPage choosePathPage;
        private WizardPage uninstallDetailsPage;
        /// <summary>
        /// No child control is ever added to this page, so it shows only its title.
        /// </summary>
        private WizardPage checkInstalledPage;
        private WizardPage productListPage;
        private MyWizardControl wizardControl;
        private LabelControl welcomeInfoLabel;
        private LabelControl welcomeTitleLabel;
        private SelectSkinControl selectSkinControl;
        private ChoosePathControl choosePathControl;
        private RequirementsControl requirementsControl;
        private FilesOperationsControl filesOperationsControl;
        private ShortcutsControl shortcutsControl;
        private DefaultLookAndFeel defaultLookAndFeel;
        /// <summary>
        /// Owns defaultLookAndFeel, which is created with this container and goes away with it.
        /// </summary>
        private System.ComponentModel.Container components;
        private RunAfterControl runAfterControl;
        private PanelControl welcomePanel;
        private SupportLib.MainSupportControl supportControl;
        private TestInstalledSoftwareControl testInstalledSoftwareControl;
        private System.Windows.Forms.TableLayoutPanel welcomeTable;
        private TermsOfServicesControl termsOfServicesControl;
        private UninstalDetailsControl uninstallDetailsControl;
        private FinalReportControl finalReportControl;
        /// <summary>
        /// Builds every wizard page and its hosted control. The user steps through pages in the
        /// order of the Pages.AddRange call, not the order of Controls.Add, so reorder steps there.
        /// Every SuspendLayout and BeginInit is paired with a ResumeLayout or EndInit at the end;
        /// keep those pairs matched when adding pages.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallerWizardForm));
            this.wizardControl = new InstHost.MyWizardControl();
            this.completionPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.finalReportControl = new InstHost.FinalReportControl();
            this.requirementsPage = new DevExpress.XtraWizard.WizardPage();
            this.requirementsControl = new InstHost.RequirementsControl();
            this.welcomePage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.welcomePanel = new DevExpress.XtraEditors.PanelControl();
            this.welcomeTable = new System.Windows.Forms.TableLayoutPanel();
            this.welcomeTitleLabel = new DevExpress.XtraEditors.LabelControl();
            this.welcomeInfoLabel = new DevExpress.XtraEditors.LabelControl();
            this.supportPage = new DevExpress.XtraWizard.WizardPage();
            this.supportControl = new SupportLib.MainSupportControl();
            this.productListPage = new DevExpress.XtraWizard.WizardPage();
            this.productListControl = new InstHost.ProductListControl();
            this.choosePathPage = new DevExpress.XtraWizard.WizardPage();
            this.choosePathControl = new InstHost.ChoosePathControl();
            this.filesOperationsPage = new DevExpress.XtraWizard.WizardPage();
            this.filesOperationsControl = new InstHost.FilesOperationsControl();
            this.shortcutsPage = new DevExpress.XtraWizard.WizardPage();
            this.shortcutsControl = new InstHost.ShortcutsControl();
            this.checkInstalledPage = new DevExpress.XtraWizard.WizardPage();
            this.runAfterPage = new DevExpress.XtraWizard.WizardPage();
            this.runAfterControl = new InstHost.RunAfterControl();
            this.selectSkinPage = new DevExpress.XtraWizard.WizardPage();
            this.selectSkinControl = new InstHost.SelectSkinControl();
            this.testInstalledPage = new DevExpress.XtraWizard.WizardPage();
            this.testInstalledSoftwareControl = new InstHost.TestInstalledSoftwareControl();
            this.uninstallDetailsPage = new DevExpress.XtraWizard.WizardPage();
            this.uninstallDetailsControl = new InstHost.UninstalDetailsControl();
            this.termsPage = new DevExpress.XtraWizard.WizardPage();
            this.termsOfServicesControl = new InstHost.TermsOfServicesControl();
            this.defaultLookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.completionPage.SuspendLayout();
            this.requirementsPage.SuspendLayout();
            this.welcomePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.welcomePanel)).BeginInit();
            this.welcomePanel.SuspendLayout();
            this.welcomeTable.SuspendLayout();
            this.supportPage.SuspendLayout();
            this.productListPage.SuspendLayout();
            this.choosePathPage.SuspendLayout();
            this.filesOperationsPage.SuspendLayout();
            this.shortcutsPage.SuspendLayout();
            this.runAfterPage.SuspendLayout();
            this.selectSkinPage.SuspendLayout();
            this.testInstalledPage.SuspendLayout();
            this.uninstallDetailsPage.SuspendLayout();
            this.termsPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.CancelText = "Cancel";
            this.wizardControl.Controls.Add(this.completionPage);
            this.wizardControl.Controls.Add(this.requirementsPage);
            this.wizardControl.Controls.Add(this.welcomePage);
            this.wizardControl.Controls.Add(this.supportPage);
            this.wizardControl.Controls.Add(this.productListPage);
            this.wizardControl.Controls.Add(this.choosePathPage);
            this.wizardControl.Controls.Add(this.filesOperationsPage);
            this.wizardControl.Controls.Add(this.shortcutsPage);
            this.wizardControl.Controls.Add(this.checkInstalledPage);
            this.wizardControl.Controls.Add(this.runAfterPage);
            this.wizardControl.Controls.Add(this.selectSkinPage);
            this.wizardControl.Controls.Add(this.testInstalledPage);
            this.wizardControl.Controls.Add(this.uninstallDetailsPage);
            this.wizardControl.Controls.Add(this.termsPage);
            this.wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl.FinishText = "Finish";
            this.wizardControl.Location = new System.Drawing.Point(0, 0);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.NextText = "Next >";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.welcomePage,
            this.productListPage,
            this.termsPage,
            this.uninstallDetailsPage,
            this.requirementsPage,
            this.choosePathPage,
            this.supportPage,
            this.filesOperationsPage,
            this.checkInstalledPage,
            this.shortcutsPage,
            this.selectSkinPage,
            this.runAfterPage,
            this.testInstalledPage,
            this.completionPage});
            this.wizardControl.PreviousText = "< Back";
            this.wizardControl.Size = new System.Drawing.Size(594, 402);
            this.wizardControl.Text = "Installation";
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            // 
            // completionPage
            // 
            this.completionPage.Controls.Add(this.finalReportControl);
            this.completionPage.Name = "completionPage";
            this.completionPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.completionPage.Size = new System.Drawing.Size(534, 240);
            this.completionPage.Text = "Setup Complete";
            // 
            // finalReportControl
            // 
            this.finalReportControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.finalReportControl.Location = new System.Drawing.Point(10, 0);
            this.finalReportControl.Name = "finalReportControl";
            this.finalReportControl.ProductsInstalled = null;
            this.finalReportControl.ProductsLoaded = null;
            this.finalReportControl.ProductsRemoved = null;
            this.finalReportControl.ProductsSelected = null;
            this.finalReportControl.ProductsUpdated = null;
            this.finalReportControl.Size = new System.Drawing.Size(514, 240);
            this.finalReportControl.TabIndex = 1;
            // 
            // requirementsPage
            // 
            this.requirementsPage.Controls.Add(this.requirementsControl);
            this.requirementsPage.Name = "requirementsPage";
            this.requirementsPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.requirementsPage.Size = new System.Drawing.Size(534, 240);
            this.requirementsPage.Text = "System Check";
            // 
            // requirementsControl
            // 
            this.requirementsControl.Appearance.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.requirementsControl.Appearance.Options.UseForeColor = true;
            this.requirementsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.requirementsControl.Location = new System.Drawing.Point(10, 0);
            this.requirementsControl.Name = "requirementsControl";
            this.requirementsControl.NeedEnableNext = false;
            this.requirementsControl.Size = new System.Drawing.Size(514, 240);
            this.requirementsControl.Soft = null;
            this.requirementsControl.TabIndex = 0;
            // 
            // welcomePage
            // 
            this.welcomePage.AllowBack = false;
            this.welcomePage.Controls.Add(this.welcomePanel);
            this.welcomePage.IntroductionText = "This wizard installs the selected software on your computer.";
            this.welcomePage.Name = "welcomePage";
            this.welcomePage.Size = new System.Drawing.Size(534, 240);
            this.welcomePage.Text = "Welcome to the Setup Wizard";
            // 
            // welcomePanel
            // 
            this.welcomePanel.Appearance.BackColor = System.Drawing.Color.White;
            this.welcomePanel.Appearance.BackColor2 = System.Drawing.Color.White;
            this.welcomePanel.Appearance.ForeColor = System.Drawing.Color.Black;
            this.welcomePanel.Appearance.Options.UseBackColor = true;
            this.welcomePanel.Appearance.Options.UseForeColor = true;
            this.welcomePanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.welcomePanel.ContentImageAlignment = System.Drawing.ContentAlignment.BottomRight;
            this.welcomePanel.Controls.Add(this.welcomeTable);
            this.welcomePanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.welcomePanel.Location = new System.Drawing.Point(0, 0);
            this.welcomePanel.Name = "welcomePanel";
            this.welcomePanel.Padding = new System.Windows.Forms.Padding(10, 60, 250, 10);
            this.welcomePanel.Size = new System.Drawing.Size(521, 240);
            this.welcomePanel.TabIndex = 2;
            // 
            // welcomeTable
            // 
            this.welcomeTable.BackColor = System.Drawing.Color.White;
            this.welcomeTable.ColumnCount = 1;
            this.welcomeTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.welcomeTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.welcomeTable.Controls.Add(this.welcomeTitleLabel, 0, 0);
            this.welcomeTable.Controls.Add(this.welcomeInfoLabel, 0, 1);
            this.welcomeTable.Location = new System.Drawing.Point(10, 65);
            this.welcomeTable.Margin = new System.Windows.Forms.Padding(0);
            this.welcomeTable.Name = "welcomeTable";
            this.welcomeTable.RowCount = 2;
            this.welcomeTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 67F));
            this.welcomeTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.welcomeTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.welcomeTable.Size = new System.Drawing.Size(250, 147);
            this.welcomeTable.TabIndex = 2;
            // 
            // welcomeTitleLabel
            // 
            this.welcomeTitleLabel.Appearance.BackColor = System.Drawing.Color.White;
            this.welcomeTitleLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.welcomeTitleLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.welcomeTitleLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.welcomeTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.welcomeTitleLabel.Location = new System.Drawing.Point(3, 3);
            this.welcomeTitleLabel.Name = "welcomeTitleLabel";
            this.welcomeTitleLabel.Size = new System.Drawing.Size(244, 48);
            this.welcomeTitleLabel.TabIndex = 0;
            this.welcomeTitleLabel.Text = "Welcome";
            // 
            // welcomeInfoLabel
            // 
            this.welcomeInfoLabel.Appearance.BackColor = System.Drawing.Color.White;
            this.welcomeInfoLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.welcomeInfoLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.welcomeInfoLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.welcomeInfoLabel.Location = new System.Drawing.Point(3, 70);
            this.welcomeInfoLabel.Name = "welcomeInfoLabel";
            this.welcomeInfoLabel.Size = new System.Drawing.Size(221, 32);
            this.welcomeInfoLabel.TabIndex = 1;
            this.welcomeInfoLabel.Text = "Click Next to continue.";
            // 
            // supportPage
            // 
            this.supportPage.Controls.Add(this.supportControl);
            this.supportPage.Name = "supportPage";
            this.supportPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.supportPage.Size = new System.Drawing.Size(534, 240);
            this.supportPage.Text = "Support";
            // 
            // supportControl
            // 
            this.supportControl.Appearance.BackColor = System.Drawing.Color.White;
            this.supportControl.Appearance.Options.UseBackColor = true;
            this.supportControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.supportControl.HeaderText = "Setup";
            this.supportControl.Location = new System.Drawing.Point(10, 0);
            this.supportControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.supportControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.supportControl.Name = "supportControl";
            this.supportControl.OperationText = "Processing...";
            this.supportControl.Size = new System.Drawing.Size(514, 240);
            this.supportControl.TabIndex = 0;
            // 
            // productListPage
            // 
            this.productListPage.Controls.Add(this.productListControl);
            this.productListPage.Name = "productListPage";
            this.productListPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.productListPage.Size = new System.Drawing.Size(534, 240);
            this.productListPage.Text = "Select Products";
            // 
            // productListControl
            // 
            this.productListControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.productListControl.Location = new System.Drawing.Point(10, 0);
            this.productListControl.Name = "productListControl";
            this.productListControl.OtherProducts = null;
            this.productListControl.ProductLoaded = null;
            this.productListControl.Size = new System.Drawing.Size(514, 240);
            this.productListControl.TabIndex = 0;
            // 
            // choosePathPage
            // 
            this.choosePathPage.Controls.Add(this.choosePathControl);
            this.choosePathPage.Name = "choosePathPage";
            this.choosePathPage.Size = new System.Drawing.Size(534, 240);
            this.choosePathPage.Text = "Installation Folder";
            // 
            // choosePathControl
            // 
            this.choosePathControl.Appearance.BackColor = System.Drawing.Color.White;
            this.choosePathControl.Appearance.Options.UseBackColor = true;
            this.choosePathControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.choosePathControl.Location = new System.Drawing.Point(0, 0);
            this.choosePathControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.choosePathControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.choosePathControl.Name = "choosePathControl";
            this.choosePathControl.Size = new System.Drawing.Size(534, 240);
            this.choosePathControl.TabIndex = 0;
            // 
            // filesOperationsPage
            // 
            this.filesOperationsPage.Controls.Add(this.filesOperationsControl);
            this.filesOperationsPage.Name = "filesOperationsPage";
            this.filesOperationsPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.filesOperationsPage.Size = new System.Drawing.Size(534, 240);
            this.filesOperationsPage.Text = "Copying Files";
            // 
            // filesOperationsControl
            // 
            this.filesOperationsControl.Appearance.BackColor = System.Drawing.Color.White;
            this.filesOperationsControl.Appearance.Options.UseBackColor = true;
            this.filesOperationsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesOperationsControl.HeaderText = "Files";
            this.filesOperationsControl.Location = new System.Drawing.Point(10, 0);
            this.filesOperationsControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.filesOperationsControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.filesOperationsControl.Name = "filesOperationsControl";
            this.filesOperationsControl.OperationText = "Please wait...";
            this.filesOperationsControl.Size = new System.Drawing.Size(514, 240);
            this.filesOperationsControl.TabIndex = 0;
            // 
            // shortcutsPage
            // 
            this.shortcutsPage.Controls.Add(this.shortcutsControl);
            this.shortcutsPage.Name = "shortcutsPage";
            this.shortcutsPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.shortcutsPage.Size = new System.Drawing.Size(534, 240);
            this.shortcutsPage.Text = "Shortcuts";
            // 
            // shortcutsControl
            // 
            this.shortcutsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shortcutsControl.Header = "Setup";
            this.shortcutsControl.Location = new System.Drawing.Point(10, 0);
            this.shortcutsControl.Name = "shortcutsControl";
            this.shortcutsControl.Size = new System.Drawing.Size(514, 240);
            this.shortcutsControl.TabIndex = 0;
            // 
            // checkInstalledPage
            // 
            this.checkInstalledPage.Name = "checkInstalledPage";
            this.checkInstalledPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.checkInstalledPage.Size = new System.Drawing.Size(534, 240);
            this.checkInstalledPage.Text = "Check Software Already Installed";
            // 
            // runAfterPage
            // 
            this.runAfterPage.Controls.Add(this.runAfterControl);
            this.runAfterPage.Name = "runAfterPage";
            this.runAfterPage.Size = new System.Drawing.Size(534, 240);
            this.runAfterPage.Text = "Run After Installation";
            // 
            // runAfterControl
            // 
            this.runAfterControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.runAfterControl.Location = new System.Drawing.Point(0, 0);
            this.runAfterControl.Name = "runAfterControl";
            this.runAfterControl.Size = new System.Drawing.Size(534, 240);
            this.runAfterControl.TabIndex = 0;
            // 
            // selectSkinPage
            // 
            this.selectSkinPage.Controls.Add(this.selectSkinControl);
            this.selectSkinPage.Name = "selectSkinPage";
            this.selectSkinPage.Size = new System.Drawing.Size(534, 240);
            this.selectSkinPage.Text = "Select Skin";
            this.selectSkinPage.Visible = false;
            // 
            // selectSkinControl
            // 
            this.selectSkinControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectSkinControl.Location = new System.Drawing.Point(0, 0);
            this.selectSkinControl.Name = "selectSkinControl";
            this.selectSkinControl.Padding = new System.Windows.Forms.Padding(10);
            this.selectSkinControl.Size = new System.Drawing.Size(534, 240);
            this.selectSkinControl.TabIndex = 0;
            // 
            // testInstalledPage
            // 
            this.testInstalledPage.Controls.Add(this.testInstalledSoftwareControl);
            this.testInstalledPage.Name = "testInstalledPage";
            this.testInstalledPage.Size = new System.Drawing.Size(534, 240);
            this.testInstalledPage.Text = "Installed Software";
            // 
            // testInstalledSoftwareControl
            // 
            this.testInstalledSoftwareControl.Appearance.BackColor = System.Drawing.Color.White;
            this.testInstalledSoftwareControl.Appearance.Options.UseBackColor = true;
            this.testInstalledSoftwareControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testInstalledSoftwareControl.HeaderText = "Installed Software";
            this.testInstalledSoftwareControl.IsShowQuestion = true;
            this.testInstalledSoftwareControl.Location = new System.Drawing.Point(0, 0);
            this.testInstalledSoftwareControl.Name = "testInstalledSoftwareControl";
            this.testInstalledSoftwareControl.OperationText = "Please wait...";
            this.testInstalledSoftwareControl.Size = new System.Drawing.Size(534, 240);
            this.testInstalledSoftwareControl.TabIndex = 0;
            // 
            // uninstallDetailsPage
            // 
            this.uninstallDetailsPage.Controls.Add(this.uninstallDetailsControl);
            this.uninstallDetailsPage.Name = "uninstallDetailsPage";
            this.uninstallDetailsPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.uninstallDetailsPage.Size = new System.Drawing.Size(534, 240);
            this.uninstallDetailsPage.Text = "Uninstall Details";
            // 
            // uninstallDetailsControl
            // 
            this.uninstallDetailsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uninstallDetailsControl.Location = new System.Drawing.Point(10, 0);
            this.uninstallDetailsControl.Name = "uninstallDetailsControl";
            this.uninstallDetailsControl.ProgramFiles = false;
            this.uninstallDetailsControl.Size = new System.Drawing.Size(514, 240);
            this.uninstallDetailsControl.TabIndex = 19;
            // 
            // termsPage
            // 
            this.termsPage.Controls.Add(this.termsOfServicesControl);
            this.termsPage.Name = "termsPage";
            this.termsPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.termsPage.Size = new System.Drawing.Size(534, 240);
            this.termsPage.Text = "Terms of Service";
            // 
            // termsOfServicesControl
            // 
            this.termsOfServicesControl.Appearance.BackColor = System.Drawing.Color.White;
            this.termsOfServicesControl.Appearance.Options.UseBackColor = true;
            this.termsOfServicesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.termsOfServicesControl.Location = new System.Drawing.Point(10, 0);
            this.termsOfServicesControl.Name = "termsOfServicesControl";
            this.termsOfServicesControl.Size = new System.Drawing.Size(514, 240);
            this.termsOfServicesControl.TabIndex = 0;
            // 
            // defaultLookAndFeel
            // 
            this.defaultLookAndFeel.LookAndFeel.SkinName = "Office 2003 Blue";
            // 
            // InstallerWizardForm
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 402);
            this.Controls.Add(this.wizardControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "InstallerWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup";
            this.Load += new System.EventHandler(this.InstallerWizardForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.completionPage.ResumeLayout(false);
            this.requirementsPage.ResumeLayout(false);
            this.welcomePage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.welcomePanel)).EndInit();
            this.welcomePanel.ResumeLayout(false);
            this.welcomeTable.ResumeLayout(false);
            this.supportPage.ResumeLayout(false);
            this.productListPage.ResumeLayout(false);
            this.choosePathPage.ResumeLayout(false);
            this.filesOperationsPage.ResumeLayout(false);
            this.shortcutsPage.ResumeLayout(false);
            this.runAfterPage.ResumeLayout(false);
            this.selectSkinPage.ResumeLayout(false);
            this.testInstalledPage.ResumeLayout(false);
            this.uninstallDetailsPage.ResumeLayout(false);
            this.termsPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
