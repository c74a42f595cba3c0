// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GLib.UI
{
    /// <summary>
    /// A widget holding other widgets, each placed at its own Location relative to the canvas.
    /// Pages (wizard steps, memory layouts) derive from it and are added to the host control.
    /// </summary>
    public class GCanvas : GWidget
    {
        #region Members

        private readonly List<GWidget> m_children = new List<GWidget>();

        #endregion

        public void Add(GWidget widget)
        {
            m_children.Add(widget);
            Adopt(widget);
        }

        internal override IEnumerable<GWidget> Children
        {
            get { return m_children; }
        }
    }

    /// <summary>
    /// A canvas that knows its host control from the start. While visible it covers what lies
    /// under it: clicks inside it never reach the page below.
    /// </summary>
    public class GPanel : GCanvas
    {
        #region Members

        private string m_title;

        #endregion

        public GPanel(Control master)
        {
            m_master = master;
        }

        /// <summary>Drawn at the panel's top left corner.</summary>
        public string Title
        {
            set { m_title = value; }
        }

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (string.IsNullOrEmpty(m_title))
                return;
            Rectangle area = ClientArea;
            e.Graphics.DrawString(m_title, SystemFonts.DefaultFont, Brushes.Black, area.X + 10, area.Y + 10);
        }
    }
}
