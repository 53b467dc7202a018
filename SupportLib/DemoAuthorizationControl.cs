/*
 * A sign-in panel with an e-mail box, a password box and one button. IsLoginMode shows or hides
 * the password row and relabels the button. The constructor sets IsLoginMode to false after
 * InitializeComponent, so the control starts in registration mode. Typing in either box clears
 * IsHash. The button only calls the ClickAuthorize delegate, leaving the caller to read Login and
 * Password.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace SupportLib
{
  /// <summary>
  /// Demo sign-in: in registration mode only the e-mail is asked for; in login mode the e-mail and
  /// the password.
  /// </summary>
  public class DemoAuthorizationControl
    : XtraUserControl
  {
    public DotNet4Replacement.Action ClickAuthorize;

    private IContainer components;
    private TableLayoutPanel mainLayout;
    private TableLayoutPanel credentialsLayout;
    private Label emailLabel;
    private Label passwordLabel;
    private TextEdit emailEdit;
    private TextEdit passwordEdit;
    private SimpleButton authorizeButton;
    private bool isLoginMode;

    public DemoAuthorizationControl()
    {
      InitializeComponent();
      emailEdit.TextChanged += OnCredentialsChanged;
      passwordEdit.TextChanged += OnCredentialsChanged;
      IsLoginMode = false;
    }

    public string Login
    {
      // Login is normalized: surrounding spaces are dropped and letters are lowered with the
      // current culture, so " ABC " reads as "abc". Password is returned exactly as typed.
      get { return emailEdit.Text.Trim().ToLower(); }
      set { emailEdit.Text = value; }
    }

    public string Password
    {
      get { return passwordEdit.Text; }
      set { passwordEdit.Text = value; }
    }

    public bool IsHash { get; set; }

    public string Locale { get; set; }

    public bool IsLoginMode
    {
      get { return isLoginMode; }
      set
      {
        isLoginMode = value;
        passwordLabel.Visible = value;
        passwordEdit.Visible = value;
        authorizeButton.Text = value ? "Sign in" : "Register";
      }
    }

    private void OnCredentialsChanged(object sender, EventArgs e)
    {
      IsHash = false;
    }

    private void OnAuthorizeClick(object sender, EventArgs e)
    {
      if (ClickAuthorize != null)
        ClickAuthorize();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      mainLayout = new TableLayoutPanel();
      credentialsLayout = new TableLayoutPanel();
      emailLabel = new Label();
      emailEdit = new TextEdit();
      passwordLabel = new Label();
      passwordEdit = new TextEdit();
      authorizeButton = new SimpleButton();
      mainLayout.SuspendLayout();
      credentialsLayout.SuspendLayout();
      ((ISupportInitialize) emailEdit.Properties).BeginInit();
      ((ISupportInitialize) passwordEdit.Properties).BeginInit();
      SuspendLayout();

      mainLayout.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      mainLayout.ColumnCount = 1;
      mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      mainLayout.Controls.Add(credentialsLayout, 0, 0);
      mainLayout.Controls.Add(authorizeButton, 0, 1);
      mainLayout.Location = new Point(109, 46);
      mainLayout.Name = "mainLayout";
      mainLayout.RowCount = 2;
      mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
      mainLayout.Size = new Size(203, 91);
      mainLayout.TabIndex = 4;

      credentialsLayout.BackColor = Color.Transparent;
      credentialsLayout.ColumnCount = 2;
      credentialsLayout.ColumnStyles.Add(new ColumnStyle());
      credentialsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      credentialsLayout.Controls.Add(emailLabel, 0, 0);
      credentialsLayout.Controls.Add(emailEdit, 1, 0);
      credentialsLayout.Controls.Add(passwordLabel, 0, 1);
      credentialsLayout.Controls.Add(passwordEdit, 1, 1);
      credentialsLayout.Dock = DockStyle.Fill;
      credentialsLayout.Location = new Point(3, 3);
      credentialsLayout.Name = "credentialsLayout";
      credentialsLayout.RowCount = 2;
      credentialsLayout.RowStyles.Add(new RowStyle());
      credentialsLayout.RowStyles.Add(new RowStyle());
      credentialsLayout.Size = new Size(197, 55);
      credentialsLayout.TabIndex = 4;

      emailLabel.AutoSize = true;
      emailLabel.Dock = DockStyle.Top;
      emailLabel.ForeColor = Color.FromArgb(50, 50, 50);
      emailLabel.Margin = new Padding(3, 6, 3, 0);
      emailLabel.Name = "emailLabel";
      emailLabel.TabIndex = 0;
      emailLabel.Text = "E-mail:";
      emailLabel.TextAlign = ContentAlignment.MiddleLeft;

      emailEdit.Dock = DockStyle.Fill;
      emailEdit.EditValue = "";
      emailEdit.Name = "emailEdit";
      emailEdit.Properties.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
      emailEdit.Properties.Appearance.Options.UseForeColor = true;
      emailEdit.Size = new Size(105, 20);
      emailEdit.TabIndex = 1;

      passwordLabel.AutoSize = true;
      passwordLabel.Dock = DockStyle.Top;
      passwordLabel.ForeColor = Color.FromArgb(50, 50, 50);
      passwordLabel.Margin = new Padding(3, 6, 3, 0);
      passwordLabel.Name = "passwordLabel";
      passwordLabel.TabIndex = 2;
      passwordLabel.Text = "Password:";
      passwordLabel.TextAlign = ContentAlignment.MiddleLeft;

      passwordEdit.Dock = DockStyle.Fill;
      passwordEdit.EditValue = "";
      passwordEdit.Name = "passwordEdit";
      passwordEdit.Properties.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
      passwordEdit.Properties.Appearance.Options.UseForeColor = true;
      passwordEdit.Properties.PasswordChar = '●';
      passwordEdit.Size = new Size(105, 20);
      passwordEdit.TabIndex = 3;

      authorizeButton.Anchor = AnchorStyles.Top;
      authorizeButton.Name = "authorizeButton";
      authorizeButton.Size = new Size(114, 24);
      authorizeButton.TabIndex = 5;
      authorizeButton.Click += OnAuthorizeClick;

      Appearance.BackColor = Color.White;
      Appearance.Options.UseBackColor = true;
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(mainLayout);
      LookAndFeel.Style = LookAndFeelStyle.Flat;
      LookAndFeel.UseDefaultLookAndFeel = false;
      Name = "DemoAuthorizationControl";
      Size = new Size(453, 256);
      mainLayout.ResumeLayout(false);
      mainLayout.PerformLayout();
      credentialsLayout.ResumeLayout(false);
      credentialsLayout.PerformLayout();
      ((ISupportInitialize) emailEdit.Properties).EndInit();
      ((ISupportInitialize) passwordEdit.Properties).EndInit();
      ResumeLayout(false);
    }
  }
}
