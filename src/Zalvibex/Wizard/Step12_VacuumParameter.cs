/*
 * Builds the last wizard page, where the user chooses between a traditional look and a dashboard
 * look. The constructor lays out the title, the two look buttons with their captions, a skip
 * button, the previous and next buttons and a step counter. CheckDefault then preselects the
 * choice stored in SoftwareParams.Par[0].Vaco_Dashboard. Clicks on the look buttons change only
 * m_dashboardLook and the highlighting. Save writes the choice back and runs only when Next is
 * pressed; Skip and Next both raise NextClicked, and Previous raises PrevClicked.
 */
using System;
using System.Windows.Forms.VisualStyles;
using GLib.UI.Layout;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using SpecialParametersUtil;


namespace Zalvibex.Wizard
{
    /// <summary>
    /// A wizard step drawn on a GCanvas; each control is placed relative to the canvas Width and
    /// Height, then added with Add.
    /// </summary>
    public class Step12_VacuumParameter : GCanvas, IWizardLayout
    {
        /// <summary>
        /// Owner wizard, supplying the button images, the previous-step image and the
        /// GeneralTemplate that is measured against and refreshed.
        /// </summary>
        private FormWizard m_wizard;

        private GText m_title;
        private GButton m_tradLookBtn;
        private GText m_tradLookTxt;
        private GButton m_dashbLookBtn;
        private GText m_dashbLookTxt;

        private GButton m_skipBtn;
        private GText m_skipTitle;
        private GText m_skipSubTitle;

        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;

        /// <summary>
        /// Pending selection, where true means the dashboard look; it reaches the stored parameters
        /// only through Save.
        /// </summary>
        private bool m_dashboardLook;

        public Step12_VacuumParameter(FormWizard wizard)
        {
            //Initializing
            this.m_wizard = wizard;

            //GLib 
            this.Location = new Point(0, 0);
            // Size has to be set before InitializeComponents, because every position below is
            // computed from Width and Height.
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);

            InitializeComponents();
        }

        public void InitializeComponents()
        {
            InitializeTitle();
            InitializeLooks();
            InitializeSkipButton();
            InitializeNavigations();

            // CheckDefault has to come last, because it calls MenuItem_Click, which uses both look
            // buttons and their captions; run any earlier, it would reach fields that are still
            // null.
            CheckDefault();
        }

        public void InitializeTitle()
        {
            m_title = new GText(XmlData.Get_String(31051));    // Look to the selection
            m_title.AutoSize = false;
            m_title.Width = 350;
            m_title.Height = 30;
            // Centres the 350-pixel box; on an 800-pixel-wide canvas, x = 400 - 175 = 225.
            m_title.Location = new System.Drawing.Point((this.Width / 2) - (m_title.Width / 2), 55);
            m_title.TextAlignment = GContentAlignment.TopCenter;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            Add(m_title);
        }

        public void InitializeLooks()
        {
            GButtonStyle ButtonStyle = new GButtonStyle();

            ButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("VacoTrad", Bitmaps.PictureStates.Normal);
            ButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("VacoTrad", Bitmaps.PictureStates.Selected);
            ButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("VacoTrad", Bitmaps.PictureStates.Disabled);
            m_tradLookBtn = new GButton(ButtonStyle);
            // The traditional button ends 20 pixels left of centre and the dashboard button starts
            // 20 pixels right of it, so the pair sits symmetrically a quarter of the way down.
            m_tradLookBtn.Location = new System.Drawing.Point((this.Width / 2) - m_tradLookBtn.Width - 20, (this.Height / 4));
            m_tradLookBtn.Enable = true;
            // Traditional is preselected, matching its caption starting white while the dashboard
            // caption starts in the normal colour.
            m_tradLookBtn.State = true;             // Default selection
            m_tradLookBtn.PushButton = false;
            m_tradLookBtn.Click += new MouseEventHandler(MenuItem_Click);

            Add(m_tradLookBtn);

            m_tradLookTxt = new GText(XmlData.Get_String(31052));   // Traditional mode description
            m_tradLookTxt.Width = m_tradLookBtn.Width;
            // The caption is laid over the lower 30 pixels of its button rather than placed
            // beneath it.
            m_tradLookTxt.Location = new Point(m_tradLookBtn.X, m_tradLookBtn.Bottom - 30);
            m_tradLookTxt.AutoSize = false;
            m_tradLookTxt.TextAlignment = GContentAlignment.MiddleLeft;
            m_tradLookTxt.Font = Globals.FontTextTxt;
            m_tradLookTxt.ForeColor = Color.White;
            Add(m_tradLookTxt);

            ButtonStyle = new GButtonStyle();

            ButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("VacoDash", Bitmaps.PictureStates.Normal);
            ButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("VacoDash", Bitmaps.PictureStates.Selected);
            ButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("VacoDash", Bitmaps.PictureStates.Disabled);
            m_dashbLookBtn = new GButton(ButtonStyle);
            m_dashbLookBtn.Location = new System.Drawing.Point((this.Width / 2) + 20, m_tradLookBtn.Y);
            m_dashbLookBtn.Enable = true;
            m_dashbLookBtn.PushButton = false;
            m_dashbLookBtn.Click += new MouseEventHandler(MenuItem_Click);

            Add(m_dashbLookBtn);

            m_dashbLookTxt = new GText(XmlData.Get_String(31053));  // Dashboard mode description
            m_dashbLookTxt.Width = m_dashbLookBtn.Width;
            m_dashbLookTxt.Location = new Point(m_dashbLookBtn.X, m_tradLookTxt.Y);
            m_dashbLookTxt.AutoSize = false;
            m_dashbLookTxt.TextAlignment = GContentAlignment.MiddleLeft;
            m_dashbLookTxt.Font = Globals.FontTextTxt;
            m_dashbLookTxt.ForeColor = Globals.ColorText7;
            Add(m_dashbLookTxt);
        }

