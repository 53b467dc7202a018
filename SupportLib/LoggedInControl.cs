/*
 * Shows the logged-in user's login name and a button that runs whatever callback is assigned to
 * ClickGetLicense. The same callback also runs when the installer service raises a WriteLicence
 * command, marshalled onto the UI thread. The control subscribes to the service's static event on
 * construction and unsubscribes on Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;

namespace SupportLib
{
	public  class LoggedInControl : DevExpress.XtraEditors.XtraUserControl
	{
		private User _loggedUser;
		private IContainer components;
		private SimpleButton btnGetLicense;
		private TableLayoutPanel leftRightPanel;
		private LabelControl lblLoginName;
		private LabelControl labelControl1;

		private DotNet4Replacement.Action _clickGetLicense;

		public LoggedInControl()
		{
			InitializeComponent();
			// Subscribing to a static event keeps this control reachable until Dispose removes the
			// handler.
			SupportLib.Services.InstallerService.OnCommand += OnServiceCommand;
		}

		public DotNet4Replacement.Action ClickGetLicense
		{
			get { return _clickGetLicense; }
			set { _clickGetLicense = value; }
		}

		public User LoggedUser
		{
			get { return _loggedUser; }
			// Setting null clears the label to an empty string, replacing the designer's "--"
			// placeholder.
			set { _loggedUser = value;
			UpdateLoginLabel();
			}
		}


		void OnServiceCommand(object sender, SupportLib.Services.ServiceCommandArgs e)
		{
			if (e.Command ==  SupportLib.Services.InstallerServiceCommand.WriteLicence)
			{
				try
				{
					// Invoke blocks the service's thread until the click runs on the UI thread;
					// exceptions from Invoke or from the callback are logged here instead of
					// reaching the service.
					this.Invoke((MethodInvoker)delegate { btnGetLicense_Click(null, null); });
				}
				catch (Exception ex)
				{
					Logger.WriteE(string.Format("Error in invoke:{0}", ex));
				}
			}
		}

		void UpdateLoginLabel()
		{
			if (_loggedUser == null)
			{
				lblLoginName.Text =  "";
				return;
			}
			lblLoginName.Text = _loggedUser.Login;
		}

		void btnGetLicense_Click(object sender, EventArgs e)
		{
			// With no callback assigned, clicks and service commands do nothing.
			if (ClickGetLicense != null)
				ClickGetLicense();

		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The handler is removed whatever the disposing flag.
			SupportLib.Services.InstallerService.OnCommand -= OnServiceCommand;
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnGetLicense = new DevExpress.XtraEditors.SimpleButton();
			this.leftRightPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lblLoginName = new DevExpress.XtraEditors.LabelControl();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.leftRightPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnGetLicense
			// 
			this.btnGetLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnGetLicense.Appearance.Options.UseTextOptions = true;
			this.btnGetLicense.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.btnGetLicense.Location = new System.Drawing.Point(187, 70);
			this.btnGetLicense.Name = "btnGetLicense";
			this.btnGetLicense.Size = new System.Drawing.Size(150, 25);
			this.btnGetLicense.TabIndex = 0;
			this.btnGetLicense.Text = "&Varias licencias en línea";
			this.btnGetLicense.Click += new System.EventHandler(this.btnGetLicense_Click);
			// 
			// leftRightPanel
			// 
			this.leftRightPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.leftRightPanel.ColumnCount = 2;
			this.leftRightPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.leftRightPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.leftRightPanel.Controls.Add(this.lblLoginName, 1, 0);
			this.leftRightPanel.Controls.Add(this.labelControl1, 0, 0);
			this.leftRightPanel.Location = new System.Drawing.Point(3, 3);
			this.leftRightPanel.Name = "leftRightPanel";
			this.leftRightPanel.RowCount = 1;
			this.leftRightPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.leftRightPanel.Size = new System.Drawing.Size(520, 24);
			this.leftRightPanel.TabIndex = 1;
			// 
			// lblLoginName
			// 
			this.lblLoginName.Location = new System.Drawing.Point(106, 3);
			this.lblLoginName.Name = "lblLoginName";
			this.lblLoginName.Size = new System.Drawing.Size(12, 13);
			this.lblLoginName.TabIndex = 1;
			this.lblLoginName.Text = "--";
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(3, 3);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(97, 13);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "Usuario registrado:";
			// 
			// LoggedInControl
			// 
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.leftRightPanel);
			this.Controls.Add(this.btnGetLicense);
			this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.Name = "LoggedInControl";
			this.Size = new System.Drawing.Size(523, 219);
			this.Appearance.BackColor = Color.White;
			this.leftRightPanel.ResumeLayout(false);
			this.leftRightPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
