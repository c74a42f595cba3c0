// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System.Drawing;
using System.Windows.Forms;

namespace GLib.UI
{
    /// <summary>Where a text sits in its widget: row (Top, Middle, Bottom) and column.</summary>
    public enum GContentAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter
    }

    /// <summary>
    /// A text label. With AutoSize (the default) it sizes itself to its text whenever the text or
    /// the font changes, except for a width or height the caller set; turning AutoSize off keeps
    /// the size it has. MultiLine wraps the text within the width.
    /// </summary>
    public class GText : GWidget
    {
        #region Members

        /// <summary>Measures texts the way they are drawn.</summary>
        internal static readonly Graphics s_measure = Graphics.FromImage(new Bitmap(1, 1));

        private string m_text;
        private Font m_font = SystemFonts.DefaultFont;
        private bool m_autoSize = true;
        private bool m_multiLine;

        #endregion

        #region Constructors

        public GText()
            : this("")
        {
        }

        public GText(string text)
        {
            m_text = text ?? "";
            Fit();
        }

        public GText(string text, int width, int height)
            : this(text)
        {
            Size = new Size(width, height);
        }

        #endregion

        #region Properties

        public string Text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? "";
                Fit();
            }
        }

        public Font Font
        {
            get { return m_font; }
            set
            {
                m_font = value;
                Fit();
            }
        }

        public Color ForeColor { get; set; } = Color.Black;

        public GContentAlignment TextAlignment { get; set; }

        public bool AutoSize
        {
            get { return m_autoSize; }
            set
            {
                m_autoSize = value;
                Fit();
            }
        }

        public bool MultiLine
        {
            get { return m_multiLine; }
            set
            {
                m_multiLine = value;
                Fit();
            }
        }

        /// <summary>The text as drawn.</summary>
        internal virtual string Shown
        {
            get { return m_text; }
        }

        #endregion

        #region Painting

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int alignment = (int)TextAlignment;
            using (StringFormat format = new StringFormat())
            using (SolidBrush brush = new SolidBrush(ForeColor))
            {
                format.Alignment = (StringAlignment)(alignment % 3);
                format.LineAlignment = (StringAlignment)(alignment / 3);
                // Callers give short fixed widths to longer texts: the text runs over the edges.
                format.FormatFlags = StringFormatFlags.NoClip;
                if (!m_multiLine)
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                e.Graphics.DrawString(Shown, m_font, brush, ClientArea, format);
            }
        }

        private void Fit()
        {
            if (!m_autoSize)
                return;
            SizeF size = m_multiLine && m_fixedWidth
                ? s_measure.MeasureString(m_text, m_font, Width)
                : s_measure.MeasureString(m_text, m_font);
            AutoResize(Size.Ceiling(size));
        }

        #endregion
    }

    /// <summary>A text with a border and, while focused, a caret after the text.</summary>
    public class GTextBox : GText
    {
        #region Constructors

        public GTextBox()
        {
        }

        public GTextBox(string text)
            : base(text)
        {
        }

        public GTextBox(string text, int width, int height)
            : base(text, width, height)
        {
        }

        #endregion

        #region Properties

        public Color BorderColor { get; set; } = Color.Black;

        public BorderStyle BorderStyle { get; set; } = BorderStyle.None;

        /// <summary>Shows the caret while the box is focused.</summary>
        public bool Cursor { get; set; }

        internal override string Shown
        {
            get { return Cursor && m_focused ? Text + "|" : Text; }
        }

        #endregion

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderStyle == BorderStyle.None)
                return;
            Rectangle area = ClientArea;
            using (Pen pen = new Pen(BorderColor))
                e.Graphics.DrawRectangle(pen, area.X, area.Y, area.Width - 1, area.Height - 1);
        }
    }
}
