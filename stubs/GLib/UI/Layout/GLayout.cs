// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GLib.UI.Layout
{
    /// <summary>
    /// A canvas that places its visible children itself, one after the other with their margins,
    /// each centred across the packing direction. The places are computed from the child list
    /// whenever the layout is painted or hit-tested, so a child may be added more than once.
    /// A width or height that is not set is the children's sum along the packing direction and
    /// their maximum across it.
    /// </summary>
    public abstract class GLayout : GCanvas
    {
        /// <summary>True packs left to right, false top down.</summary>
        internal abstract bool Horizontal { get; }

        internal override Size Extent
        {
            get
            {
                int along = 0, across = 0;
                foreach (GWidget child in Children)
                {
                    if (!child.Visible)
                        continue;
                    int width = child.MarginLeft + child.Width + child.MarginRight;
                    int height = child.MarginTop + child.Height + child.MarginBottom;
                    along += Horizontal ? width : height;
                    across = Math.Max(across, Horizontal ? height : width);
                }
                Size fit = Horizontal ? new Size(along, across) : new Size(across, along);
                return new Size(m_fixedWidth ? m_size.Width : fit.Width, m_fixedHeight ? m_size.Height : fit.Height);
            }
        }

        internal override IEnumerable<GWidget> Placed()
        {
            int position = 0;
            foreach (GWidget child in Children)
            {
                if (!child.Visible)
                    continue;
                if (Horizontal)
                {
                    position += child.MarginLeft;
                    int y = child.MarginTop + (Height - child.MarginTop - child.Height - child.MarginBottom) / 2;
                    child.m_location = new Point(position, y);
                    yield return child;
                    position += child.Width + child.MarginRight;
                }
                else
                {
                    position += child.MarginTop;
                    int x = child.MarginLeft + (Width - child.MarginLeft - child.Width - child.MarginRight) / 2;
                    child.m_location = new Point(x, position);
                    yield return child;
                    position += child.Height + child.MarginBottom;
                }
            }
        }
    }

    /// <summary>Packs its children left to right, each centred vertically.</summary>
    public class GHLayout : GLayout
    {
        internal override bool Horizontal
        {
            get { return true; }
        }
    }

    /// <summary>Stacks its children top down, each centred horizontally.</summary>
    public class GVLayout : GLayout
    {
        internal override bool Horizontal
        {
            get { return false; }
        }
    }
}
