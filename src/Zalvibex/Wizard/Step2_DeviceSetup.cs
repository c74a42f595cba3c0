/*
 * Builds the wizard step where the user picks one of three setup operations: personalize, skip or
 * factory settings. Each choice is an image button with a caption below it. Clicking either the
 * button or its caption selects that button, highlights that caption, records SelectedOperation
 * and enables Next. Buttons and captions are matched by position in two parallel lists. Next and
 * Previous clicks are passed on as NextClicked and PrevClicked, and UpdateAllTexts reloads the
 * strings and recomputes caption heights after a language change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.UI.Layout;

namespace Zalvibex.Wizard
{
    public class Step2_DeviceSetup : GCanvas, IWizardLayout
    {
        #region Attributes
        /// <summary>
        /// Supplies the option images, the Previous button image and GeneralTemplate, whose image
        /// is used to measure text and which is refreshed after a selection.
        /// </summary>
        private FormWizard m_wizard;
        //Steuerung
        private List<GButton> m_buttonList;
        /// <summary>
        /// Parallel to m_buttonList: index i holds the caption of button i, and MenuItem_Click
        /// relies on this to map one to the other.
        /// </summary>
        private List<GText> m_buttonTexts;
        private GText m_title;
        private GText m_subtitle;
        //Optionen
        private GButton m_personalizeBtn;
        private GText m_personalizeTxt;
        private GButton m_skipBtn;
        private GText m_skipTxt;
        private GButton m_factorysettingsBtn;
        private GText m_factorysettingsTxt;
        //Navigation
        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;
        /// <summary>
        /// Keeps its default value until an option is clicked; Next stays disabled until then.
        /// </summary>
        public SetupOperation SelectedOperation;

        #endregion

        #region Constructors

        public Step2_DeviceSetup(FormWizard wizard)
        {
            m_wizard = wizard;
            Location = new Point(0, 0);
            Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            InitializeComponents();
        }
        #endregion

        #region Initialize screen components methods
        /// <summary>
        /// main method on initialization
        /// </summary>
        public void InitializeComponents()
        {
            // The order matters: the list-building calls read the controls created by the three
            // Initialize calls, and they would hit null fields if run first.
            InitializeTitles();
            InitializeOptions();
            InitializeNavigations();
            AddStateButtonsToList();
            AddButtonTextsToList();
        }

        public void AddStateButtonsToList()
        {
            m_buttonList = new List<GButton>();
            m_buttonList.Add(m_personalizeBtn);
            m_buttonList.Add(m_skipBtn);
            m_buttonList.Add(m_factorysettingsBtn);

            m_buttonList.ForEach(button =>
                        {
                            // Subscribes on every call, so calling this method twice would run
                            // MenuItem_Click twice per click.
                            button.Click += new MouseEventHandler(MenuItem_Click);
                            button.ImageAttributes = Bitmaps.ImageAttr;
                            button.PushButton = false;
                            button.Enable = true;
                        });
        }

        public void AddButtonTextsToList()
        {
            m_buttonTexts = new List<GText>();
            m_buttonTexts.Add(m_personalizeTxt);
            m_buttonTexts.Add(m_skipTxt);
            m_buttonTexts.Add(m_factorysettingsTxt);

            m_buttonTexts.ForEach(text =>
            {
                text.AutoSize = false;
                // Captions route to the same handler as buttons, so clicking the label selects the
                // option as well.
                text.Click += new MouseEventHandler(MenuItem_Click);
                text.TextAlignment = GContentAlignment.MiddleCenter;
                text.Font = Globals.FontTextBoldTxt;
                text.ForeColor = Globals.ColorText7;
                // Measured after Font is set because GetTextHeight measures with the caption's own
                // font; the width was already set to the button width in InitializeOptions.
                text.Height = GetTextHeight(text);
                text.MarginTop = 5;
                text.MultiLine = true;
            });
        }

        /// <summary>
        /// initialize titles
        /// </summary>
        public void InitializeTitles()
        {
            m_title = new GText(XmlData.Get_String(31000));
            m_title.AutoSize = false;
            m_title.Width = 250;
            m_title.Height = 30;
            // Centres horizontally, e.g. Width 800 gives X = 400 - 125 = 275.
            m_title.Location = new Point(Width / 2 - m_title.Width / 2, 55);
            m_title.TextAlignment = GContentAlignment.TopCenter;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            Add(m_title);

            m_subtitle = new GText(XmlData.Get_String(31001));
            m_subtitle.AutoSize = false;
            m_subtitle.Width = 120;
            m_subtitle.Height = 20;
            m_subtitle.Location = new Point(Width / 2 - m_subtitle.Width / 2, m_title.Y + m_title.Height + 10);
            m_subtitle.TextAlignment = GContentAlignment.TopCenter;
            m_subtitle.Font = Globals.FontTextTxt;
            m_subtitle.ForeColor = Globals.ColorText7;
            Add(m_subtitle);
        }

        /// <summary>
        /// initialize options
        /// </summary>
        public void InitializeOptions()
        {
            //Personalize
            GButtonStyle personalizeStyle = new GButtonStyle();
            personalizeStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Personalize", Bitmaps.PictureStates.Normal);
            personalizeStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Personalize", Bitmaps.PictureStates.Selected);
            personalizeStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Personalize", Bitmaps.PictureStates.Disabled);
            m_personalizeBtn = new GButton(personalizeStyle);
            // The left option sits at a quarter of the width, shifted 15 px left, with its bottom
            // edge on the vertical centre.
            m_personalizeBtn.Location = new Point(Width / 4 - 15, Height / 2 - m_personalizeBtn.Height);
            Add(m_personalizeBtn);

            m_personalizeTxt = new GText(XmlData.Get_String(31002));
            m_personalizeTxt.Width = m_personalizeBtn.Width;
            // Each caption starts 14 px above its button's bottom edge. All three use the
            // personalize button's Bottom, so they share one top line even though the skip button
            // sits 5 px lower.
            m_personalizeTxt.Location = new Point(m_personalizeBtn.X, m_personalizeBtn.Bottom - 14);
            Add(m_personalizeTxt);

            //skip
            GButtonStyle skipStyle = new GButtonStyle();
            skipStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Normal);
            skipStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Selected);
            skipStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Skip", Bitmaps.PictureStates.Disabled);
            m_skipBtn = new GButton(skipStyle);
            // The middle option is centred and placed 5 px below the left one.
            m_skipBtn.Location = new Point(Width / 2 - m_skipBtn.Width / 2, m_personalizeBtn.Y + 5);
            Add(m_skipBtn);

            m_skipTxt = new GText(XmlData.Get_String(31003));
            m_skipTxt.Width = m_skipBtn.Width;
            m_skipTxt.Location = new Point(m_skipBtn.X, m_personalizeBtn.Bottom - 14);
            Add(m_skipTxt);

            //factory settings
            GButtonStyle factorysettingsStyle = new GButtonStyle();
            factorysettingsStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Factorysettings", Bitmaps.PictureStates.Normal);
            factorysettingsStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Factorysettings", Bitmaps.PictureStates.Selected);
            factorysettingsStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Factorysettings", Bitmaps.PictureStates.Disabled);
            m_factorysettingsBtn = new GButton(factorysettingsStyle);
            // Makes the gap between skip and factory settings equal the gap between personalize
            // and skip, so the row is symmetric around the centre.
            m_factorysettingsBtn.Location = new Point(m_skipBtn.Right + (m_skipBtn.Left - m_personalizeBtn.Right), m_personalizeBtn.Y);
            Add(m_factorysettingsBtn);

            m_factorysettingsTxt = new GText(XmlData.Get_String(31004));
            m_factorysettingsTxt.Width = m_factorysettingsBtn.Width;
            m_factorysettingsTxt.Location = new Point(m_factorysettingsBtn.X, m_personalizeBtn.Bottom - 14);
            Add(m_factorysettingsTxt);
        }

        /// <summary>
        /// method to check how many lines of text will appear on text control.
        /// returns an int with the height of the text
        /// </summary>
        /// <param name="textBox"></param>
        /// <returns></returns>
        public int GetTextHeight(GText textBox)
        {
            // Width reserved per line for padding, both in the fit test and in the line estimate.
            int offsetBox = 45;
            // Measures on the template image's Graphics; the string is measured as one unwrapped
            // line.
            Graphics g = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
            var sizeNeeded = g.MeasureString(textBox.Text, textBox.Font);
            g.Dispose();
            if (sizeNeeded.Width + offsetBox > textBox.Width)
            {
                // First guess of the line count from the raw width. The second pass adds 45 px per
                // guessed line and recounts. Example: width 300, box 120 and line height 15 give 3
                // lines, then (300 + 135) / 120 = 3.6, so 4 lines and a height of 70.
                int multipleLines = (int)(sizeNeeded.Width / textBox.Width) + 1;
                multipleLines = (int)((sizeNeeded.Width + (multipleLines * offsetBox)) / textBox.Width) + 1;
                return (int)(sizeNeeded.Height * multipleLines)+10;
            }
            // A text that fits, e.g. 60 + 45 ≤ 120, gets one line height plus 10.
            return (int)sizeNeeded.Height + 10;
        }

        /// <summary>
        /// initialize navigation buttons
        /// </summary>
        public void InitializeNavigations()
        {
            //next button
            GButtonStyle nextStep = new GButtonStyle();
            nextStep.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            nextStep.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            nextStep.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(nextStep);
            // Next sits at a fixed Y of 480 and starts disabled until an option is chosen.
            m_nextBtn.Location = new Point(Width / 2 + 5, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.MarginLeft = 5;
            m_nextBtn.PushButton = true;
            m_nextBtn.Enable = false;
            m_nextBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            Add(m_nextBtn);

            //previous button
            GButtonStyle prevStep = new GButtonStyle();
            prevStep.NormalImage = m_wizard.PrevStepButton;
            prevStep.ClickedImage = m_wizard.PrevStepButton;
            prevStep.DisabledImage = m_wizard.PrevStepButton;
            m_prevBtn = new GButton(prevStep);
            // Mirrors Next across the centre line, leaving a 5 px gap on each side.
            m_prevBtn.Location = new Point((Width / 2) - m_prevBtn.Width - 5, m_nextBtn.Y);
            m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_prevBtn.MarginRight = 5;
            m_prevBtn.PushButton = true;
            m_prevBtn.Enable = true;
            m_prevBtn.Click += new MouseEventHandler(m_prevBtn_Click);
            Add(m_prevBtn);

            // The step counter is fixed text and is not reloaded by UpdateAllTexts.
            m_screenInfoTxt = new GText("2/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            m_screenInfoTxt.Location = new Point(Width / 2 - m_nextBtn.Width / 2, m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.TopCenter;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            Add(m_screenInfoTxt);
        }
        #endregion

        #region Screen Methods

        /// <summary>
        /// check which button is clicked and select the corresponding enum
        /// </summary>
        /// <param name="button"></param>
        public void SetOperation(GButton button)
        {
            // A button matching none of the three leaves SelectedOperation unchanged.
            if (button.Equals(m_personalizeBtn))
                SelectedOperation = SetupOperation.Personalize;
            else if (button.Equals(m_skipBtn))
                SelectedOperation = SetupOperation.Skip;
            else if (button.Equals(m_factorysettingsBtn))
                SelectedOperation = SetupOperation.FactorySettings;
        }


        #endregion


        #region Events

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            OnPrevClicked(e);
        }

        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            OnNextClicked(e);
        }

        private void MenuItem_Click(object sender, MouseEventArgs e)
        {
            // Any option click, on a button or a caption, enables Next.
            m_nextBtn.Enable = true;
            GButton button = null;
            GText text = null;
            // Senders are either GButton or GText; a failed cast to GButton is taken to mean a
            // caption was clicked.
            try
            {
                button = (GButton)sender;
            }
            catch
            {
                text = (GText)sender;
            }
            // Clears every button first so exactly one stays selected afterwards.
            m_buttonList.ForEach(btn => btn.State = false);
            if (button != null)
            {
                button.State = true;
                SetOperation(button);
                // Maps the button to its caption through the shared index of the parallel lists.
                int textIndex = m_buttonList.FindIndex(btn => btn.Equals(button));
                InvertTextColors(m_buttonTexts[textIndex]);
            }
            else//text
            {
                InvertTextColors(text);
                // Maps the caption back to its button the same way, so both click paths end in the
                // same state.
                int buttonIndex = m_buttonTexts.FindIndex(txt => txt.Equals(text));
                GButton btn = m_buttonList[buttonIndex];
                btn.State = true;
                SetOperation(btn);
            }
            // Repaints the template so the new button states and caption colours show.
            m_wizard.GeneralTemplate.Refresh();
        }

        private void InvertTextColors(GText textToInvert)
        {
            // Resets all captions before highlighting one, so only the chosen caption is inverted.
            foreach (GText txt in m_buttonTexts)
            {
                txt.ForeColor = Globals.ColorText7;
                txt.BackColor = Color.White;
            }
            textToInvert.ForeColor = Color.White;
            textToInvert.BackColor = Globals.ColorText7;
        }

        #region Event Handlers
        public event MouseEventHandler PrevClicked;
        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            if (PrevClicked != null)
                PrevClicked(this, e);
        }

        public event MouseEventHandler NextClicked;
        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            if (NextClicked != null)
                NextClicked(this, e);
        }
        #endregion
        #endregion


        #region TextLanguageChanged
        public void UpdateAllTexts()
        {
            m_title.Text = XmlData.Get_String(31000);
            m_subtitle.Text = XmlData.Get_String(31001);
            m_personalizeTxt.Text = XmlData.Get_String(31002);
            m_skipTxt.Text = XmlData.Get_String(31003);
            m_factorysettingsTxt.Text = XmlData.Get_String(31004);
            // New language strings can change length, so caption heights are measured again.
            m_buttonTexts.ForEach(txt => txt.Height = GetTextHeight(txt));
        }

        #endregion
    }
}
