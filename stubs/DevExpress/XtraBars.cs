// Windows Forms stand-in for the DevExpress controls: DevExpress.XtraBars (bar items, the alert window of
// XtraBars.Alerter, and the ribbon view-info types). The alert is a small borderless Windows Forms window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars
{
    public abstract class BarItem : Component
    {
    }
}

namespace DevExpress.XtraBars.Alerter
{
    public enum AlertFormLocation { TopLeft, TopRight, BottomLeft, BottomRight }

    public enum AlertFormDisplaySpeed { Slow, Moderate, Fast }

    public enum AlertFormShowingEffect { FadeIn }

    public class AlertInfo
    {
        internal AlertInfo(string caption, string text, Image image)
        {
            Caption = caption;
            Text = text;
            Image = image;
        }

        public string Caption { get; }

        public string Text { get; }

        public Image Image { get; }
    }

    public class AlertButton
    {
        public string Name { get; set; }

        public Image Image { get; set; }
    }

    public class AlertButtonCollection : List<AlertButton>
    {
    }

    public class AlertFormEventArgs : EventArgs
    {
        internal AlertFormEventArgs(AlertForm alertForm)
        {
            AlertForm = alertForm;
        }

        public AlertForm AlertForm { get; }
    }

    public delegate void AlertFormEventHandler(object sender, AlertFormEventArgs e);

    public class AlertButtonClickEventArgs : EventArgs
    {
        internal AlertButtonClickEventArgs(AlertButton button)
        {
            Button = button;
        }

        public AlertButton Button { get; }
    }

    public delegate void AlertButtonClickEventHandler(object sender, AlertButtonClickEventArgs e);

    /// <summary>
    /// Shows alert windows in a screen corner; each fades in, stays AutoFormDelay ms and closes.
    /// </summary>
    public class AlertControl : Component
    {
        private static readonly List<AlertForm> openForms = new List<AlertForm>();

        private readonly AlertButtonCollection buttons = new AlertButtonCollection();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        public AlertControl()
        {
            AutoFormDelay = 7000;
            ShowCloseButton = true;
            ShowPinButton = true;
            AutoHeight = false;
            AllowHotTrack = true;
            FormDisplaySpeed = AlertFormDisplaySpeed.Moderate;
            FormShowingEffect = AlertFormShowingEffect.FadeIn;
            FormLocation = AlertFormLocation.BottomRight;
        }

        public event AlertFormEventHandler BeforeFormShow;

        public event AlertButtonClickEventHandler ButtonClick;

        public int AutoFormDelay { get; set; }

        public bool ShowCloseButton { get; set; }

        /// <summary>
        /// The flag is stored, but AlertForm in this stub never adds a pin button; DevExpress shows
        /// one on the alert window when this is true.
        /// </summary>
        public bool ShowPinButton { get; set; }

        public bool AutoHeight { get; set; }

        public bool AllowHotTrack { get; set; }

        public AlertFormDisplaySpeed FormDisplaySpeed { get; set; }

        public AlertFormShowingEffect FormShowingEffect { get; set; }

        public AlertFormLocation FormLocation { get; set; }

        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }

        public AlertButtonCollection Buttons { get { return buttons; } }

        public void Show(Form owner, string caption, string text, Image image)
        {
            var form = new AlertForm(this, new AlertInfo(caption, text, image));
            if (AutoHeight) form.FitHeight();
            if (BeforeFormShow != null) BeforeFormShow(this, new AlertFormEventArgs(form));
            form.Location = NextLocation(owner, form.Size);
            lock (openForms) openForms.Add(form);
            form.FormClosed += (s, e) => { lock (openForms) openForms.Remove(form); };
            form.StartShowing();
        }

        internal void RaiseButtonClick(AlertButton button, AlertForm form)
        {
            if (ButtonClick != null) ButtonClick(this, new AlertButtonClickEventArgs(button));
        }

