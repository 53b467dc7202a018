// Windows Forms stand-in for the DevExpress controls: DevExpress.Utils (appearance objects, text options,
// image collections) as the suite's forms use them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public enum WordWrap { Default, Wrap, NoWrap }

    public class AppearanceOptions
    {
        private bool useBackColor, useForeColor, useFont, useTextOptions;

        internal event EventHandler Changed;

        public bool UseBackColor { get { return useBackColor; } set { useBackColor = value; OnChanged(); } }
        public bool UseForeColor { get { return useForeColor; } set { useForeColor = value; OnChanged(); } }
        public bool UseFont { get { return useFont; } set { useFont = value; OnChanged(); } }
        public bool UseTextOptions { get { return useTextOptions; } set { useTextOptions = value; OnChanged(); } }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    public class TextOptions
    {
        private HorzAlignment hAlignment;
        private VertAlignment vAlignment;
        private WordWrap wordWrap;

        internal event EventHandler Changed;

        public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; OnChanged(); } }
        public VertAlignment VAlignment { get { return vAlignment; } set { vAlignment = value; OnChanged(); } }
        public WordWrap WordWrap { get { return wordWrap; } set { wordWrap = value; OnChanged(); } }

        internal ContentAlignment ToContentAlignment(ContentAlignment fallback)
        {
            int row = vAlignment == VertAlignment.Top ? 0 : vAlignment == VertAlignment.Center ? 1 : vAlignment == VertAlignment.Bottom ? 2 : RowOf(fallback);
            int col = hAlignment == HorzAlignment.Near ? 0 : hAlignment == HorzAlignment.Center ? 1 : hAlignment == HorzAlignment.Far ? 2 : ColOf(fallback);
            return (ContentAlignment)(1 << (row * 4 + col));
        }

        internal StringFormat ToStringFormat()
        {
            var format = new StringFormat();
            format.Alignment = hAlignment == HorzAlignment.Center ? StringAlignment.Center : hAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
            format.LineAlignment = vAlignment == VertAlignment.Top ? StringAlignment.Near : vAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
            if (wordWrap == WordWrap.NoWrap) format.FormatFlags |= StringFormatFlags.NoWrap;
            return format;
        }

        private static int RowOf(ContentAlignment a)
        {
            int bit = (int)a;
            return bit < 0x10 ? 0 : bit < 0x100 ? 1 : 2;
        }

        private static int ColOf(ContentAlignment a)
        {
            int bit = (int)a;
            while (bit >= 0x10) bit >>= 4;
            return bit == 1 ? 0 : bit == 2 ? 1 : 2;
        }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Colours, font and text layout set on a control; setting a value also turns its Use flag on.
    /// </summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, backColor2 = Color.Empty, foreColor = Color.Empty;
        private Font font;
        private ContentAlignment imageAlign = ContentAlignment.MiddleCenter;
        private readonly AppearanceOptions options = new AppearanceOptions();
        private readonly TextOptions textOptions = new TextOptions();

        internal event EventHandler Changed;

        public AppearanceObject()
        {
            options.Changed += (s, e) => OnChanged();
            textOptions.Changed += (s, e) => OnChanged();
        }

        public Color BackColor { get { return backColor; } set { backColor = value; options.UseBackColor = true; } }
        public Color BackColor2 { get { return backColor2; } set { backColor2 = value; OnChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; options.UseForeColor = true; } }
        public Font Font { get { return font; } set { font = value; options.UseFont = true; } }
        public ContentAlignment ImageAlign { get { return imageAlign; } set { imageAlign = value; OnChanged(); } }
        public AppearanceOptions Options { get { return options; } }
        public TextOptions TextOptions { get { return textOptions; } }

        internal void ApplyTo(System.Windows.Forms.Control control)
        {
            if (options.UseBackColor && !backColor.IsEmpty) control.BackColor = backColor;
            if (options.UseForeColor && !foreColor.IsEmpty) control.ForeColor = foreColor;
            if (options.UseFont && font != null) control.Font = font;
        }

        internal void PaintBackground(Graphics g, Rectangle bounds)
        {
            if (!options.UseBackColor || backColor.IsEmpty || backColor2.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0) return;
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, backColor, backColor2, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                g.FillRectangle(brush, bounds);
        }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    [Serializable]
    public class ImageCollectionStreamer
    {
        private readonly List<Image> images = new List<Image>();

        internal List<Image> Images { get { return images; } }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        private readonly Images images = new Images();

        public ImageCollection() { }

        public ImageCollection(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public ImageCollectionStreamer ImageStream
        {
            get
            {
                var streamer = new ImageCollectionStreamer();
                streamer.Images.AddRange(images.List);
                return streamer;
            }
            set
            {
                images.List.Clear();
                if (value != null) images.List.AddRange(value.Images);
            }
        }

        public Images Images { get { return images; } }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    public class Images
    {
        internal readonly List<Image> List = new List<Image>();
        private readonly Dictionary<int, string> keys = new Dictionary<int, string>();

        public Image this[int index] { get { return List[index]; } }

        /// <summary>
        /// In this stub the name goes into a private map that nothing reads, so images can only be
        /// reached by index; DevExpress's Images also lets a form fetch an image by the name set
        /// here.
        /// </summary>
        public void SetKeyName(int index, string name)
        {
            keys[index] = name;
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    internal static class Namespace { }
}

namespace DevExpress.Utils.Frames
{
    internal static class Namespace { }
}
