/*
 * Asks for a login and password, pre-filled from the registry through UserAuthInfo. On OK it saves
 * the login and an MD5 hash of the password, then closes with DialogResult.OK. The parameterless
 * constructor works with the key derived from the startup path. The other constructor addresses an
 * explicit locale and product key, and _productName later picks the matching store overload.
 * _isHash records whether the password box still holds an already-hashed value loaded from the
 * registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using Global.ZenvalorExtensions;
// ReSharper disable UnusedMember.Global
// ReSharper disable CheckNamespace

namespace Global.UserAuth
{
	public class GetAuthCredentials : XtraForm
	{
		/// <summary>
		/// Set to true only when a non-empty hash was loaded, and reset by any edit of the password
		/// box, so a stored hash is never hashed a second time.
		/// </summary>
		private bool _isHash;
		private IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private LabelControl labelControl1;
		private LabelControl labelControl2;
		private TextEdit _teLogin;
		private TextEdit _tePass;
		private System.Windows.Forms.Panel panel1;
		private SimpleButton _sbCancel;
		private SimpleButton _sbOk;
		private readonly string _locale;
		private readonly string _productName;

		public GetAuthCredentials()
		{
			InitializeComponent();
			string login;
			string pwdHash;
			if (UserAuthInfo.GetAuthInfoFromRegistry("CyneRex", out login, out pwdHash))
			{
				_isHash = !string.IsNullOrEmpty(pwdHash);
				_teLogin.EditValue = login ?? "";
				_tePass.EditValue = pwdHash ?? ""; 
			}
			// The handler is attached after the box is pre-filled, so loading the stored hash does
			// not immediately clear _isHash.
			_tePass.TextChanged += TePassOnTextChanged;
		}

		public GetAuthCredentials(string locale, string productName)
		{
			_locale = locale;
			_productName = productName;
			InitializeComponent();
			string login = null;
			string pwdHash = null;
			if (UserAuthInfo.GetAuthInfoFromRegistry("CyneRex", locale, productName, ref login, ref pwdHash))
			{
				_isHash = !string.IsNullOrEmpty(pwdHash);
				_teLogin.EditValue = login ?? "";
				_tePass.EditValue = pwdHash ?? "";
			}
			_tePass.TextChanged += TePassOnTextChanged;
		}

		private void TePassOnTextChanged(object sender, EventArgs eventArgs)
		{
			_isHash = false;
		}

		private void _sbOk_Click(object sender, EventArgs e)
		{
			// A loaded hash is saved unchanged. Any typed text goes through the GetMD5Hash
			// extension, and an empty box is hashed too.
			var passwordHash = _isHash ? Convert.ToString(_tePass.EditValue) : Convert.ToString(_tePass.EditValue).GetMD5Hash();

			// _productName is null only after the parameterless constructor, which selects the
			// three-argument overload based on RegPath.
			var stored = _productName == null
				? UserAuthInfo.StoreAuthInfoToRegistry("CyneRex", Convert.ToString(_teLogin.EditValue), passwordHash)
				: UserAuthInfo.StoreAuthInfoToRegistry("CyneRex", _locale, _productName, Convert.ToString(_teLogin.EditValue), passwordHash);
			// If saving fails, an error box is shown and the form stays open so the user can retry
			// or cancel.
			if (!stored)
			{
				XtraMessageBox.Show("Не могу сохранить данные учетной записи", "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void _tePass_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				// Pressing Enter in the password box runs the same save path; the handler ignores
				// its arguments, so null is passed.
				_sbOk_Click(this,null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			labelControl1 = new LabelControl();
			labelControl2 = new LabelControl();
			_teLogin = new TextEdit();
			_tePass = new TextEdit();
			panel1 = new System.Windows.Forms.Panel();
			_sbCancel = new SimpleButton();
			_sbOk = new SimpleButton();
			tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)_teLogin.Properties).BeginInit();
			((ISupportInitialize)_tePass.Properties).BeginInit();
			panel1.SuspendLayout();
			SuspendLayout();
			//
			// tableLayoutPanel1
			//
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.Controls.Add(labelControl1, 0, 0);
			tableLayoutPanel1.Controls.Add(labelControl2, 0, 1);
			tableLayoutPanel1.Controls.Add(_teLogin, 1, 0);
			tableLayoutPanel1.Controls.Add(_tePass, 1, 1);
			tableLayoutPanel1.Controls.Add(panel1, 1, 2);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 3;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.Size = new Size(284, 82);
			tableLayoutPanel1.TabIndex = 0;
			//
			// labelControl1
			//
			labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			labelControl1.Location = new Point(3, 6);
			labelControl1.Name = "labelControl1";
			labelControl1.Size = new Size(25, 13);
			labelControl1.TabIndex = 1;
			labelControl1.Text = "Login";
			//
			// labelControl2
			//
			labelControl2.Anchor = System.Windows.Forms.AnchorStyles.Left;
			labelControl2.Location = new Point(3, 32);
			labelControl2.Name = "labelControl2";
			labelControl2.Size = new Size(46, 13);
			labelControl2.TabIndex = 1;
			labelControl2.Text = "Password";
			//
			// _teLogin
			//
			_teLogin.Location = new Point(55, 3);
			_teLogin.Name = "_teLogin";
			_teLogin.Properties.Mask.BeepOnError = true;
			_teLogin.Properties.Mask.EditMask = "\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
			_teLogin.Properties.Mask.MaskType = MaskType.RegEx;
			_teLogin.Size = new Size(228, 20);
			_teLogin.TabIndex = 1;
			//
			// _tePass
			//
			_tePass.Location = new Point(55, 29);
			_tePass.Name = "_tePass";
			_tePass.Properties.PasswordChar = '*';
			_tePass.Size = new Size(228, 20);
			_tePass.TabIndex = 2;
			_tePass.KeyDown += _tePass_KeyDown;
			//
			// panel1
			//
			panel1.Controls.Add(_sbCancel);
			panel1.Controls.Add(_sbOk);
			panel1.Location = new Point(52, 52);
			panel1.Margin = new System.Windows.Forms.Padding(0);
			panel1.Name = "panel1";
			panel1.Size = new Size(231, 30);
			panel1.TabIndex = 90;
			//
			// _sbCancel
			//
			_sbCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			_sbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			_sbCancel.Location = new Point(153, 3);
			_sbCancel.Name = "_sbCancel";
			_sbCancel.Size = new Size(75, 23);
			_sbCancel.TabIndex = 4;
			_sbCancel.Text = "Cancel";
			//
			// _sbOk
			//
			_sbOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			_sbOk.Location = new Point(72, 3);
			_sbOk.Name = "_sbOk";
			_sbOk.Size = new Size(75, 23);
			_sbOk.TabIndex = 3;
			_sbOk.Text = "Ok";
			_sbOk.Click += _sbOk_Click;
			//
			// GetAuthCredentials
			//
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			ClientSize = new Size(284, 82);
			Controls.Add(tableLayoutPanel1);
			MaximizeBox = false;
			MaximumSize = new Size(300, 120);
			MinimizeBox = false;
			MinimumSize = new Size(300, 120);
			Name = "GetAuthCredentials";
			ShowIcon = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Get Auth Credentials";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)_teLogin.Properties).EndInit();
			((ISupportInitialize)_tePass.Properties).EndInit();
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