        /// <summary>
        /// Estimates wrapped text height by dividing the measured width plus a 30-pixel margin by
        /// the box width to count lines. For example, width 370 in a 200-pixel box gives (370 + 30)
        /// / 200 = 2, plus one makes 3 lines times the line height; an exact multiple still adds
        /// one line.
        /// </summary>
        public int GetTextHeight(GText text)
        {
            // Measuring needs a Graphics object, so one is taken from the template image and
            // disposed right after use.
            Graphics graphic = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            SizeF size = graphic.MeasureString(text.Text, text.Font);
            graphic.Dispose();

            if (size.Width + 30 > text.Width)
            {
                int numLine = (int)((size.Width + 30) / text.Width) + 1;

                return (int)(size.Height * numLine);
            }

            return (int)size.Height;
        }

        public void InitializeSkipButton()
        {
            #region Button
            GButtonStyle ButtonStyle = new GButtonStyle();

            ButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Normal);
            ButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Selected);
            ButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Disabled);
            m_skipBtn = new GButton(ButtonStyle);
            // Skip shares the Next handler; since the sender is not m_nextBtn, Save is skipped and
            // the page advances without storing the selection.
            m_skipBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            m_skipBtn.Enable = true;
            m_skipBtn.PushButton = true;
            m_skipBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_skipBtn.Location = new System.Drawing.Point((this.Width / 2) - m_skipBtn.Width / 2, (this.Height / 2) );
            Add(m_skipBtn);
            #endregion

            m_skipTitle = new GText(XmlData.Get_String((int)TextIndex.SKIP_TXT));
            m_skipTitle.Width = 50;
            m_skipTitle.Height = 20;
            m_skipTitle.AutoSize = false;
            m_skipTitle.TextAlignment = GContentAlignment.MiddleLeft;
            m_skipTitle.Font = Globals.FontTextBoldTxt;
            m_skipTitle.ForeColor = Globals.ColorText7;
            // The 50-pixel title is centred and overlaps the bottom 20 pixels of the skip button,
            // with the subtitle placed directly under it.
            m_skipTitle.Location = new System.Drawing.Point((this.Width / 2) - m_skipTitle.Width / 2, m_skipBtn.Bottom - 20);
            Add(m_skipTitle);

            m_skipSubTitle = new GText(XmlData.Get_String(31060));
            m_skipSubTitle.Width = 50;
            m_skipSubTitle.Height = 20;
            m_skipSubTitle.AutoSize = false;
            m_skipSubTitle.TextAlignment = GContentAlignment.MiddleLeft;
            m_skipSubTitle.Font = Globals.FontListItalicTxt;
            m_skipSubTitle.ForeColor = Globals.ColorText7;
            m_skipSubTitle.Location = new System.Drawing.Point((this.Width / 2) - m_skipSubTitle.Width / 2, m_skipTitle.Bottom);
            Add(m_skipSubTitle);
        }

        public void InitializeNavigations()
        {
            #region NextButton
            GButtonStyle ButtonStyle = new GButtonStyle();

            ButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            ButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            ButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(ButtonStyle);
            // Next starts 5 pixels right of centre at a fixed y of 480; Previous mirrors it 5
            // pixels left of centre on the same row.
            m_nextBtn.Location = new System.Drawing.Point((this.Width / 2) + 5, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.MarginLeft = 5;
            m_nextBtn.PushButton = true;
            m_nextBtn.Enable = true;
            m_nextBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            Add(m_nextBtn);
            #endregion

            #region PrevButton
            ButtonStyle = new GButtonStyle();

            // The same image serves all three states, so Previous looks unchanged when clicked or
            // disabled.
            ButtonStyle.NormalImage = m_wizard.PrevStepButton;
            ButtonStyle.ClickedImage = m_wizard.PrevStepButton;
            ButtonStyle.DisabledImage = m_wizard.PrevStepButton;
            m_prevBtn = new GButton(ButtonStyle);
            m_prevBtn.Location = new System.Drawing.Point((this.Width / 2) - m_prevBtn.Width - 5, m_nextBtn.Y);
            m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_prevBtn.MarginRight = 5;
            m_prevBtn.PushButton = true;
            m_prevBtn.Enable = true;
            m_prevBtn.Click += new MouseEventHandler(m_prevBtn_Click);
            Add(m_prevBtn);
            #endregion

            // The step counter is a fixed literal, and UpdateAllTexts does not refresh it.
            m_screenInfoTxt = new GText("12/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            // Centred using the next button's width and placed 20 pixels below that button.
            m_screenInfoTxt.Location = new System.Drawing.Point((this.Width / 2) - m_nextBtn.Width / 2, m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.TopCenter;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            Add(m_screenInfoTxt);
        }

        public void CheckDefault()
        {
            // Loads the stored choice into the pending flag first; when it is false nothing more
            // happens and the traditional preselection stays.
            m_dashboardLook = XmlData.SoftwareParams.Par[0].Vaco_Dashboard;

            if (m_dashboardLook)
            {
                // Reuses the click handler with null event args to switch both buttons, both
                // captions and the flag to the dashboard look.
                MenuItem_Click(m_dashbLookBtn, null);
            }
        }

        public void Save()
        {
            XmlData.SoftwareParams.Par[0].Vaco_Dashboard = m_dashboardLook;
        }

        /// <summary>
        /// The first caption turns white to mark the selected look, and the second gets the normal
        /// text colour.
        /// </summary>
        private void InvertTextColors(GText textToInvert, GText textToHold)
        {
            textToInvert.ForeColor = Color.White;
            textToHold.ForeColor = Globals.ColorText7;
        }

        private void MenuItem_Click(object sender, MouseEventArgs e)
        {
            GButton btn = (GButton)sender;

            // Any sender other than the traditional button is treated as the dashboard button.
            if (btn.Equals(m_tradLookBtn))
            {
                m_dashbLookBtn.State = false;
                InvertTextColors(m_tradLookTxt, m_dashbLookTxt);
                m_dashboardLook = false;
            }
            else
            {
                m_tradLookBtn.State = false;
                InvertTextColors(m_dashbLookTxt, m_tradLookTxt);
                m_dashboardLook = true;
            }

            // Set after the other button is cleared, so exactly one look stays pushed; the
            // template refresh then redraws the change.
            btn.State = true;  // Pushes the selected menu item.
            m_wizard.GeneralTemplate.Refresh();
        }

        #region Gui_EventHandlers
        public event MouseEventHandler PrevClicked;
        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            // Raised with this step as sender, and only when a handler is attached.
            if (this.PrevClicked != null)
                this.PrevClicked(this, e);
        }

        public event MouseEventHandler NextClicked;
        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            // Raised with this step as sender, and only when a handler is attached.
            if (this.NextClicked != null)
                this.NextClicked(this, e);
        }

        public void UpdateAllTexts()
        {
            // Reloads the same string ids used during initialization; caption colours and the step
            // counter are left unchanged.
            m_title.Text = XmlData.Get_String(31051);  // Look to the selection
            m_tradLookTxt.Text = XmlData.Get_String(31052); // Traditional mode description
            m_dashbLookTxt.Text = XmlData.Get_String(31053);    // Dashboard mode description

            m_skipTitle.Text = XmlData.Get_String((int)TextIndex.SKIP_TXT);
            m_skipSubTitle.Text = XmlData.Get_String(31060);
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            this.OnPrevClicked(e);
        }

        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            GButton button = (GButton)sender;

            // Only the real Next button saves, because the skip button also lands in this handler.
            if (button.Equals(m_nextBtn))
            {
                Save();
            }
            this.OnNextClicked(e);
        }
        #endregion
    }
}
