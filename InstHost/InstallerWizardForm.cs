/*
 * Runs a DevExpress wizard form that guides a product installation from product choice and terms
 * through file operations and testing to a final report. The constructor creates the product
 * lists, hands them by reference to the list and report controls, wires the wizard and service
 * events, and locks navigation on the later pages. On Load, install instructions are found by
 * reflection in LoadSoftInstructions, and the form closes if none was loaded. InstallerService
 * commands can advance the wizard one page or close the form, and each is run on the UI thread
 * through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib.Services;


namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
		/// <summary>
		/// LoadSoftInstructions treats this still being null after ProceedProducts as meaning no
		/// product was found.
		/// </summary>
		private IProductInstallInstruction loadedProduct;
		private readonly List<IProductInstallInstruction> selectedProducts;
		private readonly List<IProductInstallInstruction> installedProducts;
		private readonly List<IProductInstallInstruction> updatedProducts;
		private readonly List<IProductInstallInstruction> removedProducts;
		private readonly List<ProductDescription> otherProducts;
		private bool isInitialized;
		private bool closeRequested;
		private bool loadFailed;
		private IProductInstallInstruction currentProduct;
		System.Threading.Thread installProcess = null;
		private bool isTesting;
		private TestingStateEnum testingState;
		private bool isOperationRunning;
		private bool recheckRequirements;
		private System.Threading.Thread testingThread;
		private readonly List<IProductInstallInstruction> failedProducts = new List<IProductInstallInstruction>();
		private TableLayoutPanel welcomeLayout;
		private LabelControl titleLabel;
		private LabelControl descriptionLabel;
		private readonly List<IProductInstallInstruction> skippedProducts = new List<IProductInstallInstruction>();

        public InstallerWizardForm()
        {
            // These readonly lists are passed by reference to finalReportControl below, so items
            // added to them later show up in the report without assigning them again.
            selectedProducts = new List<IProductInstallInstruction>();
            installedProducts = new List<IProductInstallInstruction>();
            updatedProducts = new List<IProductInstallInstruction>();
            removedProducts = new List<IProductInstallInstruction>();
            otherProducts = new List<ProductDescription>();
			// Set before InitializeComponent and SelectCase run, so anything reading it during
			// setup already sees true.
			isInitialized = true;
			InitializeComponent();
			SelectCase();
			Closing+=new System.ComponentModel.CancelEventHandler(InstallerWizardForm_Closing);
			wizardControl.SelectedPageChanging += new WizardPageChangingEventHandler(hostingWizard_SelectedPageChanging);
			wizardControl.CancelClick += new CancelEventHandler(wizardControl_CancelClick);
			wizardControl.FinishClick += new CancelEventHandler(wizardControl_FinishClick);
			InstallerService.OnCommand += new EventHandler<ServiceCommandArgs>(InstallerService_OnCommand);
			filesOperationsPage.AllowBack = false;
			filesOperationsPage.AllowNext = false;
			completionPage.AllowBack = false;
			testInstalledPage.AllowBack = false;
			testInstalledPage.AllowNext = false;
			testInstalledSoftwareControl.TestButtonClicked += new EventHandler(TestInstalledProductWorkStarted);
			testInstalledSoftwareControl.SkipButtonClicked += new EventHandler(TestInstalledProductDone);
			this.termsOfServicesControl.IsAgreeChanged += new System.EventHandler(this.OnTermsAgreementChanged);
			completionPage.AllowBack = false;
			completionPage.AllowCancel = false;
            productListControl.OtherProducts = otherProducts;
            // loadedProduct is still null here, so Load assigns both of these again once loading
            // has run.
            productListControl.ProductLoaded = loadedProduct;
            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction> { loadedProduct };
			finalReportControl.ProductsSelected = selectedProducts;
			finalReportControl.ProductsInstalled = installedProducts;
            finalReportControl.ProductsUpdated = updatedProducts;
			finalReportControl.ProductsRemoved = removedProducts;
			Logger.Write("InstallerWizardForm created");
        }

        string _InstallPath;
		[Obfuscation(Exclude=false,Feature="renaming")]
        public string InstallPath
        {
            get { return _InstallPath; }
            set { _InstallPath = value; }
        }

		string _ChosenPath;
		[Obfuscation(Exclude = false, Feature = "renaming")]
		public string ChosenPath
        {
			get { return _ChosenPath; }
			set { _ChosenPath = value; }
        }

		string _FilesPath;
		private string FilesPath
		{
			get { return _FilesPath; }
			set { _FilesPath = value; }
		}

		/// <summary>
		/// Filters the selection held by productListControl, not the selectedProducts field, and
		/// FindAll builds a new list on every read.
		/// </summary>
		public List<IProductInstallInstruction> NeedLicenseProducts
		{
			get
			{
				return productListControl.ProductsSelected.FindAll(delegate(IProductInstallInstruction product)
				{
					return product.NeedLicense;
				}
				);
			}
		}

		bool isAbortedByUser = false;
		public bool IsAbortedByUser
		{
			get { return isAbortedByUser; }
			set { isAbortedByUser = value; }
		}

		bool _AbortPending = false;
		public bool AbortPending
		{
			get { return _AbortPending; }
			set { _AbortPending = value; }
		}

		/// <summary>
		/// Next moves to the page after the current one only if such a page exists. With four pages
		/// and the last one selected, index 3 fails the check 4 &gt; 4, so nothing happens.
		/// Exceptions are logged and not rethrown.
		/// </summary>
		private void InstallerService_OnCommand(object sender, ServiceCommandArgs e)
        {
			switch (e.Command)
			{
				case InstallerServiceCommand.Next:
					try
					{
						WizardPageCollection pages = wizardControl.Pages;
						BaseWizardPage pg = wizardControl.SelectedPage;
						int index = pages.IndexOf(pg);
						if (index >= 0 && pages.Count > index + 1)
						{
							// Invoke runs the page change on the form's UI thread and blocks until
							// it is done.
							Invoke((MethodInvoker)(() => wizardControl.SelectedPage = wizardControl.Pages[index + 1]));
						}
					}
					catch (Exception ex)
					{
						Logger.Write("Exception at instaler client : InstallerService_OnCommand: " + ex);
					}
					break;
				case InstallerServiceCommand.Finish:
					try
					{
						// Close is run through Invoke as well, and a failure is only logged.
						Invoke((MethodInvoker)Close);
					}
					catch
					{
						Logger.Write("Exception at instaler client : InstallerService_OnCommand: cannot bring window to foreground");
					}
					break;
			}
		}

		private void InstallerWizardForm_Load(object sender, EventArgs e)
        {
			// Loading is skipped inside the designer.
			if (DesignMode)
				return;

            LoadSoftInstructions();

			if (loadedProduct == null)
			{
				Logger.Write("No product was loaded");
				MessageBox.Show("No product was loaded", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				loadFailed = true;
				// Close does not end this method, so SelectCase and the control assignments below
				// still run, with loadedProduct null.
				Close();
			}

			SelectCase();
			productListControl.ProductLoaded = loadedProduct;
			finalReportControl.ProductsLoaded = new List<IProductInstallInstruction> { loadedProduct };
        }
		
		public void LoadSoftInstructions()
		{
			// Passed unchanged to ProceedProducts for every assembly it examines.
			string interfaceNamespace = "InstInterface";
			string interfaceName = "IProductInstallInstruction";

			// Under a debugger every DLL next to the executable is scanned instead of the
			// instructions assembly alone.
			if (Debugger.IsAttached)
			{
				string searchDir = AppDomain.CurrentDomain.BaseDirectory;
				Logger.Write("Loading instructions from : " + searchDir);
				string[] dllFiles = Directory.GetFiles(searchDir, "*.dll");
				foreach (string dllFile in dllFiles)
				{
					try
					{
						Assembly assembly;
						try
						{
							// Files that cannot be loaded as assemblies are skipped without a
							// message. Errors raised while processing a loaded assembly are logged
							// and shown with the file name, and the loop then goes on to the next
							// file.
							assembly = Assembly.LoadFrom(dllFile);
						}
						catch
						{
							continue;
						}
						ProceedProducts(assembly, interfaceNamespace, interfaceName);
					}
					catch (Exception ex)
					{
						Logger.Write("Exception at instaler client : LoadSoftInstructions: " + ex, Logger.MessageStatus.Error);
						MessageBox.Show("Product can not be loaded : " + dllFile, "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				// Returning here skips the "No products" check, so this path never shows that
				// message; Load still reports a null loadedProduct.
				return;
			}

			// Outside the debugger, only the assembly that contains the type returned by
			// InitLoaderType is searched.
			Assembly instructionsAssembly = (Assembly)GetAssemblyOfType(InitLoaderType());
			try
			{
				ProceedProducts(instructionsAssembly, interfaceNamespace, interfaceName);
				// Throwing sends an empty result into the same catch that handles load errors, so
				// either case is logged and shown to the user. loadedProduct stays null, and Load
				// then closes the form.
				if (loadedProduct == null)
					throw new Exception("No products");
			}
			catch (Exception exc)
			{
				Logger.Write("Exception at instaler client : LoadSoftInstructions: " + exc, Logger.MessageStatus.Error);
				MessageBox.Show("No products were found.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
    }
}
