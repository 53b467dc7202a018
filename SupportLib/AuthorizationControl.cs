/*
 * A login panel where the user types a login and password, and pressing the button raises
 * ClickAuthorize for the host to handle. The same fields and the authorize action can also be
 * driven through the static InstallerService.OnCommand event. Its handler runs each change on the
 * control's thread with Invoke. Any edit to either field resets IsHash to false. The subscription
 * made in the constructor is removed in Dispose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DotNet4Replacement;
using InstInterface;
using SupportLib.Services;

namespace SupportLib
{
  public class AuthorizationControl
    : XtraUserControl
  {
    /// <summary>
    /// Invoked with no arguments by both the button and the Authorize command; when null, a click
    /// does nothing.
    /// </summary>
    public DotNet4Replacement.Action ClickAuthorize;

    private IContainer components;
    private TableLayoutPanel mainLayout;
    private TableLayoutPanel credentialsLayout;
    private Label passwordLabel;
    private Label loginLabel;
    private SimpleButton authorizeButton;
    private TextEdit loginEdit;
    private TextEdit passwordEdit;
    private LinkLabel registrationLink;

    public AuthorizationControl()
    {
      InitializeComponent();
      loginEdit.TextChanged += OnCredentialsChanged;
      passwordEdit.TextChanged += OnCredentialsChanged;
      InstallerService.OnCommand += OnServiceCommand;
    }

    public string Login
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return loginEdit.Text.Trim().ToLower(); }
      [MethodImpl(MethodImplOptions.NoInlining)] set { loginEdit.Text = value; }
    }

    public string Password
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return passwordEdit.Text; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { passwordEdit.Text = value; }
    }

    public bool ShowRegLink
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return registrationLink.Visible; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { registrationLink.Visible = value; }
    }

    /// <summary>
    /// Placed between two fixed strings to build the address opened by the registration link.
    /// </summary>
    public string Locale { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    public bool IsHash { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnServiceCommand(object sender, ServiceCommandArgs e)
    {
      // The three checks are independent ifs. Invoke failures are logged with the exception text,
      // not thrown back to the service.
      if (e.Command == SupportLib.Services.InstallerServiceCommand.InsertEmail)
      {
        try
        {
          // Setting Login raises TextChanged, so IsHash is cleared here as well.
          Invoke((MethodInvoker) (() => Login = e.Argument));
        }
        catch (Exception ex)
        {
          Logger.WriteE(string.Format(InstUniPacker.HiddenStrings.Get(20782), ex));
        }
      }

      if (e.Command == SupportLib.Services.InstallerServiceCommand.InsertPassword)
      {
        try
        {
          Invoke((MethodInvoker) (() => Password = e.Argument));
        }
        catch (Exception ex)
        {
          Logger.WriteE(string.Format(InstUniPacker.HiddenStrings.Get(20916), ex));
        }
      }

      // Commands other than the three handled ones end here.
      if (e.Command != SupportLib.Services.InstallerServiceCommand.Authorize) return;

      try
      {
        Invoke((MethodInvoker) (() => Authorize()));
      }
      catch (Exception ex)
      {
        Logger.WriteE(string.Format(InstUniPacker.HiddenStrings.Get(21056), ex));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCredentialsChanged(object sender, EventArgs e)
    {
      IsHash = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnAuthorizeClick(object sender, EventArgs e)
    {
      if (ClickAuthorize != null)
        ClickAuthorize();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRegistrationLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Process.Start hands the built address to the system's default handler.
      Process.Start(InstUniPacker.HiddenStrings.Get(21186) + Locale +
                    InstUniPacker.HiddenStrings.Get(21250));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      // The event is static and would otherwise keep referencing, and calling into, a disposed
      // control.
      InstallerService.OnCommand -= OnServiceCommand;
      base.Dispose(disposing);
    }

    /// <summary>
    /// The main grid has three rows: credentials fill the rest, and the button and link rows are 30
    /// px each. The link starts hidden until ShowRegLink is set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      mainLayout = new TableLayoutPanel();
      credentialsLayout = new TableLayoutPanel();
      passwordEdit = new TextEdit();
      passwordLabel = new Label();
      loginLabel = new Label();
      loginEdit = new TextEdit();
      authorizeButton = new SimpleButton();
      registrationLink = new LinkLabel();
      mainLayout.SuspendLayout();
      credentialsLayout.SuspendLayout();
      ((ISupportInitialize) passwordEdit.Properties).BeginInit();
      ((ISupportInitialize) loginEdit.Properties).BeginInit();
      SuspendLayout();

      mainLayout.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      mainLayout.ColumnCount = 1;
      mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      mainLayout.Controls.Add(credentialsLayout, 0, 0);
      mainLayout.Controls.Add(authorizeButton, 0, 1);
      mainLayout.Controls.Add(registrationLink, 0, 2);
      mainLayout.Location = new Point(109, 46);
      mainLayout.Name = InstUniPacker.HiddenStrings.Get(3598);
      mainLayout.RowCount = 3;
      mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
      mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
      mainLayout.Size = new Size(203, 121);
      mainLayout.TabIndex = 4;

      credentialsLayout.BackColor = Color.Transparent;
      credentialsLayout.ColumnCount = 2;
      credentialsLayout.ColumnStyles.Add(new ColumnStyle());
      credentialsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      credentialsLayout.Controls.Add(passwordEdit, 1, 1);
      credentialsLayout.Controls.Add(passwordLabel, 0, 1);
      credentialsLayout.Controls.Add(loginLabel, 0, 0);
      credentialsLayout.Controls.Add(loginEdit, 1, 0);
      credentialsLayout.Dock = DockStyle.Fill;
      credentialsLayout.Location = new Point(3, 3);
      credentialsLayout.Name = InstUniPacker.HiddenStrings.Get(21290);
      credentialsLayout.RowCount = 2;
      credentialsLayout.RowStyles.Add(new RowStyle());
      credentialsLayout.RowStyles.Add(new RowStyle());
      credentialsLayout.Size = new Size(197, 55);
      credentialsLayout.TabIndex = 4;

      passwordEdit.Dock = DockStyle.Fill;
      passwordEdit.EditValue = "";
      passwordEdit.Location = new Point(89, 29);
      passwordEdit.Name = InstUniPacker.HiddenStrings.Get(21322);
      passwordEdit.Properties.Appearance.Font = new Font(InstUniPacker.HiddenStrings.Get(888), 8.25f, FontStyle.Regular,
        GraphicsUnit.Point, (byte) 204);
      passwordEdit.Properties.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
      passwordEdit.Properties.Appearance.Options.UseFont = true;
      passwordEdit.Properties.Appearance.Options.UseForeColor = true;
      passwordEdit.Properties.PasswordChar = '●';
      passwordEdit.Size = new Size(105, 20);
      passwordEdit.TabIndex = 3;

      passwordLabel.AutoSize = true;
      passwordLabel.Dock = DockStyle.Top;
      passwordLabel.Font = new Font(InstUniPacker.HiddenStrings.Get(888), 8.25f, FontStyle.Regular,
        GraphicsUnit.Point, (byte) 204);
      passwordLabel.ForeColor = Color.FromArgb(50, 50, 50);
      passwordLabel.Location = new Point(3, 32);
      passwordLabel.Margin = new Padding(3, 6, 3, 0);
      passwordLabel.Name = InstUniPacker.HiddenStrings.Get(21356);
      passwordLabel.Size = new Size(80, 13);
      passwordLabel.TabIndex = 1;
      passwordLabel.Text = InstUniPacker.HiddenStrings.Get(21372);
      passwordLabel.TextAlign = ContentAlignment.MiddleLeft;

      loginLabel.AutoSize = true;
      loginLabel.Dock = DockStyle.Top;
      loginLabel.Font = new Font(InstUniPacker.HiddenStrings.Get(888), 8.25f, FontStyle.Regular,
        GraphicsUnit.Point, (byte) 204);
      loginLabel.ForeColor = Color.FromArgb(50, 50, 50);
      loginLabel.Location = new Point(3, 6);
      loginLabel.Margin = new Padding(3, 6, 3, 0);
      loginLabel.Name = InstUniPacker.HiddenStrings.Get(3392);
      loginLabel.Size = new Size(80, 13);
      loginLabel.TabIndex = 0;
      loginLabel.Text = InstUniPacker.HiddenStrings.Get(21388);
      loginLabel.TextAlign = ContentAlignment.MiddleLeft;

      loginEdit.Dock = DockStyle.Fill;
      loginEdit.EditValue = "";
      loginEdit.Location = new Point(89, 3);
      loginEdit.Name = InstUniPacker.HiddenStrings.Get(21416);
      loginEdit.Properties.Appearance.Font = new Font(InstUniPacker.HiddenStrings.Get(888), 8.25f, FontStyle.Regular,
        GraphicsUnit.Point, (byte) 204);
      loginEdit.Properties.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
      loginEdit.Properties.Appearance.Options.UseFont = true;
      loginEdit.Properties.Appearance.Options.UseForeColor = true;
      loginEdit.Size = new Size(105, 20);
      loginEdit.TabIndex = 2;

      authorizeButton.Anchor = AnchorStyles.Top;
      authorizeButton.Appearance.Font = new Font(InstUniPacker.HiddenStrings.Get(888), 8.25f, FontStyle.Regular,
        GraphicsUnit.Point, (byte) 204);
      authorizeButton.Appearance.Options.UseFont = true;
      authorizeButton.Location = new Point(44, 64);
      authorizeButton.Name = InstUniPacker.HiddenStrings.Get(21444);
      authorizeButton.Size = new Size(114, 24);
      authorizeButton.TabIndex = 5;
      authorizeButton.Text = InstUniPacker.HiddenStrings.Get(21482);
      authorizeButton.Click += OnAuthorizeClick;

      registrationLink.Anchor = AnchorStyles.Top;
      registrationLink.AutoSize = true;
      registrationLink.Location = new Point(29, 99);
      registrationLink.Margin = new Padding(3, 8, 3, 0);
      registrationLink.Name = InstUniPacker.HiddenStrings.Get(21508);
      registrationLink.Size = new Size(144, 13);
      registrationLink.TabIndex = 6;
      registrationLink.TabStop = true;
      registrationLink.Text = InstUniPacker.HiddenStrings.Get(21532);
      registrationLink.Visible = false;
      registrationLink.LinkClicked += OnRegistrationLinkClicked;

      Appearance.BackColor = Color.White;
      Appearance.Options.UseBackColor = true;
      base.AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      base.Controls.Add(mainLayout);
      LookAndFeel.Style = LookAndFeelStyle.Flat;
      LookAndFeel.UseDefaultLookAndFeel = false;
      base.Name = InstUniPacker.HiddenStrings.Get(21586);
      base.Size = new Size(453, 256);
      mainLayout.ResumeLayout(false);
      mainLayout.PerformLayout();
      credentialsLayout.ResumeLayout(false);
      credentialsLayout.PerformLayout();
      ((ISupportInitialize) passwordEdit.Properties).EndInit();
      ((ISupportInitialize) loginEdit.Properties).EndInit();
      ResumeLayout(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Authorize()
    {
      // Reuses the click path so the service command and the button behave identically.
      OnAuthorizeClick(null, null);
    }
  }
}
