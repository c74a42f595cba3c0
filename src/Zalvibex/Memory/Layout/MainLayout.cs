/*
 * Builds the memory screen: a list of MemoryRow entries with a linked vertical slider and a row of
 * five icon buttons along the bottom. Callers fill the list with Clear and Add(MemoryRow) and read
 * the chosen entry through SelectedProgram. Only Sort is enabled at first; choosing a MemoryRow in
 * the list enables Rename, Load, Delete and Move, and Clear disables them again. Each button click
 * goes through a private handler to a protected virtual On method, which raises the matching
 * public event with this layout as the sender.
 */
using System;
using GLib.UI;
using GLib.UI.Layout;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex.Memory.Layout
{
    public class MainLayout : GCanvas
    {
        GListView m_listView;
        GVSlider m_slider;
        GButton m_buttonSort;
        GButton m_buttonRename;
        GButton m_buttonLoad;
        GButton m_buttonDelete;
        GButton m_buttonMove;

        /// <summary>
        /// The form passed to the constructor.
        /// </summary>
        FormMain m_formMain;

        public MainLayout(FormMain formMain)
        {
            m_formMain = formMain;
            // The canvas sits at Level2_Pos and fills WorkScreenSize; InitializeLayout then places
            // every child relative to this canvas.
            base.Location = new System.Drawing.Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
            base.Size = Globals.WorkScreenSize;

            InitializeLayout();
        }

        private void InitializeLayout()
        {
            m_listView = new GListView();
            m_listView.Location = new Point(0, 0);
            // The list is 60 pixels shorter than the background, which leaves room for the button
            // row placed at Height - 40.
            m_listView.Size = new Size(Globals.WorkScreenSize.Width, Bitmaps.BackgroundLevel123.Height - 60);
            m_listView.MarginLeft = 5;
            m_listView.MarginTop = 5;
            m_listView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            m_listView.Visible = true;
            Add(m_listView);

            GSliderStyle sliderStyle = new GSliderStyle();
            sliderStyle.Background = Bitmaps.Slider;
            sliderStyle.Slider = Bitmaps.Button_Slider;
            // Blank 30 by 30 bitmaps serve as the slider's up and down buttons.
            sliderStyle.DownButton = new Bitmap(30, 30);
            sliderStyle.UpButton = new Bitmap(30, 30);
            m_slider = new GVSlider(sliderStyle);
            // Placing the slider at the list's right edge and assigning it to SliderControl lets
            // it scroll the list in steps of 5.
            m_slider.Location = new Point(m_listView.Right, 0);
            m_slider.Step = 5;
            m_slider.Size = new Size(sliderStyle.Background.Width, sliderStyle.Background.Height);
            m_listView.SliderControl = m_slider;
            Add(m_slider);

            //---< Sort >-------
            GButtonStyle buttonStyleSort = new GButtonStyle();
            buttonStyleSort.NormalImage = Bitmaps.MemoryPicDb.GetImage("IconSortAZ", Bitmaps.PictureStates.Normal);
            buttonStyleSort.ClickedImage = Bitmaps.MemoryPicDb.GetImage("IconSortAz", Bitmaps.PictureStates.Selected);
            buttonStyleSort.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconSortAz", Bitmaps.PictureStates.Disabled);
            m_buttonSort = new GButton(buttonStyleSort);
            m_buttonSort.Location = new Point(10, Bitmaps.BackgroundLevel123.Height - 40);
            m_buttonSort.ImageAttributes = Bitmaps.ImageAttr;
            m_buttonSort.PushButton = true;
            // Sort is the only button usable before a row is selected.
            m_buttonSort.Enable = true;
            m_buttonSort.Click += new MouseEventHandler(ButtonSort_Click);
            Add(m_buttonSort);

            //---< Rename >-------
            GButtonStyle buttonStyleRename = new GButtonStyle();
            buttonStyleRename.NormalImage = Bitmaps.MemoryPicDb.GetImage("IconEdit", Bitmaps.PictureStates.Normal);
            buttonStyleRename.ClickedImage = Bitmaps.MemoryPicDb.GetImage("IconEdit", Bitmaps.PictureStates.Selected);
            buttonStyleRename.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconEdit", Bitmaps.PictureStates.Disabled);
            m_buttonRename = new GButton(buttonStyleRename);
            m_buttonRename.Location = new Point(80, Bitmaps.BackgroundLevel123.Height - 40);
            m_buttonRename.ImageAttributes = Bitmaps.ImageAttr;
            m_buttonRename.PushButton = true;
            m_buttonRename.Enable = false;
            m_buttonRename.Click += new MouseEventHandler(ButtonRename_Click);
            Add(m_buttonRename);

            //---< Load >-------
            GButtonStyle buttonStyleLoad = new GButtonStyle();
            buttonStyleLoad.NormalImage = Bitmaps.MemoryPicDb.GetImage("IconLoad", Bitmaps.PictureStates.Normal);
            buttonStyleLoad.ClickedImage = Bitmaps.MemoryPicDb.GetImage("IconLoad", Bitmaps.PictureStates.Selected);
            buttonStyleLoad.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconLoad", Bitmaps.PictureStates.Disabled);
            m_buttonLoad = new GButton(buttonStyleLoad);
            m_buttonLoad.Location = new Point(300, Bitmaps.BackgroundLevel123.Height - 40);
            m_buttonLoad.ImageAttributes = Bitmaps.ImageAttr;
            m_buttonLoad.PushButton = true;
            m_buttonLoad.Enable = false;
            m_buttonLoad.Click += new MouseEventHandler(ButtonLoad_Click);
            Add(m_buttonLoad);

            //---< Delete >-------
            GButtonStyle buttonStyleDelete = new GButtonStyle();
            buttonStyleDelete.NormalImage = Bitmaps.MemoryPicDb.GetImage("IconDelete", Bitmaps.PictureStates.Normal);
            buttonStyleDelete.ClickedImage = Bitmaps.MemoryPicDb.GetImage("IconDelete", Bitmaps.PictureStates.Selected);
            buttonStyleDelete.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconDelete", Bitmaps.PictureStates.Disabled);
            m_buttonDelete = new GButton(buttonStyleDelete);
            m_buttonDelete.Location = new Point(370, Bitmaps.BackgroundLevel123.Height - 40);
            m_buttonDelete.ImageAttributes = Bitmaps.ImageAttr;
            m_buttonDelete.PushButton = true;
            m_buttonDelete.Enable = false;
            m_buttonDelete.Click += new MouseEventHandler(ButtonDelete_Click);
            Add(m_buttonDelete);

            //---< Move >-------
            GButtonStyle buttonStyleMove = new GButtonStyle();
            buttonStyleMove.NormalImage = Bitmaps.MemoryPicDb.GetImage("IconMove", Bitmaps.PictureStates.Normal);
            buttonStyleMove.ClickedImage = Bitmaps.MemoryPicDb.GetImage("IconMove", Bitmaps.PictureStates.Selected);
            buttonStyleMove.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconMove", Bitmaps.PictureStates.Disabled);
            m_buttonMove = new GButton(buttonStyleMove);
            m_buttonMove.Location = new Point(440, Bitmaps.BackgroundLevel123.Height - 40);
            m_buttonMove.ImageAttributes = Bitmaps.ImageAttr;
            m_buttonMove.PushButton = true;
            m_buttonMove.Enable = false;
            m_buttonMove.Click += new MouseEventHandler(ButtonMove_Click);
            Add(m_buttonMove);
        }

        /// <summary>
        /// Empties the list and disables the four row buttons; Sort stays enabled because it does
        /// not need a selection.
        /// </summary>
        public void Clear()
        {
            m_listView.Clear();
            m_buttonRename.Enable = false;
            m_buttonLoad.Enable = false;
            m_buttonDelete.Enable = false;
            m_buttonMove.Enable = false;
        }

        /// <summary>
        /// This overload puts the row into the list view, while Add with a control, as used in
        /// InitializeLayout, adds to the canvas itself.
        /// </summary>
        public void Add(MemoryRow row)
        {
            m_listView.Add(row);
        }

        /// <summary>
        /// Buttons are enabled only when the selected item's exact type is MemoryRow, so subclasses
        /// do not count. Nothing here disables them when the selection is lost; in this class only
        /// Clear does that.
        /// </summary>
        void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            GListViewItem item = m_listView.SelectedItem;
            if (item != null && item.GetType() == typeof(MemoryRow))
            {
                m_buttonRename.Enable = true;
                m_buttonLoad.Enable = true;
                m_buttonDelete.Enable = true;
                m_buttonMove.Enable = true;
            }
        }

        /// <summary>
        /// Each button handler forwards to a protected virtual On method, so a subclass can change
        /// what a click does.
        /// </summary>
        void ButtonSort_Click(object sender, MouseEventArgs e)
        {
            OnSortClicked(e);
        }

        void ButtonRename_Click(object sender, MouseEventArgs e)
        {
            OnRenameClicked(e);
        }

        void ButtonLoad_Click(object sender, MouseEventArgs e)
        {
            OnLoadClicked(e);
        }

        void ButtonDelete_Click(object sender, MouseEventArgs e)
        {
            OnDeleteClicked(e);
        }

        void ButtonMove_Click(object sender, MouseEventArgs e)
        {
            OnMoveClicked(e);
        }

        public event MouseEventHandler SortClicked;
        protected virtual void OnSortClicked(MouseEventArgs e)
        {
            // With no subscriber, the click is ignored.
            if (SortClicked != null)
                SortClicked(this, e);
        }
        public event MouseEventHandler RenameClicked;
        protected virtual void OnRenameClicked(MouseEventArgs e)
        {
            if (RenameClicked != null)
                RenameClicked(this, e);
        }
        public event MouseEventHandler LoadClicked;
        protected virtual void OnLoadClicked(MouseEventArgs e)
        {
            if (LoadClicked != null)
                LoadClicked(this, e);
        }
        public event MouseEventHandler DeleteClicked;
        protected virtual void OnDeleteClicked(MouseEventArgs e)
        {
            if (DeleteClicked != null)
                DeleteClicked(this, e);
        }
        public event MouseEventHandler MoveClicked;
        protected virtual void OnMoveClicked(MouseEventArgs e)
        {
            if (MoveClicked != null)
                MoveClicked(this, e);
        }

        /// <summary>
        /// Reads the program from the layout control of the selected row. It throws when nothing is
        /// selected or when that control is not a MemoryRowLayout, so callers should use it only
        /// after a selection, such as from a row button's event.
        /// </summary>
        public Program SelectedProgram
        {
            get
            {
                return ((MemoryRowLayout)(m_listView.SelectedItem.Control)).Program;
            }
        }
    }
}
