// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GLib.Widgets;

namespace GLib.UI
{
    /// <summary>The three pictures of a button. Callers reuse and change a style after use.</summary>
    public class GButtonStyle
    {
        public Image NormalImage { get; set; }
        public Image ClickedImage { get; set; }
        public Image DisabledImage { get; set; }

        internal GButtonStyle Copy()
        {
            return (GButtonStyle)MemberwiseClone();
        }
    }

    /// <summary>
    /// A picture button as large as its normal picture. By default a toggle: a click flips State
    /// before the Click handlers run, and State true shows the clicked picture. A push button
    /// keeps its State. A disabled button shows the disabled picture and takes no clicks.
    /// </summary>
    public class GButton : GWidget
    {
        #region Members

        // A copy of the pictures, taken when the style is given.
        private GButtonStyle m_style = new GButtonStyle();

        #endregion

        #region Constructors

        public GButton()
        {
        }

        public GButton(GButtonStyle style)
        {
            Style = style;
        }

        #endregion

        #region Properties

        public GButtonStyle Style
        {
            set
            {
                m_style = value.Copy();
                AutoResize(m_style.NormalImage == null ? Size.Empty : m_style.NormalImage.Size);
            }
        }

        public bool PushButton { get; set; }

        public bool State { get; set; }

        public ImageAttributes ImageAttributes { get; set; }

        #endregion

        internal override void OnClick(MouseEventArgs e)
        {
            if (!PushButton)
                State = !State;
            base.OnClick(e);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image image = !Enable ? m_style.DisabledImage : State ? m_style.ClickedImage : m_style.NormalImage;
            DrawImage(e.Graphics, image, ClientArea, ImageAttributes);
        }
    }

    /// <summary>
    /// A picture, given directly or taken from a picture database by key and state. Setting Image
    /// sizes the box to it; a size the caller set sticks when the key or state changes, and the
    /// picture is stretched to it.
    /// </summary>
    public class GPictureBox : GWidget
    {
        #region Members

        private Image m_image;
        private GPictureDb m_db;
        private string m_dbKey;
        private Enum m_state;

        #endregion

        #region Constructors

        public GPictureBox()
        {
        }

        /// <summary>An unknown or null key gives the database's blank picture.</summary>
        public GPictureBox(string dbKey, Enum state, GPictureDb db)
        {
            m_db = db;
            m_dbKey = dbKey;
            m_state = state;
            LoadFromDb();
        }

        #endregion

        #region Properties

        public Image Image
        {
            set
            {
                m_image = value;
                m_fixedWidth = m_fixedHeight = false;
                AutoResize(value == null ? Size.Empty : value.Size);
            }
        }

        /// <summary>Shows another picture of the database in the same state.</summary>
        public string DbKey
        {
            set
            {
                m_dbKey = value;
                LoadFromDb();
            }
        }

        public ImageAttributes ImageAttributes { get; set; }

        #endregion

        public void SetImageState(Enum state)
        {
            m_state = state;
            LoadFromDb();
        }

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawImage(e.Graphics, m_image, ClientArea, ImageAttributes);
        }

        private void LoadFromDb()
        {
            if (m_db == null)
                return;
            m_image = m_db.GetImage(m_dbKey, m_state);
            AutoResize(m_image.Size);
        }
    }
}
