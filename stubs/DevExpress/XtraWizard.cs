// Windows Forms stand-in for the DevExpress controls: DevExpress.XtraWizard. WizardControl shows one page at a
// time with Back, Next/Finish and Cancel buttons and raises the page-changing and button events.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    /// <summary>
    /// Pages join through WizardPageCollection, whose insert and remove callbacks set each page's
    /// Owner and let WizardControl show the first page added, or after EndInit the first page in
    /// the list. A change to a page's Allow flags, Visible flag, text or introduction text, like a
    /// change to a wizard text or the style, calls UpdateState, which sets the button texts, widths
    /// and enabled states and then lays out the buttons and pages. Back and Next move to the
    /// nearest page whose own Visible flag is set, raising SelectedPageChanging, whose handler may
    /// cancel the move or redirect it, before SelectedPageChanged. On the last such page, or on a
    /// CompletionWizardPage, Next reads Finish and raises FinishClick instead of moving.
    /// </summary>
    public enum WizardStyle { Wizard97, WizardAero }

    public enum Direction { Forward, Backward }

    public class BaseWizardPage : Control
    {
        private bool allowBack = true, allowNext = true, allowCancel = true, visible = true;

        public BaseWizardPage()
        {
            base.Visible = false;
            BackColor = Color.White;
        }

        internal WizardControl Owner { get; set; }

        public bool AllowBack { get { return allowBack; } set { allowBack = value; Changed(); } }

        public bool AllowNext { get { return allowNext; } set { allowNext = value; Changed(); } }

        public bool AllowCancel { get { return allowCancel; } set { allowCancel = value; Changed(); } }

        /// <summary>
        /// Whether the page takes part in Next/Back navigation.
        /// </summary>
        public new bool Visible { get { return visible; } set { visible = value; Changed(); } }

        internal void Show(bool shown)
        {
            base.Visible = shown;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Changed();
        }

        private void Changed()
        {
            if (Owner != null) Owner.UpdateState();
        }
    }

    public class WizardPage : BaseWizardPage
    {
    }

    public class WelcomeWizardPage : BaseWizardPage
    {
        private string introductionText = "";

        public string IntroductionText
        {
            get { return introductionText; }
            set
            {
                introductionText = value ?? "";
                if (Owner != null) Owner.UpdateState();
            }
        }
    }

    public class CompletionWizardPage : BaseWizardPage
    {
    }

    public class WizardPageCollection : CollectionBase
    {
        private readonly WizardControl owner;

        internal WizardPageCollection(WizardControl owner)
        {
            this.owner = owner;
        }

        public BaseWizardPage this[int index] { get { return (BaseWizardPage)List[index]; } }

        public void AddRange(BaseWizardPage[] pages)
        {
            foreach (BaseWizardPage page in pages) List.Add(page);
        }

        public int IndexOf(BaseWizardPage page)
        {
            return List.IndexOf(page);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            owner.PageAdded((BaseWizardPage)value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            owner.PageRemoved((BaseWizardPage)value);
        }
    }

    public class WizardPageChangedEventArgs : EventArgs
    {
        internal WizardPageChangedEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction)
        {
            PrevPage = prevPage;
            Page = page;
            Direction = direction;
        }

        public BaseWizardPage PrevPage { get; }

        public BaseWizardPage Page { get; protected set; }

        public Direction Direction { get; }
    }

    public class WizardPageChangingEventArgs : WizardPageChangedEventArgs
    {
        internal WizardPageChangingEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction)
            : base(prevPage, page, direction)
        {
        }

        public new BaseWizardPage Page { get { return base.Page; } set { base.Page = value; } }

        public bool Cancel { get; set; }
    }

    public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);

    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);

    /// <summary>
    /// One of the wizard's buttons as its layout sees it.
    /// </summary>
    public class ButtonInfo
    {
        private readonly Button button;

        internal ButtonInfo(Button button)
        {
            this.button = button;
        }

        public Point Location { get { return button.Location; } set { button.Location = value; } }

        public Size Size { get { return button.Size; } }
    }

    /// <summary>
    /// The wizard's layout: its client rectangle and the buttons placed on it.
    /// </summary>
    public class WizardViewInfo
    {
        private readonly WizardControl wizard;
        private readonly ButtonInfo prevButton, nextButton, cancelButton;
        private WizardAeroModel aeroModel;

        internal WizardViewInfo(WizardControl wizard)
        {
            this.wizard = wizard;
            prevButton = new ButtonInfo(wizard.PrevButton);
            nextButton = new ButtonInfo(wizard.NextButton);
            cancelButton = new ButtonInfo(wizard.CancelButton);
        }

        internal WizardControl Wizard { get { return wizard; } }

        internal ButtonInfo PrevButton { get { return prevButton; } }

        internal ButtonInfo NextButton { get { return nextButton; } }

        internal ButtonInfo CancelButton { get { return cancelButton; } }

        internal WizardAeroModel AeroModel
        {
            get
            {
                if (aeroModel == null) aeroModel = new WizardAeroModel { ViewInfo = this };
                return aeroModel;
            }
        }

        public Rectangle GetClientRect()
        {
            return wizard.ClientRectangle;
        }
    }

    /// <summary>
    /// Aero layout: Back in the top left corner, Next/Finish and Cancel at the bottom right.
    /// </summary>
    public class WizardAeroModel
    {
        internal const int Margin = 8;

        public WizardViewInfo ViewInfo { get; internal set; }

        public virtual Rectangle GetBackButtonBounds()
        {
            Size size = ViewInfo.PrevButton.Size;
            return new Rectangle(new Point(Margin, (WizardControl.HeaderHeight - size.Height) / 2), size);
        }

        public virtual void UpdateButtonsLocation()
        {
            Rectangle client = ViewInfo.GetClientRect();
            ButtonInfo cancel = ViewInfo.CancelButton, next = ViewInfo.NextButton;
            int top = client.Bottom - (WizardControl.FooterHeight + cancel.Size.Height) / 2;
            cancel.Location = new Point(client.Right - Margin - cancel.Size.Width, top);
            next.Location = new Point(cancel.Location.X - Margin - next.Size.Width, top);
            Rectangle back = GetBackButtonBounds();
            if (!back.IsEmpty) ViewInfo.PrevButton.Location = back.Location;
        }
    }

    public class WizardControl : Control, ISupportInitialize
    {
        internal const int HeaderHeight = 44;
        internal const int FooterHeight = 46;

        private readonly WizardPageCollection pages;
        internal readonly Button PrevButton = new Button { Size = new Size(75, 23) };
        internal readonly Button NextButton = new Button { Size = new Size(75, 23) };
        internal readonly Button CancelButton = new Button { Size = new Size(75, 23) };
        private BaseWizardPage selectedPage;
        private WizardViewInfo viewInfo;
        private string previousText = "< Back", nextText = "Next >", cancelText = "Cancel", finishText = "Finish";
        private WizardStyle wizardStyle = WizardStyle.Wizard97;
        private int changing;
        private bool initializing;

        public WizardControl()
        {
            pages = new WizardPageCollection(this);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.White;
            Size = new Size(400, 300);
            PrevButton.Click += (s, e) => Navigate(Direction.Backward);
            NextButton.Click += (s, e) => OnNextClick();
            CancelButton.Click += (s, e) => OnCancelClick();
            Controls.Add(PrevButton);
            Controls.Add(NextButton);
            Controls.Add(CancelButton);
        }

        public event WizardPageChangingEventHandler SelectedPageChanging;

        public event WizardPageChangedEventHandler SelectedPageChanged;

        public event CancelEventHandler CancelClick;

        public event CancelEventHandler FinishClick;

        public WizardPageCollection Pages { get { return pages; } }

        /// <summary>
        /// Stored but never read here, so pages change at once, unlike DevExpress, which animates
        /// the page transition over this interval.
        /// </summary>
        public int AnimationInterval { get; set; }

        public string PreviousText { get { return previousText; } set { previousText = value ?? ""; UpdateState(); } }

        public string NextText { get { return nextText; } set { nextText = value ?? ""; UpdateState(); } }

        public string CancelText { get { return cancelText; } set { cancelText = value ?? ""; UpdateState(); } }

        public string FinishText { get { return finishText; } set { finishText = value ?? ""; UpdateState(); } }

        public WizardStyle WizardStyle { get { return wizardStyle; } set { wizardStyle = value; UpdateState(); } }

        public BaseWizardPage SelectedPage
        {
            get { return selectedPage; }
            set
            {
                if (value == null || value == selectedPage) return;
                if (changing > 0 || selectedPage == null)
                {
                    ShowPage(value);
                    return;
                }
                ChangePage(value, pages.IndexOf(value) < pages.IndexOf(selectedPage) ? Direction.Backward : Direction.Forward);
            }
        }

        public int SelectedPageIndex
        {
            get { return selectedPage == null ? -1 : pages.IndexOf(selectedPage); }
            set
            {
                if (value < 0 || value >= pages.Count) return;
                SelectedPage = pages[value];
            }
        }

        internal WizardViewInfo ViewInfo
        {
            get
            {
                if (viewInfo == null) viewInfo = CreateViewInfo() ?? new WizardViewInfo(this);
                return viewInfo;
            }
        }

        protected virtual WizardViewInfo CreateViewInfo()
        {
            return new WizardViewInfo(this);
        }

        internal void PageAdded(BaseWizardPage page)
        {
            page.Owner = this;
            if (!Controls.Contains(page)) Controls.Add(page);
            if (selectedPage == null && !initializing) ShowPage(page);
            else UpdateState();
        }

        internal void PageRemoved(BaseWizardPage page)
        {
            page.Owner = null;
            if (page == selectedPage) selectedPage = null;
            UpdateState();
        }

        private bool IsLastPage
        {
            get
            {
                if (selectedPage is CompletionWizardPage) return true;
                return Neighbour(Direction.Forward) == null;
            }
        }

        private BaseWizardPage Neighbour(Direction direction)
        {
            int step = direction == Direction.Forward ? 1 : -1;
            for (int i = pages.IndexOf(selectedPage) + step; i >= 0 && i < pages.Count; i += step)
                if (pages[i].Visible) return pages[i];
            return null;
        }

        private void OnNextClick()
        {
            if (IsLastPage)
            {
                if (FinishClick != null) FinishClick(this, new CancelEventArgs());
                return;
            }
            Navigate(Direction.Forward);
        }

        private void OnCancelClick()
        {
            if (CancelClick != null) CancelClick(this, new CancelEventArgs());
        }

        private void Navigate(Direction direction)
        {
            BaseWizardPage target = Neighbour(direction);
            if (target != null) ChangePage(target, direction);
        }

        private void ChangePage(BaseWizardPage target, Direction direction)
        {
            BaseWizardPage prev = selectedPage;
            var args = new WizardPageChangingEventArgs(prev, target, direction);
            changing++;
            try
            {
                if (SelectedPageChanging != null) SelectedPageChanging(this, args);
            }
            finally
            {
                changing--;
            }
            if (args.Cancel || args.Page == null || selectedPage != prev) return;
            ShowPage(args.Page);
            if (SelectedPageChanged != null) SelectedPageChanged(this, new WizardPageChangedEventArgs(prev, args.Page, direction));
        }

        private void ShowPage(BaseWizardPage page)
        {
            BaseWizardPage prev = selectedPage;
            selectedPage = page;
            if (!Controls.Contains(page)) Controls.Add(page);
            page.Show(true);
            if (prev != null && prev != page) prev.Show(false);
            UpdateState();
        }

        internal void UpdateState()
        {
            if (initializing) return;
            PrevButton.Text = previousText;
            CancelButton.Text = cancelText;
            NextButton.Text = selectedPage != null && IsLastPage ? finishText : nextText;
            foreach (Button button in new[] { PrevButton, NextButton, CancelButton })
                button.Width = Math.Max(75, TextRenderer.MeasureText(button.Text, button.Font).Width + 16);
            PrevButton.Enabled = selectedPage != null && selectedPage.AllowBack && Neighbour(Direction.Backward) != null;
            NextButton.Enabled = selectedPage != null && selectedPage.AllowNext;
            CancelButton.Enabled = selectedPage == null || selectedPage.AllowCancel;
            LayoutWizard();
            Invalidate();
        }

        private int IntroductionHeight
        {
            get
            {
                var welcome = selectedPage as WelcomeWizardPage;
                if (welcome == null || welcome.IntroductionText.Length == 0) return 0;
                return TextRenderer.MeasureText(welcome.IntroductionText, Font, new Size(Math.Max(1, Width - 2 * WizardAeroModel.Margin), int.MaxValue), TextFormatFlags.WordBreak).Height + WizardAeroModel.Margin;
            }
        }

        private void LayoutWizard()
        {
            Rectangle client = ClientRectangle;
            WizardViewInfo info = ViewInfo;
            if (wizardStyle == WizardStyle.WizardAero)
            {
                info.AeroModel.UpdateButtonsLocation();
                PrevButton.Visible = !info.AeroModel.GetBackButtonBounds().IsEmpty;
            }
            else
            {
                int top = client.Bottom - (FooterHeight + CancelButton.Height) / 2;
                CancelButton.Location = new Point(client.Right - WizardAeroModel.Margin - CancelButton.Width, top);
                NextButton.Location = new Point(CancelButton.Left - WizardAeroModel.Margin - NextButton.Width, top);
                PrevButton.Location = new Point(NextButton.Left - PrevButton.Width, top);
                PrevButton.Visible = true;
            }
            int pageTop = HeaderHeight + IntroductionHeight;
            var pageBounds = new Rectangle(client.Left, pageTop, client.Width, Math.Max(0, client.Height - pageTop - FooterHeight));
            foreach (BaseWizardPage page in pages) page.Bounds = pageBounds;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateState();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle client = ClientRectangle;
            using (var brush = new SolidBrush(SystemColors.Control))
                e.Graphics.FillRectangle(brush, client.Left, client.Bottom - FooterHeight, client.Width, FooterHeight);
            using (var pen = new Pen(SystemColors.ControlDark))
            {
                e.Graphics.DrawLine(pen, client.Left, client.Bottom - FooterHeight, client.Right, client.Bottom - FooterHeight);
                e.Graphics.DrawLine(pen, client.Left, HeaderHeight - 1, client.Right, HeaderHeight - 1);
            }
            if (selectedPage == null) return;
            int left = PrevButton.Visible && wizardStyle == WizardStyle.WizardAero ? PrevButton.Right + WizardAeroModel.Margin : WizardAeroModel.Margin;
            using (var title = new Font(Font.FontFamily, 12f))
                TextRenderer.DrawText(e.Graphics, selectedPage.Text, title, new Rectangle(left, 0, client.Width - left, HeaderHeight), ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            var welcome = selectedPage as WelcomeWizardPage;
            if (welcome != null && welcome.IntroductionText.Length > 0)
                TextRenderer.DrawText(e.Graphics, welcome.IntroductionText, Font,
                    new Rectangle(WizardAeroModel.Margin, HeaderHeight + WizardAeroModel.Margin / 2, client.Width - 2 * WizardAeroModel.Margin, IntroductionHeight), ForeColor, TextFormatFlags.WordBreak);
        }

        void ISupportInitialize.BeginInit()
        {
            initializing = true;
        }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            if (selectedPage == null && pages.Count > 0) ShowPage(pages[0]);
            else UpdateState();
        }
    }
}
