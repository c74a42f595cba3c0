// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace GLib.UI
{
    /// <summary>
    /// Common base of all widgets. A widget is no WinForms control: the host control (m_master)
    /// paints it through OnPaint and hands it the clicks. Location is relative to the parent;
    /// ClientArea is absolute, in the host's coordinates. Margins are read by the layouts.
    /// </summary>
    public class GWidget
    {
        #region Members

        protected Control m_master;
        protected bool m_visible = true;
        protected bool m_focused;

        internal GWidget m_parent;
        internal Point m_location;
        internal Size m_size;
        // A width or height set by the caller sticks; otherwise texts, pictures and buttons size
        // themselves to their content and layouts to their children.
        internal bool m_fixedWidth, m_fixedHeight;
        private bool m_enable = true;

        #endregion

        #region Geometry

        public Point Location
        {
            get { return m_location; }
            set { m_location = value; }
        }

        public Size Size
        {
            get { return Extent; }
            set
            {
                m_fixedWidth = m_fixedHeight = true;
                SetSize(value);
            }
        }

        public int X
        {
            get { return m_location.X; }
            set { m_location.X = value; }
        }

        public int Y
        {
            get { return m_location.Y; }
            set { m_location.Y = value; }
        }

        public int Width
        {
            get { return Extent.Width; }
            set
            {
                m_fixedWidth = true;
                SetSize(new Size(value, Height));
            }
        }

        public int Height
        {
            get { return Extent.Height; }
            set
            {
                m_fixedHeight = true;
                SetSize(new Size(Width, value));
            }
        }

        public int Left
        {
            get { return X; }
        }

        public int Top
        {
            get { return Y; }
        }

        /// <summary>Setting it moves the widget, the width stays.</summary>
        public int Right
        {
            get { return X + Width; }
            set { X = value - Width; }
        }

        /// <summary>Setting it moves the widget, the height stays.</summary>
        public int Bottom
        {
            get { return Y + Height; }
            set { Y = value - Height; }
        }

        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
        public int MarginTop { get; set; }
        public int MarginBottom { get; set; }

        /// <summary>The widget's rectangle in the host's coordinates.</summary>
        public Rectangle ClientArea
        {
            get { return new Rectangle(Origin, Extent); }
        }

        internal Point Origin
        {
            get
            {
                Point origin = m_parent == null ? Point.Empty : m_parent.Origin;
                origin.Offset(m_location);
                return origin;
            }
        }

        /// <summary>The current size; layouts compute the parts that were not set.</summary>
        internal virtual Size Extent
        {
            get { return m_size; }
        }

        /// <summary>Sizes the widget to its content, keeping what the caller set.</summary>
        internal void AutoResize(Size content)
        {
            m_size = new Size(m_fixedWidth ? m_size.Width : content.Width, m_fixedHeight ? m_size.Height : content.Height);
        }

        private void SetSize(Size size)
        {
            Size old = Extent;
            m_size = size;
            if (Extent != old)
                OnSizeChanged(EventArgs.Empty);
        }

        #endregion

        #region State

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        /// <summary>A disabled widget takes no clicks; the click goes to what lies under it.</summary>
        public bool Enable
        {
            get { return m_enable; }
            set { m_enable = value; }
        }

        public bool Focused
        {
            get { return m_focused; }
            set
            {
                if (m_focused == value)
                    return;
                m_focused = value;
                OnFocusedChanged(EventArgs.Empty);
            }
        }

        public Color BackColor { get; set; } = Color.Transparent;

        #endregion

        #region Events and painting

        /// <summary>Raised with the widget as sender; callers also call their handlers with e == null.</summary>
        public event MouseEventHandler Click;

        /// <summary>Fills the background, then paints the visible children in the order added.</summary>
        public virtual void OnPaint(PaintEventArgs e)
        {
            if (BackColor.A > 0)
            {
                using (SolidBrush brush = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(brush, ClientArea);
            }
            foreach (GWidget child in Placed())
                child.OnPaint(e);
        }

        public virtual void OnSizeChanged(EventArgs e)
        {
        }

        protected virtual void OnFocusedChanged(EventArgs e)
        {
        }

        /// <summary>Draws an image stretched to the rectangle; a null image draws nothing.</summary>
        internal static void DrawImage(Graphics g, Image image, Rectangle area, ImageAttributes attributes)
        {
            if (image == null)
                return;
            if (attributes == null)
                g.DrawImage(image, area);
            else
                g.DrawImage(image, area, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }

        #endregion

        #region Hosting

        /// <summary>Every child, visible or not.</summary>
        internal virtual IEnumerable<GWidget> Children
        {
            get { return Enumerable.Empty<GWidget>(); }
        }

        /// <summary>
        /// The visible children in painting order, each placed (m_location set) just before it is
        /// yielded: a layout places a child that it holds twice once per entry.
        /// </summary>
        internal virtual IEnumerable<GWidget> Placed()
        {
            return Children.Where(child => child.m_visible);
        }

        internal void Adopt(GWidget child)
        {
            child.m_parent = this;
            if (m_master != null)
                child.SetMaster(m_master);
        }

        internal void SetMaster(Control master)
        {
            m_master = master;
            foreach (GWidget child in Children)
                child.SetMaster(master);
        }

        /// <summary>
        /// The top-most visible, enabled widget under the point (host coordinates): a child first,
        /// the last painted one first, else this widget when the point is inside it.
        /// </summary>
        internal virtual GWidget HitTest(Point point)
        {
            if (!m_visible || !m_enable)
                return null;
            List<Tuple<GWidget, Point>> placed = Placed().Select(child => Tuple.Create(child, child.m_location)).ToList();
            for (int i = placed.Count - 1; i >= 0; i--)
            {
                placed[i].Item1.m_location = placed[i].Item2;
                GWidget hit = placed[i].Item1.HitTest(point);
                if (hit != null)
                    return hit;
            }
            return ClientArea.Contains(point) ? this : null;
        }

        /// <summary>The widget's own reaction to a click; raises Click.</summary>
        internal virtual void OnClick(MouseEventArgs e)
        {
            RaiseClick(e);
        }

        internal void RaiseClick(MouseEventArgs e)
        {
            Click?.Invoke(this, e);
        }

        /// <summary>Clicks this widget, then raises Click on each enabled ancestor.</summary>
        internal void PerformClick(MouseEventArgs e)
        {
            OnClick(e);
            for (GWidget ancestor = m_parent; ancestor != null; ancestor = ancestor.m_parent)
            {
                if (ancestor.m_enable)
                    ancestor.RaiseClick(e);
            }
        }

        #endregion
    }
}