        private Point NextLocation(Form owner, Size size)
        {
            Screen screen = owner != null && owner.IsHandleCreated ? Screen.FromControl(owner) : Screen.PrimaryScreen;
            Rectangle area = screen.WorkingArea;
            bool top = FormLocation == AlertFormLocation.TopLeft || FormLocation == AlertFormLocation.TopRight;
            bool left = FormLocation == AlertFormLocation.TopLeft || FormLocation == AlertFormLocation.BottomLeft;
            int offset = 0;
            lock (openForms)
                foreach (AlertForm open in openForms)
                    if (open.Location.X == (left ? area.Left : area.Right - open.Width)) offset += open.Height;
            int x = left ? area.Left : area.Right - size.Width;
            int y = top ? area.Top + offset : area.Bottom - size.Height - offset;
            return new Point(x, y);
        }
    }

    /// <summary>
    /// The alert window: caption, text and image, with the close and user buttons in the top right corner.
    /// </summary>
    public class AlertForm : Form
    {
        private readonly AlertControl owner;
        private readonly AlertInfo alertInfo;
        private readonly Timer fadeTimer = new Timer { Interval = 40 };
        private readonly Timer closeTimer = new Timer();
        private double opacityLevel = 1.0;

        internal AlertForm(AlertControl owner, AlertInfo info)
        {
            this.owner = owner;
            alertInfo = info;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(250, 100);
            BackColor = SystemColors.Info;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);

            int right = Width - 2;
            if (owner.ShowCloseButton)
                right = AddButton("×", null, right, (s, e) => Close());
            foreach (AlertButton button in owner.Buttons)
            {
                AlertButton current = button;
                right = AddButton(button.Image == null ? button.Name : "", button.Image, right, (s, e) => owner.RaiseButtonClick(current, this));
            }

            fadeTimer.Tick += FadeStep;
            closeTimer.Tick += (s, e) => { closeTimer.Stop(); Close(); };
        }

        public AlertInfo AlertInfo { get { return alertInfo; } }

        public double OpacityLevel
        {
            get { return opacityLevel; }
            set { opacityLevel = value; }
        }

        internal void FitHeight()
        {
            using (Graphics g = CreateGraphics())
            {
                SizeF text = g.MeasureString(alertInfo.Text ?? "", Font, Width - 70);
                int imageHeight = alertInfo.Image == null ? 0 : alertInfo.Image.Height + 10;
                Height = Math.Max(60, Math.Max(imageHeight, (int)Math.Ceiling(text.Height) + 40));
            }
        }

        internal void StartShowing()
        {
            Opacity = 0;
            Show();
            fadeTimer.Start();
        }

        private void FadeStep(object sender, EventArgs e)
        {
            double step = owner.FormDisplaySpeed == AlertFormDisplaySpeed.Slow ? 0.03 : owner.FormDisplaySpeed == AlertFormDisplaySpeed.Fast ? 0.2 : 0.08;
            double next = Math.Min(opacityLevel, Opacity + step);
            Opacity = next;
            if (next < opacityLevel) return;
            fadeTimer.Stop();
            if (owner.AutoFormDelay > 0)
            {
                closeTimer.Interval = owner.AutoFormDelay;
                closeTimer.Start();
            }
        }

        private int AddButton(string text, Image image, int right, EventHandler click)
        {
            var button = new Button
            {
                Text = text,
                Image = image,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(image == null ? Math.Max(22, TextRenderer.MeasureText(text, Font).Width + 12) : image.Width + 8, image == null ? 22 : image.Height + 8),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                TabStop = false,
                BackColor = BackColor,
                ForeColor = ForeColor
            };
            button.FlatAppearance.BorderSize = owner.AllowHotTrack ? 1 : 0;
            button.Location = new Point(right - button.Width, 2);
            button.Click += click;
            Controls.Add(button);
            return button.Left - 2;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle client = ClientRectangle;
            using (var pen = new Pen(SystemColors.ControlDark))
                e.Graphics.DrawRectangle(pen, 0, 0, client.Width - 1, client.Height - 1);
            int textLeft = 8;
            if (alertInfo.Image != null)
            {
                e.Graphics.DrawImage(alertInfo.Image, 8, 8, alertInfo.Image.Width, alertInfo.Image.Height);
                textLeft = alertInfo.Image.Width + 16;
            }
            using (var bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, alertInfo.Caption ?? "", bold, new Rectangle(textLeft, 6, client.Width - textLeft - 8, 18), ForeColor, TextFormatFlags.EndEllipsis);
            TextRenderer.DrawText(e.Graphics, alertInfo.Text ?? "", Font, new Rectangle(textLeft, 28, client.Width - textLeft - 8, client.Height - 34), ForeColor, TextFormatFlags.WordBreak);
            base.OnPaint(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            fadeTimer.Stop();
            closeTimer.Stop();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                fadeTimer.Dispose();
                closeTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : XtraForm
    {
    }

    /// <summary>
    /// The ribbon strip docked at the top of its form; its view info decides whether the page header is glass.
    /// </summary>
    public class RibbonControl : Control
    {
        private ViewInfo.RibbonViewInfo viewInfo;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 24;
        }

        internal ViewInfo.RibbonViewInfo ViewInfo
        {
            get { return viewInfo ?? (viewInfo = CreateViewInfo()); }
        }

        protected virtual ViewInfo.RibbonViewInfo CreateViewInfo()
        {
            return new ViewInfo.RibbonViewInfo(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ViewInfo.RibbonViewInfo info = ViewInfo;
            if (info == null || info.Header == null || info.Header.Glass) return;
            using (var brush = new SolidBrush(SystemColors.ControlLight))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }
}

namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
    public class RibbonViewInfo
    {
        private readonly RibbonControl ribbon;
        private RibbonPageHeaderViewInfo header;

        public RibbonViewInfo(RibbonControl ribbon)
        {
            this.ribbon = ribbon;
        }

        public RibbonForm Form { get { return ribbon.FindForm() as RibbonForm; } }

        internal RibbonPageHeaderViewInfo Header { get { return header ?? (header = CreateHeaderInfo()); } }

        protected virtual RibbonPageHeaderViewInfo CreateHeaderInfo()
        {
            return new RibbonPageHeaderViewInfo(this);
        }
    }

    public class RibbonPageHeaderViewInfo
    {
        private readonly RibbonViewInfo viewInfo;

        public RibbonPageHeaderViewInfo(RibbonViewInfo viewInfo)
        {
            this.viewInfo = viewInfo;
        }

        public RibbonViewInfo ViewInfo { get { return viewInfo; } }

        internal bool Glass { get { return IsGlassHeader; } }

        protected virtual bool IsGlassHeader { get { return false; } }
    }
}
