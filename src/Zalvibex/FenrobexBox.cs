using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;

namespace Zalvibex
{
    /// <summary>
    /// Hosts GLib canvases (wizard steps, memory layouts). Its Image is a bitmap of its own size,
    /// never null, on which pages measure texts. It paints the Image, then every visible canvas
    /// in the order added. A press goes to the top-most visible, enabled widget under the pointer
    /// (a visible canvas or panel covers what lies under it) and Click then bubbles to each
    /// enabled ancestor. Callers call Refresh() after their changes.
    /// </summary>
    public class FenrobexBox : PictureBox
    {
        #region Members

        private readonly List<GCanvas> m_canvases = new List<GCanvas>();
        private Bitmap m_surface;

        #endregion

        public FenrobexBox()
        {
            NewSurface();
        }

        /// <summary>The canvas is painted above those added before it and is told its host.</summary>
        public void Add(GCanvas canvas)
        {
            m_canvases.Add(canvas);
            canvas.SetMaster(this);
        }

        #region Overrides

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            NewSurface();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            foreach (GCanvas canvas in m_canvases)
            {
                if (canvas.Visible)
                    canvas.OnPaint(pe);
            }
        }

        /// <summary>
        /// Acts on the press, as the touch screen's older pages do; a double click's second press
        /// counts as a click too.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            for (int i = m_canvases.Count - 1; i >= 0; i--)
            {
                GWidget hit = m_canvases[i].HitTest(e.Location);
                if (hit != null)
                {
                    hit.PerformClick(e);
                    break;
                }
            }
            Invalidate();
        }

        #endregion

        /// <summary>A 32 bpp bitmap of the control's size, so Graphics.FromImage works on it.</summary>
        private void NewSurface()
        {
            Bitmap old = m_surface;
            m_surface = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            Image = m_surface;
            if (old != null)
                old.Dispose();
        }
    }
}
