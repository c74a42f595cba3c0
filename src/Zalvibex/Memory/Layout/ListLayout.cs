/*
 * Shows the stored programs of one custom program type in a scrolling list, with a row of action
 * buttons below it. There are two modes: save mode lists every numbered slot in the type's ID
 * range, and load mode lists only the existing entries of that type. Load sets the range from the
 * type and fills the list through Reload, which reads the mode flag, so ShowSaveState or
 * ShowLoadState must run before Load or Reload for that mode to apply. Changes in selection enable
 * or disable the rename, load, delete and move buttons. Every button click is passed on as a
 * public event for the owner to act on.
 */
using System;
using System.Data;
using GLib.UI;
using GLib.UI.Layout;
using System.Drawing;
using System.Windows.Forms;
using Zalvibex.Datafiles;
using static Zalvibex.XmlData;

namespace Zalvibex.Memory.Layout
{
	/// <summary>
	/// A canvas that owns one list view, its vertical slider and five buttons, all placed relative
	/// to Globals.WorkScreenSize.
	/// </summary>
	public class ListLayout : GCanvas
	{
		#region Members

		/// <summary>
		/// Only the sort button is not set as a push button; its State picks the sort column in
		/// load mode.
		/// </summary>
		private GButton m_renameBtn,
                        m_loadBtn,
                        m_deleteBtn,
                        m_moveBtn,
                        m_sortBtn;
        /// <summary>
        /// This instance is replaced by a new one in initListView before anything is attached to
        /// it.
        /// </summary>
        private GListView m_listView = new GListView();
        /// <summary>
        /// Stays null until Load is called; Reload does nothing while it is null.
        /// </summary>
        private Programs m_programs;
        /// <summary>
        /// Decides the slot range, which rows load mode shows, and whether the move button is shown
        /// and enabled.
        /// </summary>
        private CustomProgramTypes m_programType;
        private bool m_saveMode;

        /// <summary>
        /// Inclusive ID bounds used by save mode; the defaults equal the OwnProgram/Favourites
        /// range that Load sets.
        /// </summary>
        private int m_prgNumMin = 1000, m_prgNumMax = 1500;

        /// <summary>
        /// Passed to Program.IsLoadable to decide whether the load button may be enabled.
        /// </summary>
        private Channel m_thisChannel;

        #endregion

        #region Construction, Destruction

        /// <summary>
        /// The sort button must exist before any Reload, because load mode reads m_sortBtn.State;
        /// every button except sort starts disabled until a row is selected.
        /// </summary>
        public ListLayout(Channel ThisChannel)
		{
			m_thisChannel = ThisChannel;
			
			this.Location = new Point(Globals.Level2_Pos.X, Globals.Level2_Pos.Y);
			this.Width  = Globals.WorkScreenSize.Width + 44;
			this.Height = Globals.WorkScreenSize.Height;

			initListView();
			initRenameBtn();
			initLoadBtn();
			initDeleteBtn();
			initSortBtn();
			initMoveBtn();
		}

		/// <summary>
		/// The list keeps 50 pixels free at the bottom for the button row at Height - 40; the
		/// slider sits at x = list width, is sized to the list height, and is attached through
		/// SliderControl so it scrolls the list.
		/// </summary>
		private void initListView()
		{
			m_listView = new GListView();
			m_listView.Location	= new Point(5, 10);
			m_listView.Size		= new Size(Globals.WorkScreenSize.Width, Globals.WorkScreenSize.Height - 50);
            m_listView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
			m_listView.Visible	= true;

			Add(m_listView);


			GSliderStyle GSliderStyle = new GSliderStyle();
			GSliderStyle.Background = Bitmaps.SliderBackground;
			GSliderStyle.Slider		= Bitmaps.Button_Slider;
			GSliderStyle.DownButton = Bitmaps.SliderDownButton;
			GSliderStyle.UpButton	= Bitmaps.SliderUpButton;

			GVSlider VSlider = new GVSlider(GSliderStyle);
			VSlider.Step = 5;
			VSlider.Size	= new Size(GSliderStyle.Background.Width, Globals.WorkScreenSize.Height);
			VSlider.Location= new Point(m_listView.Width, 10);
			VSlider.SetHeight(m_listView.Height);

			m_listView.SliderControl = VSlider;

			Add(VSlider);
		}

