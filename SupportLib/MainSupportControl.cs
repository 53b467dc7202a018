/*
 * Hosts a step-by-step licensing screen that shows one child control at a time in a center panel
 * while UserOperations does the work on background threads. Init stores the product and mode, then
 * a worker thread builds UserOperations and hands back to the UI thread to wire callbacks and
 * prefill saved credentials. Each step starts a new Thread, and each *Done callback returns to the
 * UI thread through Invoke before switching controls. The regular path is authorize, write a
 * temporary hardware file, fetch available sales, pick or auto-select one, then fetch the license
 * (plus an extra key for one product type) and raise LicenseReceived. Reset returns to the
 * authorization screen and clears the license and logged user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Global;
using InstInterface;
using Microsoft.Win32;
using SupportLib.Properties;

namespace SupportLib
{
	public class MainSupportControl : XtraUserControl
	{

		#region Public

		#region Properties

		/// <summary>
		/// Set only by Init; the description getter below dereferences it, so Init must run before
		/// any step that reads the description.
		/// </summary>
		public IProductInstallInstruction CurrentProduct { get; private set; }
		public ProductDescription CurrentProductDescription
		{
			get { return CurrentProduct.ProductDescription; }
		}

        /// <summary>
        /// Static, so all instances share it; the constructor overwrites it, and it serves as the
        /// caption of every InfoMessage shown by this control.
        /// </summary>
        public static string ControlName { get; set; }

	    /// <summary>
	    /// Writes the bytes of an embedded resource to hardware.id inside a SupportLib folder under
	    /// the temp path and returns the full file path; Path.GetTempPath ends with a separator, so
	    /// the folder becomes e.g. …\Temp\SupportLib. CreateHardwareFile deletes the whole folder
	    /// afterwards.
	    /// </summary>
	    private string WriteHardwareIdFile()
	    {
            byte[] key;

	        key = (byte[]) InstResources.ResourcesProvider.GetResource("hasp_000019eb");
	        var tempPath = string.Format("{0}SupportLib", Path.GetTempPath());
	        var filePath = string.Format("{0}\\hardware.id", tempPath);
	        // WriteAllBytes does not create missing folders, so the directory is created first.
	        if (!Directory.Exists(tempPath))
	            Directory.CreateDirectory(tempPath);
	        File.WriteAllBytes(filePath, key);
	        return filePath;
	    }

	    public string HeaderText
		{
			get { return HeaderLabel.Text; }
			set { HeaderLabel.Text = value; }
		}

		/// <summary>
		/// Setting null or empty text also hides the label, as happens when Reset shows the demo
		/// control with an empty operation text.
		/// </summary>
		public string OperationText
		{
			get { return OperationLabel.Text; }
			set
			{
				OperationLabel.Text = value;
				OperationLabel.Visible = !string.IsNullOrEmpty(value);
			}
		}
		
		/// <summary>
		/// Non-null from a successful GetLicensesDone until the next Reset.
		/// </summary>
		public ILicense ProductLicense { get; private set; }
		
		/// <summary>
		/// Raised on the UI thread once a license is installed, either from GetLicensesDone or
		/// after the extra key arrives in GetProxifierLicenseKeyDone; a null value means no
		/// listener.
		/// </summary>
		public DotNet4Replacement.Action LicenseReceived { get; set; }
		
		#endregion

		#region Constructor

		/// <summary>
		/// Starts with the loading picture visible and the table hidden; Reset, reached at the end
		/// of GetInfoInvoke, swaps them.
		/// </summary>
		public MainSupportControl()
		{
			InitializeComponent();

            ControlName = "Proxifier";

			pictureEdit.Visible = true;
			tableLayoutPanel.Visible = false;

			Load += OnLoad;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			if (DesignMode)
				return;
		}

		#endregion

		#region Init

		/// <summary>
		/// Connects child-control events and UserOperations completion callbacks to this control's
		/// handlers; it runs in GetInfoInvoke after userOperations exists, because it sets
		/// properties on that instance.
		/// </summary>
		private void InitActions()
		{
			authorizationControl.ClickAuthorize = ClickAuthorize;

			demoAuthControl.ClickAuthorize = ClickDemoAuthorize;

            loggedInControl.ClickGetLicense = LoginUserDone;
            
            userOperations.GetProxifierLicenseKeyDone = GetProxifierLicenseKeyDone;
                    
			userOperations.GetUserDone = GetUserDone;

			userOperations.GetLicensesDone = GetLicensesDone;

			userOperations.CreateHardwareFileDone = CreateHardwareFileDone;

			userOperations.GetAvailableSalesDone = GetAvailableSalesDone;

			userOperations.AddDemoSaleDone = AddDemoSaleDone;

			saleControl.AccessibilitySelected = SaleAccessibilitySelected;
		}

		#endregion

		#region StoreRelatedSaleId

		/// <summary>
		/// Saves the selected sale's Id as RelatedSaleID under
		/// HKCU\Software\&lt;Locale&gt;\&lt;Name&gt;\&lt;Version&gt;, opening the key writable or
		/// creating it; any exception is only logged, so sale selection carries on.
		/// </summary>
		private void StoreRelatedSaleId(SaleDescription relatedSale)
		{
			try
			{
				const string regPath = "Software\\{0}\\{1}\\{2}";
				string path;
				// The path is assigned inside the argument so CreateSubKey can reuse the same
				// formatted string when OpenSubKey returns null.
				using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(path = string.Format(regPath, CurrentProductDescription.Locale,
					CurrentProductDescription.Name,
					CurrentProductDescription.Version), true) ?? Registry.CurrentUser.CreateSubKey(path))
				{
				    if (userKey != null)
				        userKey.SetValue("RelatedSaleID", relatedSale.Id);
				}
			}
			catch (Exception e)
			{
				Logger.WriteE("Support: Writing RelatedSaleId to the registry failed" + e);
			}

		}

		#endregion 

		#region CreateHardwareFile

		/// <summary>
		/// Runs on a worker thread started by LoginUserDone; the finally block removes the temp
		/// folder once userOperations.CreateHardwareFile returns or throws, and a failed delete is
		/// only logged. The outcome comes back through CreateHardwareFileDone.
		/// </summary>
		private void CreateHardwareFile()
		{
		    var fullpath = WriteHardwareIdFile();
			try
			{
                userOperations.CreateHardwareFile(fullpath);
			}
			finally
			{
				try
				{
					string path = Path.GetDirectoryName(fullpath);
					if (path != null && Directory.Exists(path))
						Directory.Delete(path, true);
				}
				catch (Exception e)
				{
					Logger.Write(string.Format("Failed to delete temporary authentication files: {0}", e));
				}
			}

		}

		#endregion 

		#region GetInfo

		/// <summary>
		/// Runs on the thread started by Init: builds and initializes UserOperations off the UI
		/// thread, shows an error if it reports not initialized, then moves to the UI thread for
		/// the rest of the setup.
		/// </summary>
		private void GetInfo()
		{
			userOperations = new UserOperations();
			userOperations.Init();
			if (!userOperations.Initialized)
				InfoMessage.Show(ErrCode.UnknownError,
				                 "Support control has not been started.",
				                 MessageBoxIcon.Error);

			Invoke(new MethodInvoker(GetInfoInvoke));
		}

		/// <summary>
		/// Prefills the demo or regular authorization control from credentials saved in the
		/// registry, marking the password as a hash so it is not hashed again at login. In demo
		/// mode a miss puts the demo control into registration mode. Ends with Reset to show the
		/// right screen.
		/// </summary>
		private void GetInfoInvoke()
		{
			InitActions();

			string login = null, pHash = null;
			if (isDemoWithLicense)
			{
				if (UserAuthInfo.GetAuthInfoFromRegistry(CurrentProductDescription.Manufacturer,
														 CurrentProductDescription.Locale,
														 CurrentProductDescription.Name,
														 ref login,
														 ref pHash))
				{
					demoAuthControl.Login = login;
					demoAuthControl.Password = pHash;
					demoAuthControl.IsHash = true;
					demoAuthControl.IsLoginMode = true;
				}
				else
				{
					demoAuthControl.IsLoginMode = false;
				}

				demoAuthControl.Locale = CurrentProductDescription.Locale;
			}
			else if (UserAuthInfo.GetAuthInfoFromRegistry(CurrentProductDescription.Manufacturer,
														  CurrentProductDescription.Locale,
														  CurrentProductDescription.Name,
														  ref login,
														  ref pHash))
			{
				authorizationControl.Login = login;
				authorizationControl.Password = pHash;
				authorizationControl.IsHash = true;
				authorizationControl.Locale = CurrentProductDescription.Locale;
			}

			Reset();
		}
		#endregion 

		#region Authorization

		/// <summary>
		/// Shows the loading control, then logs in on a new thread; the result arrives in
		/// GetUserDone.
		/// </summary>
		private void ClickAuthorize()
		{
			loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
			ShowControl(loadingControl, "Authorizing");
			new Thread(LoginUser).Start();
		}

		/// <summary>
		/// A demo control in login mode logs in an existing user, otherwise a new demo user is
		/// registered; both outcomes arrive through the callbacks set in InitActions.
		/// </summary>
		private void ClickDemoAuthorize()
		{
			loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
			if (demoAuthControl.IsLoginMode)
			{
				ShowControl(loadingControl, "Authorizing");
				new Thread(LoginDemoUser).Start();
			}
			else
			{
				ShowControl(loadingControl, "RegisteringDemoUser");
				new Thread(RegisterDemoUser).Start();
			}
		}

		/// <summary>
		/// A password loaded from the registry is already a hash and is sent as is; a typed
		/// password is hashed with Utils.HashString first.
		/// </summary>
		private void LoginUser()
		{
		    string hashPassword;
		    if (authorizationControl.IsHash)
			    hashPassword = authorizationControl.Password;
            else
                hashPassword = Utils.HashString(authorizationControl.Password);

            userOperations.GetUser(authorizationControl.Login, hashPassword);
        }

		/// <summary>
		/// Same hashing rule as LoginUser, applied to the demo control's credentials.
		/// </summary>
		private void LoginDemoUser()
		{
            string hashPassword;
            if (demoAuthControl.IsHash)
                hashPassword = demoAuthControl.Password;
            else
                hashPassword = Utils.HashString(demoAuthControl.Password);

            userOperations.GetUser(demoAuthControl.Login, hashPassword);
		}

		private void RegisterDemoUser()
		{
            userOperations.RegisterDemoUser(demoAuthControl.Login, CurrentProductDescription.Locale);
		}

		#endregion 

        #endregion

        #region Private

		#region GetProxifierLicenseKeyDone
		/// <summary>
		/// An empty key returns to the logged-in screen; otherwise the key is added to the product
		/// as a custom parameter before LicenseReceived fires, so listeners can read it.
		/// </summary>
		private void GetProxifierLicenseKeyDone(string licensekey)
        {
            Invoke(new MethodInvoker(delegate
                                        {
                                            if (string.IsNullOrEmpty(licensekey))
                                            {
                                                InfoMessage.Show("GetProxifierLicenceFailed", ControlName, MessageBoxIcon.Error);
                                                ShowControl(loggedInControl, "LoginToSystem");
                                                return;
                                            }

                                            CurrentProduct.AddCustomParam("AddParamProxifierLicence", licensekey);

                                            loadingControl.StatusIcon = LoadingControl.IconEnum.Ok;
                                            ShowControl(loadingControl, "LicenseInstalled");

                                            if (LicenseReceived != null)
                                                LicenseReceived();
                                        }));
        }

	    #endregion 

		#region GetUserDone

		/// <summary>
		/// Regular mode: a null user shows the error and resets, while a valid user is saved to the
		/// registry and the logged-in screen shown. Demo mode: a user is saved and a demo sale
		/// requested, with the result in AddDemoSaleDone; UserAlreadyExists switches the demo
		/// control to login mode before Reset, so the next click logs in instead of registering.
		/// </summary>
		void GetUserDone(User user, ErrCode errCode)
		{
			Invoke(new MethodInvoker(delegate
										{
											if (!isDemoWithLicense)
											{
												if (user == null)
												{
													InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
													Reset();
													return;
												}

												UserAuthInfo.StoreAuthInfoToRegistry(CurrentProductDescription.Manufacturer,
												                                     CurrentProductDescription.Locale,
												                                     CurrentProductDescription.Name,
												                                     user.Login,
												                                     user.PasswordHash);
												loggedInControl.LoggedUser = user;
												ShowControl(loggedInControl, "LoginToSystem");
												return;
											}

											if (user != null)
											{
												UserAuthInfo.StoreAuthInfoToRegistry(CurrentProductDescription.Manufacturer,
												                                     CurrentProductDescription.Locale,
												                                     CurrentProductDescription.Name,
												                                     user.Login,
												                                     user.PasswordHash);
												userOperations.AddDemoSaleForUser(user, CurrentProductDescription.Locale, CurrentProductDescription.TypeID);
												return;
											}

											if (errCode == ErrCode.UserAlreadyExists)
											{
												demoAuthControl.IsLoginMode = true;
												Reset();
												InfoMessage.Show("UserAlreadyExists", ControlName, MessageBoxIcon.Information);
											}
											else
											{
												InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
											    Reset();
											}
										}));
		}
		#endregion 

		#region AddDemoSaleDone

		/// <summary>
		/// On success the user becomes the logged user; on failure Reset also clears the logged
		/// user.
		/// </summary>
		private void AddDemoSaleDone(User user, bool addDemoResult, ErrCode errCode)
		{
			Invoke(new MethodInvoker(delegate
										{
											if (addDemoResult)
											{
											    loggedInControl.LoggedUser = user;
                                                ShowControl(loggedInControl, "LoginToSystem");
											}
											else
											{
												InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                                                Reset();
                                            }
										}));
		}

		#endregion

		#region GetLicensesDone

		/// <summary>
		/// Stores the license; for the product type checked below it then fetches an extra key on a
		/// new thread using currentSale, set earlier by SaleAccessibilitySelected or
		/// GetAvailableSalesDone. Other products finish here.
		/// </summary>
		private void GetLicensesDone(License license, ErrCode errCode)
		{
			Invoke(new MethodInvoker(delegate
										{
											if (license == null)
											{
												InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
												ShowControl(loggedInControl, "LoginToSystem");
												return;
											}

											ProductLicense = license;

											if (CurrentProduct.GetCustomParam("ProductType") == "Proxifier")
											{
												loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
												ShowControl(loadingControl, "GettingProxifierLicenseKey");
												new Thread(() => userOperations.GetProxifierLicenseKey(loggedInControl.LoggedUser, currentSale)).Start();
												return;
											}

											loadingControl.StatusIcon = LoadingControl.IconEnum.Ok;
											ShowControl(loadingControl, "LicenseInstalled");

											if (LicenseReceived != null)
												LicenseReceived();
										}));
		}

		#endregion 

		#region SaleAccessibilitySelected

		/// <summary>
		/// Called when the user picks a sale in saleControl; records it as currentSale and in the
		/// registry before requesting licenses on a new thread.
		/// </summary>
		private void SaleAccessibilitySelected(SaleHardwareAccessibility accessibility)
		{
			loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
			ShowControl(loadingControl, "IdentifyingHardware");
			currentSale = accessibility.Sale;
			StoreRelatedSaleId(currentSale);
			new Thread(() => userOperations.GetLicenses(loggedInControl.LoggedUser, CurrentProductDescription, accessibility)).Start();
		}
		#endregion 

		#region LoginUserDone

		/// <summary>
		/// Without a logged user the flow restarts from Reset instead of creating the hardware
		/// file.
		/// </summary>
		private void LoginUserDone()
		{
			if (loggedInControl.LoggedUser == null)
			{
				InfoMessage.Show("NotLoggedIn", ControlName, MessageBoxIcon.Error);
				Reset();
				return;
			}

			loadingControl.StatusIcon = LoadingControl.IconEnum.Gears;
			ShowControl(loadingControl, "CreatingHardwareFile");
			new Thread(CreateHardwareFile).Start();
		}		

		#endregion

		#region CreateHardwareFileDone

		/// <summary>
		/// Clears currentSale so a sale from an earlier attempt is not reused; empty file content
		/// returns to the logged-in screen, otherwise available sales are fetched for that content.
		/// </summary>
		private void CreateHardwareFileDone(string fileContent)
		{
			Invoke(new MethodInvoker(delegate
										{
											currentSale = null;

											if (string.IsNullOrEmpty(fileContent))
											{
												InfoMessage.Show("CreateHardwareFileFailed", ControlName, MessageBoxIcon.Error);
												ShowControl(loggedInControl, "LoginToSystem");
												return;
											}

											loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
											ShowControl(loadingControl, "IdentifyingHardware");
											new Thread(() => userOperations.GetAvailableSales(loggedInControl.LoggedUser, CurrentProductDescription, fileContent)).Start();
										}));
		}

		#endregion

		#region GetAvailableSalesDone

		/// <summary>
		/// Chooses a path by result: an error or zero sales returns to the logged-in screen,
		/// exactly one sale is selected automatically as in SaleAccessibilitySelected, and two or
		/// more go to saleControl for the user to pick.
		/// </summary>
		private void GetAvailableSalesDone(List<SaleHardwareAccessibility> accessibilities, ErrCode errCode)
		{
			Invoke(new MethodInvoker(delegate
										{
                                            if (errCode != ErrCode.None)
                                            {
                                                InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                                                
                                                ShowControl(loggedInControl, "LoginToSystem");
                                                return;
                                            }

                                            // Zero accessibilities are reported as
                                            // CannotActivateThisHardware even though errCode was
                                            // None.
                                            if (accessibilities.Count == 0)
                                            {
                                                errCode = ErrCode.CannotActivateThisHardware;
                                                InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);

                                                ShowControl(loggedInControl, "LoginToSystem");
                                                return;
                                            }

                                            if(accessibilities.Count == 1)
											{
												loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
												
												ShowControl(loadingControl, "IdentifyingHardware");

												currentSale = accessibilities[0].Sale;

												StoreRelatedSaleId(currentSale);
                                                
												ThreadStart getLicenses = delegate { userOperations.GetLicenses(loggedInControl.LoggedUser, CurrentProductDescription, accessibilities[0]); };
												new Thread(getLicenses).Start();
                                                return;

                                            }

										    if (accessibilities.Count > 1)
											{
												saleControl.Accessibilities = accessibilities;

												ShowControl(saleControl, "AddDemoSale");
											}
										}));
		}

		#endregion

		#endregion

		#region Public methods

		#region Init

		/// <summary>
		/// Stores the product and mode, then returns at once while GetInfo runs on a new thread;
		/// the control's handle must exist by the time GetInfo calls Invoke.
		/// </summary>
		public void Init(IProductInstallInstruction product, bool isDemoWithLicense)
		{
			CurrentProduct = product;
			
            this.isDemoWithLicense = isDemoWithLicense;
			
			new Thread(GetInfo).Start();
		}

		#endregion 

		#region Reset

		/// <summary>
		/// Shows the table instead of the loading picture, drops the license and logged user, and
		/// shows the demo or regular authorization control; it changes controls, so it runs on the
		/// UI thread.
		/// </summary>
		public void Reset()
		{
			pictureEdit.Visible = false;
			tableLayoutPanel.Visible = true;

			ProductLicense = null;
			loggedInControl.LoggedUser = null;

			if (isDemoWithLicense)
			{
				ShowControl(demoAuthControl, "");
			}
		    else
            {
                ShowControl(authorizationControl, "PerformingAuthorization");
            }
		}

		#endregion

		#endregion

		#region Control manipulation

		/// <summary>
		/// Replaces whatever is in CenterPanel with the given control, docked to fill; null leaves
		/// the panel empty. Clear removes children without disposing them, so the same child
		/// screens can be shown again later.
		/// </summary>
		public void ShowControl(Control control, string operationText)
		{
			OperationText = operationText;
			
			CenterPanel.Controls.Clear();
			
            if(control != null)
            {
                CenterPanel.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
		}

	    #endregion

		#region Component

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: a one-column table with the header row, the operation row and a
		/// center panel taking the remaining height, plus a loading picture shown until Reset.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainSupportControl));
			imageCollection = new DevExpress.Utils.ImageCollection();
			captionLabel = new System.Windows.Forms.Label();
			tableLayoutPanel = new TableLayoutPanel();
			CenterPanel = new PanelControl();
			HeaderLabel = new LabelControl();
			OperationLabel = new LabelControl();
			pictureEdit = new PictureEdit();
			((System.ComponentModel.ISupportInitialize)imageCollection).BeginInit();
			tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)CenterPanel).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureEdit.Properties).BeginInit();
			SuspendLayout();

			imageCollection.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject("imageCollection.ImageStream");
			imageCollection.Images.SetKeyName(0, "image0");
			imageCollection.Images.SetKeyName(1, "image1");

			captionLabel.AutoSize = true;
			captionLabel.Dock = DockStyle.Top;
			captionLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			captionLabel.ForeColor = Color.FromArgb(50, 50, 50);
			captionLabel.Location = new Point(3, 6);
			captionLabel.Margin = new Padding(3, 6, 3, 0);
			captionLabel.Name = "captionLabel";
			captionLabel.Size = new Size(212, 13);
			captionLabel.TabIndex = 3;
			captionLabel.Text = "captionLabel";
			captionLabel.TextAlign = ContentAlignment.MiddleCenter;

			tableLayoutPanel.ColumnCount = 1;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel.Controls.Add(CenterPanel, 0, 2);
			tableLayoutPanel.Controls.Add(HeaderLabel, 0, 0);
			tableLayoutPanel.Controls.Add(OperationLabel, 0, 1);
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 3;
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel.Size = new Size(405, 268);
			tableLayoutPanel.TabIndex = 0;
			tableLayoutPanel.Visible = false;

			CenterPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			CenterPanel.Dock = DockStyle.Fill;
			CenterPanel.Location = new Point(0, 38);
			CenterPanel.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			CenterPanel.LookAndFeel.UseDefaultLookAndFeel = false;
			CenterPanel.Margin = new Padding(0);
			CenterPanel.Name = "CenterPanel";
			CenterPanel.Size = new Size(405, 230);
			CenterPanel.TabIndex = 1;

			HeaderLabel.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			HeaderLabel.Appearance.ForeColor = Color.Maroon;
			HeaderLabel.Location = new Point(3, 3);
			HeaderLabel.Name = "HeaderLabel";
			HeaderLabel.Size = new Size(57, 13);
			HeaderLabel.TabIndex = 0;
			HeaderLabel.Text = "HeaderLabel";

			OperationLabel.Appearance.ForeColor = Color.DimGray;
			OperationLabel.Location = new Point(3, 22);
			OperationLabel.Name = "OperationLabel";
			OperationLabel.Size = new Size(63, 13);
			OperationLabel.TabIndex = 2;
			OperationLabel.Text = "OperationLabel";

			pictureEdit.Anchor = AnchorStyles.Top;
			pictureEdit.EditValue = SupportLib.Properties.Resources.LoadingImage;
			pictureEdit.Location = new Point(99, 44);
			pictureEdit.Name = "pictureEdit";
			pictureEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			pictureEdit.Properties.ShowMenu = false;
			pictureEdit.Size = new Size(206, 100);
			pictureEdit.TabIndex = 5;

			Appearance.BackColor = Color.White;
			Appearance.Options.UseBackColor = true;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(pictureEdit);
			Controls.Add(tableLayoutPanel);
			LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			LookAndFeel.UseDefaultLookAndFeel = false;
			Name = "MainSupportControl";
			Size = new Size(405, 268);
			((System.ComponentModel.ISupportInitialize)imageCollection).EndInit();
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)CenterPanel).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureEdit.Properties).EndInit();
			ResumeLayout(false);
		}

		#endregion

		#region Intenal fields

		/// <summary>
		/// Child screens are created once and reused; ShowControl moves them in and out of
		/// CenterPanel.
		/// </summary>
		private readonly AuthorizationControl authorizationControl = new AuthorizationControl();
		
		private readonly DemoAuthorizationControl demoAuthControl = new DemoAuthorizationControl();
		
		private readonly LoadingControl loadingControl = new LoadingControl();
		
		private readonly LoggedInControl loggedInControl = new LoggedInControl();

		private readonly SelectSaleControl saleControl = new SelectSaleControl();

		/// <summary>
		/// Set in Init; selects the demo or regular branch in GetInfoInvoke, GetUserDone and Reset.
		/// </summary>
		bool isDemoWithLicense;

		/// <summary>
		/// Sale chosen for the current license request; read by GetLicensesDone for the extra key
		/// and cleared by CreateHardwareFileDone.
		/// </summary>
		private SaleDescription currentSale;

		/// <summary>
		/// Created in GetInfo on a worker thread; null until then, which is why InitActions runs
		/// only afterwards.
		/// </summary>
		private UserOperations userOperations;

		private System.ComponentModel.IContainer components = null;

		private DevExpress.Utils.ImageCollection imageCollection;

		private System.Windows.Forms.Label captionLabel;

		private TableLayoutPanel tableLayoutPanel;

		private LabelControl HeaderLabel;

		private PanelControl CenterPanel;

		private LabelControl OperationLabel;

		private PictureEdit pictureEdit;

		#endregion
	}
}
