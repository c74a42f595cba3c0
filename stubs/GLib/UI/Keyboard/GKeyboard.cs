// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GLib.UI.Keyboard
{
    /// <summary>The letter layout: Czech and de_de are QWERTZ, English and en_uk QWERTY.</summary>
    public enum GKeyboardMap
    {
        Czech,
        English,
        de_de,
        en_uk
    }

    /// <summary>Lower types small letters; Normal and Alpha type capitals.</summary>
    public enum GKeyboardState
    {
        Normal,
        Lower,
        Alpha
    }

    public class GKeyStyle
    {
        /// <summary>The key's picture (its normal image), drawn stretched over the key.</summary>
        public GButtonStyle Button { get; set; }
    }

    /// <summary>A key: its background, its picture, then its character.</summary>
    public class GKey : GWidget
    {
        #region Members

        internal char m_char;
        internal string m_label;
        internal Color m_textColor = Color.Black;
        private GKeyStyle m_style = new GKeyStyle();

        #endregion

        public GKey(char character)
        {
            m_char = character;
            m_label = character.ToString();
        }

        public GKeyStyle Style
        {
            get { return m_style; }
            set { m_style = value; }
        }

        public Font Font { get; set; } = SystemFonts.DefaultFont;

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = ClientArea;
            if (m_style.Button != null)
                DrawImage(e.Graphics, m_style.Button.NormalImage, area, null);
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (SolidBrush brush = new SolidBrush(m_textColor))
                e.Graphics.DrawString(m_label, Font, brush, area, format);
        }
    }

    /// <summary>Fonts, colours, key size and the pictures of the special keys of a keyboard.</summary>
    public class GKeyboardStyle
    {
        #region Members

        // The special keys' styles are copied when set: callers reuse one style object for them.
        private GButtonStyle m_backspace = new GButtonStyle();
        private GButtonStyle m_shift = new GButtonStyle();
        private GButtonStyle m_ok = new GButtonStyle();
        private GButtonStyle m_cancel = new GButtonStyle();
        private GButtonStyle m_enter = new GButtonStyle();

        #endregion

        public Font Font { get; set; } = SystemFonts.DefaultFont;
        public Size KeySize { get; set; } = new Size(44, 55);
        public Color NormalBackColor { get; set; } = Color.LightGray;
        /// <summary>The Shift key's colour while capitals are typed.</summary>
        public Color PressedBackColor { get; set; } = Color.Gray;
        public Color DisabledBackColor { get; set; } = Color.DarkGray;
        public Color TextColor { get; set; } = Color.Black;

        public GButtonStyle Backspace
        {
            get { return m_backspace; }
            set { m_backspace = value.Copy(); }
        }

        public GButtonStyle Shift
        {
            get { return m_shift; }
            set { m_shift = value.Copy(); }
        }

        public GButtonStyle Ok
        {
            get { return m_ok; }
            set { m_ok = value.Copy(); }
        }

        public GButtonStyle Cancel
        {
            get { return m_cancel; }
            set { m_cancel = value.Copy(); }
        }

        public GButtonStyle Enter
        {
            get { return m_enter; }
            set { m_enter = value.Copy(); }
        }
    }

    /// <summary>
    /// An on-screen keyboard of four rows of ten key units (special keys take two):
    /// <code>
    /// q w e r t y u i o p
    /// a s d f g h j k l -
    /// Shift z x c v b n m .
    /// Cancel Backspace Space Enter Ok
    /// </code>
    /// A key appends its character to Text, Enter appends "\n", Backspace removes the last
    /// character; each raises TextChanged (Backspace even when Text is empty). Shift switches
    /// between small letters and capitals. Setting Text raises nothing.
    /// </summary>
    public class GKeyboard : GWidget
    {
        #region Members

        private const string Qwerty = "qwertyuiopasdfghjkl-zxcvbnm.";
        private const string Qwertz = "qwertzuiopasdfghjkl-yxcvbnm.";
        private const int Gap = 2;

        private readonly GKeyboardStyle m_style;
        private readonly List<GKey> m_keys = new List<GKey>();
        private readonly List<GKey> m_letters = new List<GKey>();
        private readonly GKey m_shift;
        private GKeyboardMap m_map;
        private GKeyboardState m_state;
        private string m_text = "";

        #endregion

        public event EventHandler TextChanged;
        public event EventHandler OkClicked;
        public event EventHandler CancelClicked;
        /// <summary>Raised when Shift changes the letters shown.</summary>
        public event EventHandler PopupVisibleChanged;

        #region Constructor

        public GKeyboard(GKeyboardStyle style)
        {
            m_style = style;
            for (int i = 0; i < Qwerty.Length; i++)
            {
                int row = i < 10 ? 0 : i < 20 ? 1 : 2;
                int column = row < 2 ? i % 10 : i - 18;
                m_letters.Add(AddKey(Qwerty[i], null, column, row, 1, Type));
            }
            m_shift = AddKey(' ', style.Shift, 0, 2, 2, key => ToggleShift());
            AddKey(' ', style.Cancel, 0, 3, 2, key => CancelClicked?.Invoke(this, EventArgs.Empty));
            AddKey(' ', style.Backspace, 2, 3, 2, key => Backspace());
            AddKey(' ', null, 4, 3, 2, Type);
            AddKey('\n', style.Enter, 6, 3, 2, Type);
            AddKey(' ', style.Ok, 8, 3, 2, key => OkClicked?.Invoke(this, EventArgs.Empty));
            m_size = new Size(10 * (style.KeySize.Width + Gap) - Gap, 4 * (style.KeySize.Height + Gap) - Gap);
            GKeyMapping = GKeyboardMap.Czech;
        }

        #endregion

        #region Properties

        public GKeyboardMap GKeyMapping
        {
            get { return m_map; }
            set
            {
                m_map = value;
                string letters = value == GKeyboardMap.Czech || value == GKeyboardMap.de_de ? Qwertz : Qwerty;
                for (int i = 0; i < m_letters.Count; i++)
                    m_letters[i].m_char = letters[i];
                Relabel();
            }
        }

        public GKeyboardState State
        {
            get { return m_state; }
            set
            {
                m_state = value;
                Relabel();
            }
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        #endregion

        #region Keys

        internal override IEnumerable<GWidget> Children
        {
            get { return m_keys; }
        }

        private GKey AddKey(char character, GButtonStyle picture, int column, int row, int units, Action<GKey> action)
        {
            Size unit = m_style.KeySize;
            GKey key = new GKey(character);
            key.Style.Button = picture;
            key.Font = m_style.Font;
            key.BackColor = m_style.NormalBackColor;
            key.m_textColor = m_style.TextColor;
            key.m_label = "";
            key.Location = new Point(column * (unit.Width + Gap), row * (unit.Height + Gap));
            key.Size = new Size(units * (unit.Width + Gap) - Gap, unit.Height);
            key.Click += (sender, e) => action(key);
            m_keys.Add(key);
            Adopt(key);
            return key;
        }

        private void Relabel()
        {
            bool capitals = m_state != GKeyboardState.Lower;
            foreach (GKey key in m_letters)
                key.m_label = capitals ? char.ToUpper(key.m_char).ToString() : key.m_char.ToString();
            m_shift.BackColor = capitals ? m_style.PressedBackColor : m_style.NormalBackColor;
        }

        private void Type(GKey key)
        {
            m_text += m_state != GKeyboardState.Lower ? char.ToUpper(key.m_char) : key.m_char;
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Backspace()
        {
            if (m_text.Length > 0)
                m_text = m_text.Substring(0, m_text.Length - 1);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ToggleShift()
        {
            State = m_state == GKeyboardState.Lower ? GKeyboardState.Normal : GKeyboardState.Lower;
            PopupVisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