		private void initRenameBtn()
		{
			GButtonStyle buttonStyle = new GButtonStyle();
			buttonStyle.NormalImage   = Bitmaps.MemoryPicDb.GetImage("IconEdit", Bitmaps.PictureStates.Normal);
			buttonStyle.ClickedImage  = Bitmaps.MemoryPicDb.GetImage("IconEdit", Bitmaps.PictureStates.Selected);
			buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconEdit", Bitmaps.PictureStates.Disabled);

			m_renameBtn = new GButton(buttonStyle);
			m_renameBtn.Location		= new Point(80, Globals.WorkScreenSize.Height - 40);
			m_renameBtn.ImageAttributes = Bitmaps.ImageAttr;
			m_renameBtn.PushButton = true;
			m_renameBtn.Enable = false;
			m_renameBtn.Click += new MouseEventHandler(renameBtn_Click);

			Add(m_renameBtn);
		}

		private void initLoadBtn()
		{
			GButtonStyle buttonStyle = new GButtonStyle();
			buttonStyle.NormalImage   = Bitmaps.MemoryPicDb.GetImage("IconLoad", Bitmaps.PictureStates.Normal);
			buttonStyle.ClickedImage  = Bitmaps.MemoryPicDb.GetImage("IconLoad", Bitmaps.PictureStates.Selected);
			buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconLoad", Bitmaps.PictureStates.Disabled);

			m_loadBtn = new GButton(buttonStyle);
			m_loadBtn.Location		   = new Point(270, Globals.WorkScreenSize.Height - 40);
			m_loadBtn.ImageAttributes   = Bitmaps.ImageAttr;
			m_loadBtn.PushButton = true;
			m_loadBtn.Enable = false;
			m_loadBtn.Click += new MouseEventHandler(loadBtn_Click);

			Add(m_loadBtn);
		}

		private void initDeleteBtn()
		{
			GButtonStyle buttonStyle = new GButtonStyle();
			buttonStyle.NormalImage   = Bitmaps.MemoryPicDb.GetImage("IconDelete", Bitmaps.PictureStates.Normal);
			buttonStyle.ClickedImage  = Bitmaps.MemoryPicDb.GetImage("IconDelete", Bitmaps.PictureStates.Selected);
			buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconDelete", Bitmaps.PictureStates.Disabled);

			m_deleteBtn = new GButton(buttonStyle);
			m_deleteBtn.Location		 = new Point(340, Globals.WorkScreenSize.Height - 40);
			m_deleteBtn.ImageAttributes = Bitmaps.ImageAttr;
			m_deleteBtn.PushButton = true;
			m_deleteBtn.Enable = false;
			m_deleteBtn.Click += new MouseEventHandler(deleteBtn_Click);

			Add(m_deleteBtn);
		}

		private void initSortBtn()
		{
			GButtonStyle buttonStyle = new GButtonStyle();
			buttonStyle.NormalImage   = Bitmaps.MemoryPicDb.GetImage("IconSortAZ", Bitmaps.PictureStates.Normal);
            buttonStyle.ClickedImage  = Bitmaps.MemoryPicDb.GetImage("IconSort12", Bitmaps.PictureStates.Normal);
			buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconSortAz", Bitmaps.PictureStates.Disabled);

			m_sortBtn = new GButton(buttonStyle);
			m_sortBtn.Location		  = new Point(10, Globals.WorkScreenSize.Height - 40);
			m_sortBtn.ImageAttributes = Bitmaps.ImageAttr;
			m_sortBtn.Enable = true;
			m_sortBtn.Click += new MouseEventHandler(sortBtn_Click);

			Add(m_sortBtn);
		}

