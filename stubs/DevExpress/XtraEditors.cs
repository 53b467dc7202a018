// Windows Forms stand-in for the DevExpress controls: DevExpress.XtraEditors forms, labels, buttons,
// editors, panels, list boxes and the message box, each built on the nearest Windows Forms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, Horizontal, Vertical, None }

    public enum HotTrackSelectMode { SelectItemOnHotTrack, SelectItemOnHotTrackEx, SelectItemOnClick }

    /// <summary>
    /// Every overload calls the standard Windows Forms MessageBox with the same arguments, so the
    /// dialog is not skinned the way the DevExpress message box is.
    /// </summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }

    public class XtraForm : Form
    {
        private readonly AppearanceObject appearance = new AppearanceObject();

        public XtraForm()
        {
            appearance.Changed += (s, e) => appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get { return appearance; } }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    public class XtraUserControl : UserControl
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        public XtraUserControl()
        {
            appearance.Changed += (s, e) => appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get { return appearance; } }

        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
    }

    public class XtraScrollableControl : ScrollableControl
    {
        private readonly AppearanceObject appearance = new AppearanceObject();

        public XtraScrollableControl()
        {
            AutoScroll = true;
            appearance.Changed += (s, e) => { appearance.ApplyTo(this); Invalidate(); };
        }

        public AppearanceObject Appearance { get { return appearance; } }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            appearance.PaintBackground(e.Graphics, ClientRectangle);
        }
    }

    public class LabelControl : Label
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;

        public LabelControl()
        {
            AutoSize = true;
            BackColor = Color.Transparent;
            TextAlign = ContentAlignment.TopLeft;
            appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get { return appearance; } }

        public new LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set
            {
                autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
                FitHeight();
            }
        }

        private void ApplyAppearance()
        {
            appearance.ApplyTo(this);
            TextAlign = appearance.TextOptions.ToContentAlignment(ContentAlignment.TopLeft);
            ImageAlign = appearance.ImageAlign;
            FitHeight();
        }

        private void FitHeight()
        {
            if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0 || Dock == DockStyle.Fill) return;
            Size text = TextRenderer.MeasureText(Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak);
            Height = text.Height + Padding.Vertical;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            FitHeight();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            FitHeight();
        }
    }

    public class SimpleButton : Button
    {
        private readonly AppearanceObject appearance = new AppearanceObject();

        public SimpleButton()
        {
            appearance.Changed += (s, e) => appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get { return appearance; } }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private BorderStyles borderStyle = BorderStyles.Default;
        private Image contentImage;
        private ContentAlignment contentImageAlignment = ContentAlignment.MiddleCenter;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            appearance.Changed += (s, e) => { appearance.ApplyTo(this); Invalidate(); };
        }

        public AppearanceObject Appearance { get { return appearance; } }

        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value.ToWinForms(System.Windows.Forms.BorderStyle.FixedSingle);
            }
        }

        public Image ContentImage { get { return contentImage; } set { contentImage = value; Invalidate(); } }

        public ContentAlignment ContentImageAlignment { get { return contentImageAlignment; } set { contentImageAlignment = value; Invalidate(); } }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            appearance.PaintBackground(e.Graphics, ClientRectangle);
            if (contentImage == null) return;
            Rectangle client = ClientRectangle;
            int bit = (int)contentImageAlignment;
            int col = (bit & 0x111) != 0 ? 0 : (bit & 0x222) != 0 ? 1 : 2;
            int row = bit < 0x10 ? 0 : bit < 0x100 ? 1 : 2;
            int x = client.X + (client.Width - contentImage.Width) * col / 2;
            int y = client.Y + (client.Height - contentImage.Height) * row / 2;
            e.Graphics.DrawImage(contentImage, x, y, contentImage.Width, contentImage.Height);
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// An editor hosting one Windows Forms control; EditValue is the edited value.
    /// </summary>
    public class BaseEdit : Control
    {
        private object editValue;

        public BaseEdit()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        public event EventHandler EditValueChanged;

        public virtual object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                OnEditValueChanged();
            }
        }

        protected virtual void OnEditValueChanged()
        {
            if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            foreach (Control inner in Controls) inner.Bounds = ClientRectangle;
        }

        private protected void Host(Control inner)
        {
            inner.Bounds = ClientRectangle;
            inner.KeyDown += (s, e) => OnKeyDown(e);
            inner.KeyUp += (s, e) => OnKeyUp(e);
            inner.KeyPress += (s, e) => OnKeyPress(e);
            inner.Click += (s, e) => OnClick(e);
            inner.MouseClick += (s, e) => OnMouseClick(e);
            inner.GotFocus += (s, e) => OnGotFocus(e);
            inner.LostFocus += (s, e) => OnLostFocus(e);
            Controls.Add(inner);
        }

        internal static void ApplyAppearance(RepositoryItem properties, Control inner)
        {
            properties.Appearance.ApplyTo(inner);
            inner.TabStop = properties.AllowFocused;
        }
    }

    public class TextEdit : BaseEdit
    {
        private readonly RepositoryItemTextEdit properties;
        private bool syncing;
        private protected readonly TextBox Box;

        public TextEdit() : this(new RepositoryItemTextEdit(), new TextBox()) { }

        private protected TextEdit(RepositoryItemTextEdit properties, TextBox box)
        {
            this.properties = properties;
            Box = box;
            Box.TextChanged += (s, e) =>
            {
                if (syncing) return;
                syncing = true;
                try { base.EditValue = Box.Text; }
                finally { syncing = false; }
                OnTextChanged(EventArgs.Empty);
            };
            Host(Box);
            Size = new Size(100, Box.PreferredHeight);
            properties.Changed += (s, e) => ApplyProperties();
        }

        public RepositoryItemTextEdit Properties { get { return properties; } }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                base.EditValue = value;
                string text = value == null ? "" : value.ToString();
                if (syncing || Box.Text == text) return;
                syncing = true;
                try { Box.Text = text; }
                finally { syncing = false; }
                OnTextChanged(EventArgs.Empty);
            }
        }

        public override string Text
        {
            get { return Box == null ? base.Text : Box.Text; }
            set { if (Box == null) base.Text = value; else EditValue = value; }
        }

        private void ApplyProperties()
        {
            ApplyAppearance(properties, Box);
            Box.PasswordChar = properties.PasswordChar;
            Box.ReadOnly = properties.ReadOnly;
            System.Windows.Forms.BorderStyle border = properties.BorderStyle.ToWinForms(System.Windows.Forms.BorderStyle.Fixed3D);
            if (Box.BorderStyle != border) Box.BorderStyle = border;
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit(), new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, WordWrap = true })
        {
        }

        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
    }

    public class PictureEdit : BaseEdit
    {
        private readonly RepositoryItemPictureEdit properties = new RepositoryItemPictureEdit();
        private readonly PictureBox picture = new PictureBox { SizeMode = PictureBoxSizeMode.CenterImage };

        public PictureEdit()
        {
            picture.Paint += (s, e) =>
            {
                if (picture.Image != null || properties.NullText.Length == 0) return;
                TextRenderer.DrawText(e.Graphics, properties.NullText, picture.Font, picture.ClientRectangle, picture.ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            };
            Host(picture);
            properties.Changed += (s, e) =>
            {
                ApplyAppearance(properties, picture);
                picture.BorderStyle = properties.BorderStyle.ToWinForms(System.Windows.Forms.BorderStyle.Fixed3D);
                picture.Invalidate();
            };
        }

        public RepositoryItemPictureEdit Properties { get { return properties; } }

        public Image Image
        {
            get { return picture.Image; }
            set { EditValue = value; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                var bytes = value as byte[];
                if (bytes != null)
                    picture.Image = Image.FromStream(new System.IO.MemoryStream(bytes));
                else
                    picture.Image = value as Image;
                base.EditValue = value;
            }
        }
    }

    public class CheckEdit : BaseEdit
    {
        private readonly RepositoryItemCheckEdit properties = new RepositoryItemCheckEdit();
        private readonly CheckBox box = new CheckBox();

        public CheckEdit()
        {
            box.Text = properties.Caption;
            box.CheckedChanged += (s, e) =>
            {
                base.EditValue = box.Checked;
                OnCheckedChanged(EventArgs.Empty);
            };
            Host(box);
            Size = new Size(75, 19);
            base.EditValue = false;
            properties.Changed += (s, e) =>
            {
                ApplyAppearance(properties, box);
                box.Text = properties.Caption;
                box.Enabled = !properties.ReadOnly;
                if (properties.AutoWidth) Width = TextRenderer.MeasureText(box.Text, box.Font).Width + 24;
            };
        }

        public event EventHandler CheckedChanged;

        public RepositoryItemCheckEdit Properties { get { return properties; } }

        public bool Checked
        {
            get { return box.Checked; }
            set { box.Checked = value; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set { box.Checked = value is bool ? (bool)value : value != null && Convert.ToBoolean(value); }
        }

        public override string Text
        {
            get { return properties.Caption; }
            set { properties.Caption = value; }
        }

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            if (CheckedChanged != null) CheckedChanged(this, e);
        }
    }

    public class SpinEdit : BaseEdit
    {
        private readonly NumericUpDown spin = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue };

        public SpinEdit()
        {
            spin.ValueChanged += (s, e) => base.EditValue = spin.Value;
            Host(spin);
            Size = new Size(100, spin.PreferredHeight);
            base.EditValue = spin.Value;
        }

        public decimal Value
        {
            get { return spin.Value; }
            set { spin.Value = value; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set { spin.Value = value == null ? 0m : Convert.ToDecimal(value); }
        }
    }

    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();

        public ListBoxControl()
        {
            IntegralHeight = false;
            appearance.Changed += (s, e) => appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get { return appearance; } }

        public override int ItemHeight
        {
            get { return base.ItemHeight; }
            set
            {
                DrawMode = DrawMode.OwnerDrawFixed;
                base.ItemHeight = value;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly CheckedListBoxItemCollection items;
        private BorderStyles borderStyle = BorderStyles.Default;
        private SelectionMode selectionMode = SelectionMode.One;

        public CheckedListBoxControl()
        {
            IntegralHeight = false;
            items = new CheckedListBoxItemCollection(this);
            appearance.Changed += (s, e) => appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get { return appearance; } }

        public new CheckedListBoxItemCollection Items { get { return items; } }

        public new BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value.ToWinForms(System.Windows.Forms.BorderStyle.Fixed3D);
            }
        }

        public bool HotTrackItems { get; set; }

        public HotTrackSelectMode HotTrackSelectMode { get; set; }

        /// <summary>
        /// The value is only stored and never passed to the base CheckedListBox, so the list keeps
        /// single-item selection whatever is set; the DevExpress control lets the
        /// multiple-selection modes select several items.
        /// </summary>
        public new SelectionMode SelectionMode
        {
            get { return selectionMode; }
            set { selectionMode = value; }
        }

        internal bool Adding { get; set; }

        internal ObjectCollection BaseItems { get { return base.Items; } }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            var item = base.Items[ice.Index] as CheckedListBoxItem;
            if (item != null && !item.Enabled && !Adding) ice.NewValue = ice.CurrentValue;
            base.OnItemCheck(ice);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!HotTrackItems || HotTrackSelectMode == HotTrackSelectMode.SelectItemOnClick) return;
            int index = IndexFromPoint(e.Location);
            if (index >= 0 && index != SelectedIndex) SelectedIndex = index;
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    public class CheckedListBoxItemCollection
    {
        private readonly CheckedListBoxControl owner;

        internal CheckedListBoxItemCollection(CheckedListBoxControl owner)
        {
            this.owner = owner;
        }

        public int Add(object value, string description, CheckState checkState, bool enabled)
        {
            int index = owner.BaseItems.Add(new CheckedListBoxItem(value, description, enabled));
            owner.Adding = true;
            try { owner.SetItemCheckState(index, checkState); }
            finally { owner.Adding = false; }
            return index;
        }

        public void Clear()
        {
            owner.BaseItems.Clear();
        }
    }
}
