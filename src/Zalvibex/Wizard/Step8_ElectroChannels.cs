/*
 * A wizard page, shown as "8/12", where the user chooses whether channels are copied and, only if
 * copying is on, whether they are synchronized. The constructor sizes the canvas, then builds the
 * title, two toggle rows, a skip button and the navigation in a fixed order. CheckDefault then
 * loads the stored choices from XmlData.SoftwareParams.Par[0]. Next writes both toggle states back
 * through Save before raising NextClicked; Skip raises the same event without saving, and Prev
 * raises PrevClicked. UpdateAllTexts reloads the strings and recenters the toggle block.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;

namespace Zalvibex.Wizard
{
    public class Step8_ElectroChannels : GCanvas, IWizardLayout
    {
        #region Member Variables

        /// <summary>
        /// The owning wizard supplies the button images, the separator line, the previous-step
        /// image and the template used for measuring and refreshing.
        /// </summary>
        private FormWizard m_wizard;

        private GText m_title;

        //vertical layout
        private GVLayout m_vertLayout = new GVLayout();
        /// <summary>
        /// The vertical layout stacks separator, copy row, separator, sync row and separator. Each
        /// horizontal layout holds one label and its toggle.
        /// </summary>
        private GHLayout m_horLayout1 = new GHLayout();
        private GHLayout m_horLayout2 = new GHLayout();

        private GPictureBox m_line;

        private GButton m_makeCopyBtn;
        private GText m_makeCopyTxt;

        private GButton m_syncBtn;
        private GText m_syncTxt;

        private GButton m_skipBtn;
        private GText m_skipTitle;
        private GText m_skipSubTitle;

        private GButton m_nextBtn;
        private GText m_screenInfoTxt;

        private GButton m_prevBtn;

        #endregion

        #region Constructor

        public Step8_ElectroChannels(FormWizard wizard)
        {
            m_wizard = wizard;

            //init layout
            Location = new Point(0, 0);
            // Size must be set before InitializeComponents, because every position below is
            // computed from Width and Height.
            Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);

            //initialize components
            InitializeComponents();
        }

        #endregion

        #region Initialize Methods

        public void InitializeComponents()
        {
            InitializeTitle();
            // The toggle buttons are created before the vertical layout, which adds them to its
            // rows and reads their sizes. CheckDefault runs last because it sets their state.
            InitializeToggleButtons();
            InitializeVertLayout();
            InitializeSkipButton();
            InitializeNavigations();
            CheckDefault();
        }

        public void InitializeTitle()
        {
            m_title = new GText(XmlData.Get_String(31031));
            m_title.AutoSize = false;
            m_title.Width = 250;
            m_title.Height = 30;
            // Centered horizontally: if Width were 800, X would be 400 - 125 = 275.
            m_title.Location = new Point((this.Width / 2) - (m_title.Width / 2), 55);
            m_title.TextAlignment = GContentAlignment.MiddleCenter;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            Add(m_title);
        }

        public void InitializeToggleButtons()
        {
            GButtonStyle copyStyle = new GButtonStyle();
            copyStyle.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Normal);
            copyStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Selected);
            copyStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Disabled);

            m_makeCopyBtn = new GButton(copyStyle);
            m_makeCopyBtn.Click += new MouseEventHandler(ToggleButton_Click);
            m_makeCopyBtn.Enable = true;
            m_makeCopyBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_makeCopyBtn.PushButton = false;

            GButtonStyle syncStyle = new GButtonStyle();
            syncStyle.NormalImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Normal);
            syncStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("ToggleEN", Bitmaps.PictureStates.Selected);
            syncStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("ToggleDI", Bitmaps.PictureStates.Disabled);

            m_syncBtn = new GButton(syncStyle);
            m_syncBtn.Click += new MouseEventHandler(ToggleButton_Click);
            // Sync starts disabled; only CheckDefault, or a click while copy is on, enables it.
            m_syncBtn.Enable = false;
            m_syncBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_syncBtn.PushButton = false;
        }



        public void InitializeVertLayout()
        {
            m_vertLayout.Enable = true;
            m_horLayout1.Enable = true;
            m_horLayout2.Enable = true;

            m_line = new GPictureBox();
            m_line.Image = m_wizard.LineEnabled;

            // The one m_line picture box is added before the rows and after each of them. Its
            // width is set below, once the layout width is known.
            m_vertLayout.Add(m_line);

            m_makeCopyTxt = new GText(XmlData.Get_String(31032));
            m_makeCopyTxt.AutoSize = false;
            m_makeCopyTxt.TextAlignment = GContentAlignment.MiddleLeft;
            m_makeCopyTxt.Font = Globals.FontTextTxt;
            m_makeCopyTxt.ForeColor = Globals.ColorText7;

            m_horLayout1.Add(m_makeCopyTxt);
            m_horLayout1.Add(m_makeCopyBtn);
            // Row height is the toggle height plus 10 pixels, so the button must already exist.
            m_horLayout1.Height = m_makeCopyBtn.Height + 10;

            m_vertLayout.Add(m_horLayout1);
            m_vertLayout.Add(m_line);

            m_syncTxt = new GText(XmlData.Get_String(31033));
            m_syncTxt.AutoSize = false;
            m_syncTxt.TextAlignment = GContentAlignment.MiddleLeft;
            m_syncTxt.Font = Globals.FontTextTxt;
            m_syncTxt.ForeColor = Globals.ColorText7;

            m_horLayout2.Add(m_syncTxt);
            m_horLayout2.Add(m_syncBtn);
            m_horLayout2.Height = m_syncBtn.Height + 10;

            m_vertLayout.Add(m_horLayout2);
            m_vertLayout.Add(m_line);


            // The width comes from the wider label. The block is then centered horizontally with
            // its top at one third of the page height.
            m_vertLayout.Width = GetLargestTextWidth();
            m_vertLayout.Location = new Point((this.Width / 2) - (m_vertLayout.Width / 2), this.Height / 3);
            m_line.Width = m_vertLayout.Width;


            Add(m_vertLayout);
        }

        /// <summary>
        /// Measures both labels with the wizard template's Graphics and gives both the wider width
        /// plus 30, so the two toggles line up in one column. It returns that label width plus the
        /// toggle width of the wider row. For example, widths 180.6 and 150 give labels of 210 each
        /// (the cast truncates 180.6 to 180) and a result of 210 plus the copy toggle width.
        /// </summary>
        public int GetLargestTextWidth()
        {
            Graphics grfx = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            SizeF textSize_1 = grfx.MeasureString(m_makeCopyTxt.Text, m_makeCopyTxt.Font);
            SizeF textSize_2 = grfx.MeasureString(m_syncTxt.Text, m_syncTxt.Font);
            grfx.Dispose();
            if(textSize_1.Width > textSize_2.Width)
            {
                m_makeCopyTxt.Width = (int)textSize_1.Width + 30;
                m_syncTxt.Width = (int)textSize_1.Width + 30;
                return m_makeCopyTxt.Width + m_makeCopyBtn.Width;
            }
            else
            {
                m_makeCopyTxt.Width = (int)textSize_2.Width + 30;
                m_syncTxt.Width = (int)textSize_2.Width + 30;
                return m_syncTxt.Width + m_syncBtn.Width;
            }
        }

        public void InitializeSkipButton()
        {
            GButtonStyle skipStyle = new GButtonStyle();
            skipStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Normal);
            skipStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Selected);
            skipStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Disabled);

            m_skipBtn = new GButton(skipStyle);
            // m_nextBtn is still null here, but the handler reads the field only when clicked. It
            // tells Skip from Next by sender, so Skip never calls Save.
            m_skipBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            m_skipBtn.Enable = true;
            m_skipBtn.PushButton = true;
            m_skipBtn.ImageAttributes = Bitmaps.ImageAttr;
            // Centered horizontally at half the page height. The skip texts below are positioned
            // from its Bottom, so the button is placed first.
            m_skipBtn.Location = new Point((this.Width / 2) - (m_skipBtn.Width / 2), this.Height / 2);
            Add(m_skipBtn);

            m_skipTitle = new GText(XmlData.Get_String((int)TextIndex.SKIP_TXT));
            m_skipTitle.Width = 50;
            m_skipTitle.Height = 20;
            m_skipTitle.AutoSize = false;
            m_skipTitle.TextAlignment = GContentAlignment.BottomCenter;
            m_skipTitle.Font = Globals.FontTextBoldTxt;
            m_skipTitle.ForeColor = Globals.ColorText7;
            // Starts 20 pixels above the button's bottom edge, overlapping it; the subtitle
            // follows directly below this text.
            m_skipTitle.Location = new Point((this.Width / 2) - (m_skipTitle.Width / 2), m_skipBtn.Bottom - 20);
            Add(m_skipTitle);

            m_skipSubTitle = new GText(XmlData.Get_String(31035));
            m_skipSubTitle.Width = 50;
            m_skipSubTitle.Height = 20;
            m_skipSubTitle.AutoSize = false;
            m_skipSubTitle.TextAlignment = GContentAlignment.BottomCenter;
            m_skipSubTitle.Font = Globals.FontListItalicTxt;
            m_skipSubTitle.ForeColor = Globals.ColorText7;
            m_skipSubTitle.Location = new Point((this.Width / 2) - (m_skipSubTitle.Width / 2), m_skipTitle.Bottom);
            Add(m_skipSubTitle);
        }

        public void InitializeNavigations()
        {
            GButtonStyle nextStyle = new GButtonStyle();
            nextStyle.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            nextStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            nextStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);


            m_nextBtn = new GButton(nextStyle);
            // Next sits 5 pixels right of center and Prev 5 pixels left of it, at the same Y, so
            // the pair is centered with a 10-pixel gap.
            m_nextBtn.Location = new Point((this.Width / 2) + 5, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.MarginLeft = 5;
            m_nextBtn.PushButton = true;
            m_nextBtn.Enable = true;
            m_nextBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            Add(m_nextBtn);

            GButtonStyle prevStyle = new GButtonStyle();
            prevStyle.NormalImage = m_wizard.PrevStepButton;
            prevStyle.ClickedImage = m_wizard.PrevStepButton;
            prevStyle.DisabledImage = m_wizard.PrevStepButton;

            m_prevBtn = new GButton(prevStyle);
            m_prevBtn.Location = new Point((this.Width / 2) - m_prevBtn.Width - 5, m_nextBtn.Y);
            m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_prevBtn.MarginRight = 5;
            m_prevBtn.PushButton = true;
            m_prevBtn.Enable = true;
            m_prevBtn.Click += new MouseEventHandler(m_prevBtn_Click);
            Add(m_prevBtn);

            // A fixed step indicator with the Next button's width, centered on the page 20 pixels
            // below the buttons.
            m_screenInfoTxt = new GText("8/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            m_screenInfoTxt.Location = new Point((this.Width / 2) - (m_nextBtn.Width / 2), m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            Add(m_screenInfoTxt);
        }

        public void CheckDefault()
        {
            // Only a stored true for copying changes the toggles. Otherwise copy keeps its initial
            // state and sync stays disabled, whatever Sync_Channels holds.
            bool copyChannels = XmlData.SoftwareParams.Par[0].Copy_Channels;
            if(copyChannels)
            {
                m_makeCopyBtn.State = true;
                m_syncBtn.Enable = true;
                m_syncBtn.State = XmlData.SoftwareParams.Par[0].Sync_Channels;
            }
        }

        public void Save()
        {
            // Stores both states in the first parameter set; only the Next path calls this, not
            // Skip or Prev.
            XmlData.SoftwareParams.Par[0].Copy_Channels = m_makeCopyBtn.State;
            XmlData.SoftwareParams.Par[0].Sync_Channels = m_syncBtn.State;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Shared by both toggles. Turning copy off also clears and disables sync, so sync cannot
        /// be left on alone; turning copy on only enables sync without setting it. The template is
        /// then refreshed to show the change.
        /// </summary>
        void ToggleButton_Click(object sender, MouseEventArgs e)
        {
            if(m_makeCopyBtn.State)
            {
                m_syncBtn.Enable = true;
            }
            else
            {
                m_syncBtn.State = false;
                m_syncBtn.Enable = false;
            }
            
            m_wizard.GeneralTemplate.Refresh();
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            OnPrevClicked(e);
        }

        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            // Skip and Next share this handler, and only Next saves, so skipping advances without
            // changing the stored settings.
            GButton btn = (GButton)sender;

            if (btn.Equals(m_nextBtn))
            {
                Save();
            }

            OnNextClicked(e);
        }

        #endregion

        #region Event Handlers

        public event MouseEventHandler PrevClicked;

        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            // With no subscriber the click has no effect; the same holds for NextClicked.
            if (PrevClicked != null)
            {
                PrevClicked(this, e);
            }
        }

        public event MouseEventHandler NextClicked;

        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            if (NextClicked != null)
            {
                NextClicked(this, e);
            }
        }

        #endregion

        #region UpdateTexts

        /// <summary>
        /// Called after the text source changes. Label lengths change with it, so the widths are
        /// measured again and the block is recentered. The title and skip texts keep their fixed
        /// sizes and positions.
        /// </summary>
        public void UpdateAllTexts()
        {
            m_title.Text = XmlData.Get_String(31031);

            m_makeCopyTxt.Text = XmlData.Get_String(31032);

            m_syncTxt.Text = XmlData.Get_String(31033);

            m_skipTitle.Text = XmlData.Get_String((int)TextIndex.SKIP_TXT);

            m_skipSubTitle.Text = XmlData.Get_String(31035);

            m_vertLayout.Width = GetLargestTextWidth();
            m_vertLayout.Location = new Point((this.Width / 2) - (m_vertLayout.Width / 2), this.Height / 3);
            m_line.Width = m_vertLayout.Width;
        }

        #endregion
    }
}
