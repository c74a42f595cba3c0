// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GLib.UI
{
    /// <summary>A row of a list view, shown by its Control.</summary>
    public class GListViewItem
    {
        internal bool m_selected;

        public GWidget Control { get; set; }

        public bool Selected
        {
            get { return m_selected; }
        }

        /// <summary>Runs after every item of the list has its new Selected value.</summary>
        protected virtual void OnSelectedChanged(EventArgs e)
        {
        }

        internal void RaiseSelectedChanged()
        {
            OnSelectedChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// A list of rows stacked top down from ScrollIndex; only rows that fit whole are shown.
    /// A click on a row selects it, then raises the row control's Click.
    /// </summary>
    public class GListView : GWidget
    {
        #region Members

        private readonly List<GListViewItem> m_items = new List<GListViewItem>();
        private int m_selectedIndex = -1;
        private int m_scrollIndex;
        private GVSlider m_slider;

        #endregion

        public event EventHandler SelectedIndexChanged;

        #region Methods

        public void Add(GListViewItem item)
        {
            m_items.Add(item);
            if (item.Control != null)
                Adopt(item.Control);
        }

        public void Clear()
        {
            SelectedIndex = -1;
            m_items.Clear();
            m_scrollIndex = 0;
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<GListViewItem> Items
        {
            get { return m_items.AsReadOnly(); }
        }

        /// <summary>-1 for none. Every item's Selected is updated before any of them is told.</summary>
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                bool changed = value != m_selectedIndex;
                m_selectedIndex = value;
                List<GListViewItem> toggled = m_items.Where((item, i) => item.m_selected != (i == value)).ToList();
                toggled.ForEach(item => item.m_selected = !item.m_selected);
                toggled.ForEach(item => item.RaiseSelectedChanged());
                if (changed)
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public GListViewItem SelectedItem
        {
            get { return m_selectedIndex < 0 ? null : m_items[m_selectedIndex]; }
        }

        /// <summary>The first row shown; kept between 0 and the index that shows the last row.</summary>
        public int ScrollIndex
        {
            get { return m_scrollIndex; }
            set { m_scrollIndex = Math.Max(0, Math.Min(value, MaxScrollIndex())); }
        }

        public GVSlider SliderControl
        {
            get { return m_slider; }
            set
            {
                m_slider = value;
                if (value != null)
                    value.m_list = this;
            }
        }

        #endregion

        #region Hosting

        internal override IEnumerable<GWidget> Children
        {
            get { return m_items.Where(item => item.Control != null).Select(item => item.Control); }
        }

        internal override IEnumerable<GWidget> Placed()
        {
            return Rows().Select(row => row.Item1);
        }

        /// <summary>The list takes the click itself and hands it to the row.</summary>
        internal override GWidget HitTest(Point point)
        {
            return Visible && Enable && ClientArea.Contains(point) ? this : null;
        }

        internal override void OnClick(MouseEventArgs e)
        {
            foreach (Tuple<GWidget, int> row in Rows())
            {
                if (row.Item1.ClientArea.Contains(e.Location))
                {
                    SelectedIndex = row.Item2;
                    row.Item1.RaiseClick(e);
                    break;
                }
            }
            base.OnClick(e);
        }

        /// <summary>The shown rows with their item index, each placed before it is yielded.</summary>
        private IEnumerable<Tuple<GWidget, int>> Rows()
        {
            int y = 0;
            for (int i = m_scrollIndex; i < m_items.Count; i++)
            {
                GWidget row = m_items[i].Control;
                if (row == null || !row.Visible)
                    continue;
                if (y + row.MarginTop + row.Height > Height)
                    yield break;
                row.m_location = new Point(row.MarginLeft, y + row.MarginTop);
                yield return Tuple.Create(row, i);
                y += row.MarginTop + row.Height + row.MarginBottom;
            }
        }

        internal int MaxScrollIndex()
        {
            int height = 0;
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                GWidget row = m_items[i].Control;
                if (row != null && row.Visible)
                    height += row.MarginTop + row.Height + row.MarginBottom;
                if (height > Height)
                    return i + 1;
            }
            return 0;
        }

        #endregion
    }

    /// <summary>The pictures of a vertical slider.</summary>
    public class GSliderStyle
    {
        public Image Background { get; set; }
        public Image Slider { get; set; }
        public Image UpButton { get; set; }
        public Image DownButton { get; set; }
    }

    /// <summary>
    /// A vertical scroll bar for a list view (GListView.SliderControl). The up and down buttons
    /// scroll by Step rows; a click on the track between them jumps to that part of the list.
    /// </summary>
    public class GVSlider : GWidget
    {
        #region Members

        internal GListView m_list;
        private readonly GSliderStyle m_style;

        #endregion

        public GVSlider(GSliderStyle style)
        {
            m_style = style;
        }

        public int Step { get; set; } = 5;

        public void SetHeight(int height)
        {
            Height = height;
        }

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = ClientArea;
            int up = PictureHeight(m_style.UpButton), down = PictureHeight(m_style.DownButton);
            int thumb = PictureHeight(m_style.Slider);
            int max = m_list == null ? 0 : m_list.MaxScrollIndex();
            int y = area.Y + up + (max == 0 ? 0 : (area.Height - up - down - thumb) * m_list.ScrollIndex / max);
            DrawImage(e.Graphics, m_style.Background, area, null);
            DrawImage(e.Graphics, m_style.UpButton, new Rectangle(area.X, area.Y, area.Width, up), null);
            DrawImage(e.Graphics, m_style.DownButton, new Rectangle(area.X, area.Bottom - down, area.Width, down), null);
            DrawImage(e.Graphics, m_style.Slider, new Rectangle(area.X, y, area.Width, thumb), null);
        }

        internal override void OnClick(MouseEventArgs e)
        {
            if (m_list != null)
            {
                Rectangle area = ClientArea;
                int up = PictureHeight(m_style.UpButton), down = PictureHeight(m_style.DownButton);
                if (e.Y < area.Y + up)
                    m_list.ScrollIndex -= Step;
                else if (e.Y >= area.Bottom - down)
                    m_list.ScrollIndex += Step;
                else
                    m_list.ScrollIndex = (e.Y - area.Y - up) * (m_list.MaxScrollIndex() + 1) / Math.Max(1, area.Height - up - down);
            }
            base.OnClick(e);
        }

        private static int PictureHeight(Image image)
        {
            return image == null ? 0 : image.Height;
        }
    }
}