		private void initMoveBtn()
		{
			GButtonStyle buttonStyle = new GButtonStyle();
			buttonStyle.NormalImage   = Bitmaps.MemoryPicDb.GetImage("IconMove", Bitmaps.PictureStates.Normal);
			buttonStyle.ClickedImage  = Bitmaps.MemoryPicDb.GetImage("IconMove", Bitmaps.PictureStates.Selected);
			buttonStyle.DisabledImage = Bitmaps.MemoryPicDb.GetImage("IconMove", Bitmaps.PictureStates.Disabled);

			m_moveBtn = new GButton(buttonStyle);
			m_moveBtn.Location		  = new Point(410, Globals.WorkScreenSize.Height - 40);
			m_moveBtn.ImageAttributes = Bitmaps.ImageAttr;
			m_moveBtn.PushButton = true;
			m_moveBtn.Enable = false;
			m_moveBtn.Click +=new MouseEventHandler(moveBtn_Click);

			Add(m_moveBtn);
		}

        #endregion


        #region Methods

        public void Add(MemoryRow row)
        {
            m_listView.Add(row);
        }

        /// <summary>
        /// Sets the source and type, then the ID range: for example, Sequential gives 1501 to 1600,
        /// which is 100 slots in save mode. A type the switch does not list keeps the previous
        /// range. In load mode the buttons are hidden and shown again so the move button's
        /// visibility fits the new type; in save mode they stay hidden.
        /// </summary>
        public void Load(Programs programs, CustomProgramTypes type)
        {
            m_programs    = programs;
            m_programType = type;

            switch (type)
            {
                case CustomProgramTypes.OwnProgram:
                case CustomProgramTypes.Favourites:
                    m_prgNumMin = 1000;
                    m_prgNumMax = 1500;
                    break;
                case CustomProgramTypes.Sequential:
                    m_prgNumMin = 1501;
                    m_prgNumMax = 1600;
                    break;
                case CustomProgramTypes.Shared:
                    m_prgNumMin = 1701;
                    m_prgNumMax = 1750;
                    break;
                case CustomProgramTypes.Diagnostics:
                    m_prgNumMin = 1800;
                    m_prgNumMax = 1999;
                    break;
            }

            Reload();

            if (!m_saveMode)
            {
                HideButtons();
                ShowButtons();
            }
        }

        /// <summary>
        /// Rebuilds every row from m_programs, so any earlier rows and their click handlers are
        /// dropped by Clear first.
        /// </summary>
        public void Reload()
        {
            if (m_programs == null) return;

            Clear();

            if (m_saveMode)
            {
                // Save mode shows all slots of the range. The first empty slot will
                // be automatically selected.
                bool emptySlotFound = false;

                // Both bounds are inclusive. An ID found in the table becomes a row for that
                // program; a missing ID becomes an empty slot row built from the number and the
                // type.
                for(int i=m_prgNumMin; i<=m_prgNumMax; i++)
                {
                    Programs.ProgramRow row = m_programs.Program.FindByID(i);
                    if (row != null)
                    {
                        MemoryRow memRow = new MemoryRow(new Program(row), false);
                        memRow.Control.Click += new MouseEventHandler(ListView_ItemClicked);

                        Add(memRow);
                    }
                    else
                    {
                        MemoryRow memRow = new MemoryRow(i, m_programType, false);
                        memRow.Control.Click +=new MouseEventHandler(ListView_ItemClicked);
                        
                        Add(memRow);

                        if (!emptySlotFound)
                        {
                            emptySlotFound = true;
                            // The row just added is the last item, so Count - 1 is its index; only
                            // the first empty slot is selected.
                            m_listView.SelectedIndex = m_listView.Items.Count - 1;
                        }
                    }
                }

                if (emptySlotFound)
                {
                    // Scrolls so the selected slot has up to three rows above it. Selected index
                    // 10 gives scroll 7; index 2 gives scroll 0.
                    if (m_listView.SelectedIndex > 3)
                        m_listView.ScrollIndex = m_listView.SelectedIndex - 3;
                    else
                        m_listView.ScrollIndex = 0;
                }
            }
            else
            {
                // The view gives the table's rows in name order when the sort button's State is
                // true, otherwise in ID order.
                DataView view = new DataView(m_programs.Program);

                if (m_sortBtn.State)
                {
                    view.Sort = m_programs.Program.CustomProgramNameColumn.ColumnName + " ASC";
                }
                else
                {
                    view.Sort = m_programs.Program.IDColumn.ColumnName + " ASC";
                }

                // Load mode only shows the entries of the selected list

                for (int i=0; i<m_programs.Program.Count; i++)
                {
                    // Walks every row of the table in view order and looks each one up again by
                    // its ID. Only rows whose CustomProgramType string equals the enum name of the
                    // current type are added, so the list can be shorter than the table.
                    Programs.ProgramRow row = m_programs.Program.FindByID(Convert.ToInt32(view[i]["ID"]));
                    if ((row != null) && (row.CustomProgramType == m_programType.ToString()))
                    {
                        MemoryRow memRow = new MemoryRow(new Program(row), false);
                        memRow.Control.Click += new MouseEventHandler(ListView_ItemClicked);

                        Add(memRow);
                    }
                }
            }

            // Sort has an empty body, so this call changes nothing.
            Sort();
        }

