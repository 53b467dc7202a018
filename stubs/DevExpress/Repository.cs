// Windows Forms stand-in for the DevExpress controls: editor settings (DevExpress.XtraEditors.Repository,
// .Controls, .Mask). Each repository item keeps what is set and tells its editor to apply it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private bool allowFocused = true, autoHeight = true, readOnly;
        private BorderStyles borderStyle = BorderStyles.Default;
        private int initCount;

        internal event EventHandler Changed;

        public RepositoryItem()
        {
            appearance.Changed += (s, e) => OnChanged();
        }

        public string Name { get; set; }

        public AppearanceObject Appearance { get { return appearance; } }

        public bool AllowFocused { get { return allowFocused; } set { allowFocused = value; OnChanged(); } }

        public bool AutoHeight { get { return autoHeight; } set { autoHeight = value; OnChanged(); } }

        public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; OnChanged(); } }

        public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnChanged(); } }

        void ISupportInitialize.BeginInit()
        {
            initCount++;
        }

        void ISupportInitialize.EndInit()
        {
            if (initCount > 0) initCount--;
            OnChanged();
        }

        protected void OnChanged()
        {
            if (initCount == 0 && Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly MaskProperties mask = new MaskProperties();
        private char passwordChar;

        public MaskProperties Mask { get { return mask; } }

        public char PasswordChar { get { return passwordChar; } set { passwordChar = value; OnChanged(); } }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private readonly EditorButtonCollection buttons = new EditorButtonCollection();
        private TextEditStyles textEditStyle = TextEditStyles.Standard;

        public EditorButtonCollection Buttons { get { return buttons; } }

        public TextEditStyles TextEditStyle { get { return textEditStyle; } set { textEditStyle = value; OnChanged(); } }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        private bool singleClick;

        public bool SingleClick { get { return singleClick; } set { singleClick = value; OnChanged(); } }
    }

    public class RepositoryItemImageComboBox : RepositoryItemButtonEdit
    {
        private readonly ImageComboBoxItemCollection items = new ImageComboBoxItemCollection();
        private ImageCollection smallImages;

        public ImageComboBoxItemCollection Items { get { return items; } }

        public ImageCollection SmallImages { get { return smallImages; } set { smallImages = value; OnChanged(); } }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private string nullText = "";
        private bool showMenu = true;

        public string NullText { get { return nullText; } set { nullText = value ?? ""; OnChanged(); } }

        public bool ShowMenu { get { return showMenu; } set { showMenu = value; OnChanged(); } }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private bool autoWidth;
        private string caption = "Check";

        public bool AutoWidth { get { return autoWidth; } set { autoWidth = value; OnChanged(); } }

        public string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003, Default }

    public enum ButtonPredefines { Glyph, Ellipsis, Combo, Close, OK, Delete }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        internal ButtonPredefines Kind { get; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        internal string Description { get; }

        internal object Value { get; }

        internal int ImageIndex { get; }
    }

    public class ImageComboBoxItemCollection : List<ImageComboBoxItem>
    {
    }

    public class CheckedListBoxItem
    {
        internal CheckedListBoxItem(object value, string description, bool enabled)
        {
            Value = value;
            Description = description;
            Enabled = enabled;
        }

        public object Value { get; }

        internal string Description { get; }

        internal bool Enabled { get; }

        public override string ToString()
        {
            return Description ?? (Value == null ? "" : Value.ToString());
        }
    }

    internal static class BorderStylesExtensions
    {
        internal static System.Windows.Forms.BorderStyle ToWinForms(this BorderStyles style, System.Windows.Forms.BorderStyle fallback)
        {
            switch (style)
            {
                case BorderStyles.NoBorder: return System.Windows.Forms.BorderStyle.None;
                case BorderStyles.Style3D: return System.Windows.Forms.BorderStyle.Fixed3D;
                case BorderStyles.Default: return fallback;
                default: return System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    /// <summary>
    /// Mask settings are only stored here, and the editors in this stub never read them, so typed
    /// text is neither restricted nor formatted; in DevExpress, MaskType and EditMask control what
    /// a TextEdit accepts.
    /// </summary>
    public class MaskProperties
    {
        public bool BeepOnError { get; set; }

        public string EditMask { get; set; }

        public MaskType MaskType { get; set; }
    }
}

namespace DevExpress.XtraEditors.Registrator
{
    internal static class Namespace { }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    internal static class Namespace { }
}

namespace DevExpress.XtraEditors.Base
{
    internal static class Namespace { }
}