        public void Sort()
        {
        }


        /// <summary>
        /// Passes on the row control as sender, not this layout, so subscribers can tell which row
        /// was clicked.
        /// </summary>
        private void ListView_ItemClicked(object sender, MouseEventArgs e)
        {
            OnListViewItemClicked(sender, e);
        }

        /// <summary>
        /// An index of -1 means no selection; the buttons follow the selection before subscribers
        /// are told.
        /// </summary>
        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_listView.SelectedIndex != -1)
                EnableButtons();
            else
                DisableButtons();

            OnSelectedIndexChanged(e);
        }

        private void renameBtn_Click(object sender, EventArgs e)
        {
            OnRenameBtnClick(e);
        }

        private void loadBtn_Click(object sender, EventArgs e)
        {
            OnLoadBtnClick(e);
        }

        private void deleteBtn_Click(object sender, EventArgs e)
        {
            OnDeleteBtnClick(e);
        }

        /// <summary>
        /// Buttons are disabled first because Reload rebuilds every row in the new order, and the
        /// owner is notified only after the list is rebuilt.
        /// </summary>
        private void sortBtn_Click(object sender, EventArgs e)
        {
            DisableButtons();
            Sort();
            Reload();
            OnSortBtnClick(e);
        }

        private void moveBtn_Click(object sender, EventArgs e)
        {
            OnMoveBtnClick(e);
        }

        public void Clear()
        {
            m_listView.Clear();
        }

        /// <summary>
        /// Does not rebuild the list; a later Load or Reload is needed to show load-mode rows. The
        /// buttons are visible but disabled until a row is selected.
        /// </summary>
        public void ShowLoadState()
        {
            m_saveMode = false;

            m_listView.SelectedIndex = -1;
            DisableButtons();
            ShowButtons();

            Visible = true;
        }

        /// <summary>
        /// Hides all five buttons, including sort, so the list serves only to pick a slot. The flag
        /// takes effect at the next Load or Reload.
        /// </summary>
        public void ShowSaveState()
        {
            m_saveMode = true;
            m_listView.SelectedIndex = -1;
            HideButtons();

            Visible = true;
        }

        /// <summary>
        /// Leaves the buttons visible and disabled, as in load state, but does not change
        /// m_saveMode.
        /// </summary>
        public void Hide()
        {
            m_listView.SelectedIndex = -1;
            DisableButtons();
            ShowButtons();

            Visible = false;
        }

        /// <summary>
        /// The move button is enabled only for OwnProgram and Favourites; other types leave it as
        /// it was, and ShowButtons hides it for Sequential and Shared.
        /// </summary>
        private void EnableButtons()
        {
            m_renameBtn.Enable = true;
            m_loadBtn.Enable   = true;
            m_deleteBtn.Enable = true;
            

            switch (m_programType)
            {
                case CustomProgramTypes.OwnProgram:
                case CustomProgramTypes.Favourites:
                    m_moveBtn.Enable = true;
                    break;

                case CustomProgramTypes.Sequential:
                    break;

                case CustomProgramTypes.Shared:
                    break;

                default:
                    break;
            }

            // The load button is then narrowed to whether the selected program can be loaded on
            // this channel, even though it was just set to true.
            if (this.m_listView.SelectedIndex != -1 && this.SelectedProgram != null)
            {
                this.m_loadBtn.Enable = SelectedProgram.IsLoadable(m_thisChannel);
            }
        }

        /// <summary>
        /// Mirrors EnableButtons: the move button is disabled only for OwnProgram and Favourites
        /// and is left alone otherwise.
        /// </summary>
        private void DisableButtons()
        {
            m_renameBtn.Enable = false;
            m_loadBtn.Enable   = false;
            m_deleteBtn.Enable = false;

            switch (m_programType)
            {
                case CustomProgramTypes.OwnProgram:
                case CustomProgramTypes.Favourites:
                    m_moveBtn.Enable = false;
                    break;

                case CustomProgramTypes.Sequential:
                    break;

                case CustomProgramTypes.Shared:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// For types not in the switch, the move button keeps whatever visibility it had before.
        /// </summary>
        private void ShowButtons()
        {
            m_sortBtn.Visible   = true;
            m_renameBtn.Visible = true;
            m_loadBtn.Visible   = true;
            m_deleteBtn.Visible = true;

            switch (m_programType)
            {
                case CustomProgramTypes.OwnProgram:
                case CustomProgramTypes.Favourites:
                    m_moveBtn.Visible = true;
                    break;

                case CustomProgramTypes.Sequential:
                    m_moveBtn.Visible = false;
                    break;

                case CustomProgramTypes.Shared:
                    m_moveBtn.Visible = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike ShowButtons, this hides the move button for every type.
        /// </summary>
        private void HideButtons()
        {
            m_sortBtn.Visible   = false;
            m_renameBtn.Visible = false;
            m_loadBtn.Visible   = false;
            m_deleteBtn.Visible = false;
            m_moveBtn.Visible   = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Each On method checks for subscribers first, so raising an event with no handlers does
        /// nothing.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if(SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }
        
        public event MouseEventHandler ListViewItemClicked;
        /// <summary>
        /// Forwards the sender it receives, which is the clicked row's control from
        /// ListView_ItemClicked.
        /// </summary>
        protected virtual void OnListViewItemClicked(object sender, MouseEventArgs e)
        {
            if(ListViewItemClicked != null)
                ListViewItemClicked(sender, e);
        }

        public event EventHandler SortClicked;
        protected virtual void OnSortBtnClick(EventArgs e)
        {
            if(SortClicked != null)
                SortClicked(this, e);
        }

        public event EventHandler RenameClicked;
        protected virtual void OnRenameBtnClick(EventArgs e)
        {
            if(RenameClicked != null)
                RenameClicked(this, e);
        }

        public event EventHandler LoadClicked;
        protected virtual void OnLoadBtnClick(EventArgs e)
        {
            if(LoadClicked != null)
                LoadClicked(this, e);
        }

        public event EventHandler DeleteClicked;
        protected virtual void OnDeleteBtnClick(EventArgs e)
        {
            if(DeleteClicked != null)
                DeleteClicked(this, e);
        }

        public event EventHandler MoveClicked;
        protected virtual void OnMoveBtnClick(EventArgs e)
        {
            if(MoveClicked != null)
                MoveClicked(this, e);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Only calls the base implementation.
        /// </summary>
        public override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged (e);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Casts the selected item's control to MemoryRowLayout and returns its Program.
        /// EnableButtons reads it only after checking that SelectedIndex is not -1.
        /// </summary>
        public Program SelectedProgram
        {
            get { return ((MemoryRowLayout)m_listView.SelectedItem.Control).Program; }
        }

        /// <summary>
        /// Returns null when no item is selected.
        /// </summary>
        public MemoryRowLayout SelectedRow
        {
            get
            {
                if(m_listView.SelectedItem == null)
                    return null;

                return ((MemoryRowLayout)m_listView.SelectedItem.Control);
            }
        }

        public int SelectedIndex
        {
            get { return m_listView.SelectedIndex; }
        }

        /// <summary>
        /// Exposes the delete and load buttons so the owner can read or change their state
        /// directly.
        /// </summary>
        public GButton DeleteButton
        {
            get { return m_deleteBtn; }
        }
        public GButton LoadButton
        {
            get { return m_loadBtn; }
        }

        #endregion
    }
}
