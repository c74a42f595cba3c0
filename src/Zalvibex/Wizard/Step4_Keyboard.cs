/*
 * Wizard step that lets the user choose an AZERTY or QWERTY keyboard and stores the choice in
 * XmlData.SoftwareParams.Par[0].Keyboard, with 1 for AZERTY and 0 for QWERTY. The constructor
 * builds the widgets, pairs each keyboard button with its label in two parallel lists, and
 * preselects the stored layout. Clicks on a button or its label go through MenuItem_Click, which
 * leaves exactly one button selected and its label highlighted. Next saves the choice and raises
 * NextClicked; Prev raises PrevClicked without saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI.Layout;
using GLib.UI;

namespace Zalvibex.Wizard
{
    public class Step4_Keyboard : GCanvas, IWizardLayout
    {
        #region Variables
        // Le panel Parent
        private FormWizard m_wizard;
        /// <summary>
        /// Index 0 is the AZERTY button and index 1 the QWERTY one; m_buttonTexts uses the same
        /// order, and MenuItem_Click and Save depend on that pairing.
        /// </summary>
        private List<GButton> m_buttonList;
        private List<GText> m_buttonTexts;
        
        // TITRES
        private GText m_title;
        private GText m_subtitle;

        // AZERTY / QWERTY KEYBOARDS
        private GButton m_azertyKeyboard;
        private GButton m_qwertyKeyboard;
        private GText m_azertyTxt;
        private GText m_qwertyTxt;

        // NAVIGATION
        private GButton m_nextBtn;
        private GText m_screenInfoTxt;
        private GButton m_prevBtn;
      
        /// <summary>
        /// True when the stored Keyboard parameter is 1.
        /// </summary>
        private Boolean m_defaultAzerty = false;
        #endregion

        #region Constructor
        public Step4_Keyboard(FormWizard wizard)
        {
            // On récupère la référence du parent
            m_wizard = wizard;

            // On initialise les propriétés du canvas
            this.Location = new Point(0, 0);
            this.Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);

            // On initialse les composants a l'intérieur
            InitializeComponents();
        }
        #endregion
        #region Methods

        #region Initialisation

        /// <summary>
        /// Order matters: the widget creators must run before the list builders, which add the
        /// fields and would otherwise add nulls, and both lists must exist before CheckDefault,
        /// whose click handler walks them.
        /// </summary>
        public void InitializeComponents()
        {
            InitializeTitles();
            InitializeKeyboards();
            InitializeNavigations();
            AddStateButtonsToList();
            AddButtonTextsToList();
            CheckDefault();
        }

        // Initialisation des buttons as a state button
        public void AddStateButtonsToList()
        {
            m_buttonList = new List<GButton>();
            m_buttonList.Add(m_azertyKeyboard);
            m_buttonList.Add(m_qwertyKeyboard);

            // Both keyboard buttons share MenuItem_Click; with PushButton false, their State holds
            // the selection that Save reads.
            m_buttonList.ForEach(button =>
            {
                button.Click += new MouseEventHandler(MenuItem_Click);
                button.ImageAttributes = Bitmaps.ImageAttr;
                button.PushButton = false;
                button.Enable = true;
            });
        }

        public void AddButtonTextsToList()
        {
            m_buttonTexts = new List<GText>();
            m_buttonTexts.Add(m_azertyTxt);
            m_buttonTexts.Add(m_qwertyTxt);

            m_buttonTexts.ForEach(text =>
            {
                text.AutoSize = false;
                // Labels are clickable too and use the same handler as the buttons.
                text.Click += new MouseEventHandler(MenuItem_Click);
                text.TextAlignment = GContentAlignment.MiddleLeft;
                text.Font = Globals.FontTextBoldTxt23;
                text.Height = 30;
            });
        }

        // Initialiser les différents textes de l'interface
        public void InitializeTitles()
        {
            // Titre
            m_title = new GText(XmlData.Get_String(31007));
            m_title.AutoSize = false;
            m_title.Width = 250;
            m_title.Height = 30;
            // Centres the 250 px title horizontally; on a 600 px wide canvas it starts at 300 -
            // 125 = 175.
            m_title.Location = new Point(this.Width / 2 - m_title.Width / 2, 55);
            m_title.TextAlignment = GContentAlignment.TopLeft;
            m_title.Font = Globals.FontBigTextTxt;
            m_title.ForeColor = Globals.ColorText7;
            this.Add(m_title);

            // Sous - Titre
            m_subtitle = new GText(XmlData.Get_String(31008));
            m_subtitle.AutoSize = false;
            m_subtitle.Width = 250;
            m_subtitle.Height = 20;
            // Placed 10 px below the title's bottom edge, with the same horizontal centring.
            m_subtitle.Location = new Point(this.Width / 2 - m_subtitle.Width / 2, m_title.Y + m_title.Height + 10);
            m_subtitle.TextAlignment = GContentAlignment.TopLeft;
            m_subtitle.Font = Globals.FontTextTxt;
            m_subtitle.ForeColor = Globals.ColorText7;
            this.Add(m_subtitle);
        }

        // Initialiser les deux images de l'interface
        public void InitializeKeyboards()
        {
            // CONFIGURATION AZERTY
            GButtonStyle azertyStyle = new GButtonStyle();
            // Both buttons get the same KeyboardIcon images, so only the AZERTY and QWERTY labels
            // tell them apart.
            azertyStyle.NormalImage = m_wizard.WizardPicDB.GetImage("KeyboardIcon", Bitmaps.PictureStates.Normal);
            azertyStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("KeyboardIcon", Bitmaps.PictureStates.Selected);
            azertyStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("KeyboardIcon", Bitmaps.PictureStates.Disabled);
            m_azertyKeyboard = new GButton(azertyStyle);
            // Vertically centred, with its right edge 35 px left of the canvas centre; the QWERTY
            // button starts 35 px right of centre on the same row, leaving a 70 px gap.
            m_azertyKeyboard.Location = new Point((this.Width / 2) - m_azertyKeyboard.Width - 35, (this.Height / 2) - (m_azertyKeyboard.Height / 2));
            this.Add(m_azertyKeyboard);

            // CONFIGURATION QWERTY
            GButtonStyle qwertyStyle = new GButtonStyle();
            qwertyStyle.NormalImage = m_wizard.WizardPicDB.GetImage("KeyboardIcon", Bitmaps.PictureStates.Normal);
            qwertyStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("KeyboardIcon", Bitmaps.PictureStates.Selected);
            qwertyStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("KeyboardIcon", Bitmaps.PictureStates.Disabled);
            m_qwertyKeyboard = new GButton(qwertyStyle);
            m_qwertyKeyboard.Location = new Point((this.Width / 2) + 35, m_azertyKeyboard.Y);
            this.Add(m_qwertyKeyboard);

            // Le texte des azerty keyboard
            m_azertyTxt = new GText("AZERTY");
            // The label sits directly under its button and takes the button's width.
            m_azertyTxt.Location = new Point(m_azertyKeyboard.X, m_azertyKeyboard.Bottom);
            m_azertyTxt.Width = m_azertyKeyboard.Width;
            m_azertyTxt.ForeColor = Globals.ColorText7;
            this.Add(m_azertyTxt);
            
            // Le texte des qwerty keyboard
            m_qwertyTxt = new GText("QWERTY");
            m_qwertyTxt.Location = new Point(m_qwertyKeyboard.X, m_qwertyKeyboard.Bottom);
            m_qwertyTxt.Width = m_qwertyKeyboard.Width;
            m_qwertyTxt.ForeColor = Globals.ColorText7;
            this.Add(m_qwertyTxt);
        }

        // Initialiser les barres de navigations entre les canvas
        public void InitializeNavigations()
        {
            // CONFIGURATION NEXT BUTTON
            GButtonStyle nextBtnStyle = new GButtonStyle();
            nextBtnStyle.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            nextBtnStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            nextBtnStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(nextBtnStyle);
            // Next starts 5 px right of centre at y 480; Prev below ends 5 px left of centre,
            // leaving a 10 px gap between them.
            m_nextBtn.Location = new Point(this.Width / 2 + 5, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.MarginLeft = 5;
            m_nextBtn.PushButton = true;
            m_nextBtn.Enable = true;
            m_nextBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            this.Add(m_nextBtn);

            // CONFIGURATION PREV BUTTON
            GButtonStyle prevBtnStyle = new GButtonStyle();
            // Prev uses one wizard-wide image for all three states, unlike Next, which loads a
            // separate image for each state.
            prevBtnStyle.NormalImage = m_wizard.PrevStepButton;
            prevBtnStyle.ClickedImage = m_wizard.PrevStepButton;
            prevBtnStyle.DisabledImage = m_wizard.PrevStepButton;
            m_prevBtn = new GButton(prevBtnStyle);
            m_prevBtn.Location = new Point(this.Width / 2 - m_prevBtn.Width - 5, m_nextBtn.Y);
            m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_prevBtn.MarginRight = 5;
            m_prevBtn.PushButton = true;
            m_prevBtn.Enable = true;
            m_prevBtn.Click += new MouseEventHandler(m_prevBtn_Click);
            this.Add(m_prevBtn);

            // CONFIGURATION LE TEXTE
            m_screenInfoTxt = new GText("4/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            // As wide as the Next button, centred on the canvas and 20 px below the navigation
            // buttons.
            m_screenInfoTxt.Location = new Point(this.Width / 2 - m_nextBtn.Width / 2, m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.TopLeft;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            this.Add(m_screenInfoTxt);
        }

        #endregion

        #region Logic

        public void CheckDefault()
        {
            // Any stored value other than 1 selects QWERTY; for example, 2 shows QWERTY and is
            // written back as 0 by Save.
            m_defaultAzerty = XmlData.SoftwareParams.Par[0].Keyboard == 1;
            if (m_defaultAzerty)
            {
                // Reuses the click handler with null event args, which it does not read, to apply
                // the same selection and highlight as a user click.
                this.MenuItem_Click(m_azertyKeyboard, null);
            }
            else
            {
                this.MenuItem_Click(m_qwertyKeyboard, null);
            }
        }
        public void Save()
        {
            // Index 0 is the AZERTY button, so its State decides between 1 and 0.
            if (m_buttonList[0].State)
            {
                XmlData.SoftwareParams.Par[0].Keyboard = 1;
            }
            else
            {
                XmlData.SoftwareParams.Par[0].Keyboard = 0;
            }

        }
        #endregion

        #region Events

        private void MenuItem_Click(object sender, MouseEventArgs e)
        {
            GButton button = null;
            GText text = null;

            // The sender is either a GButton or a GText; a failed GButton cast leaves button null
            // and falls back to the GText cast, which throws for any other type.
            try
            {
                button = (GButton)sender;
            }
            catch
            {
                text = (GText)sender;
            }

            // All buttons are cleared first, so only the clicked pair ends up selected.
            m_buttonList.ForEach(btn =>
            {
                btn.State = false;
            });

            // dans le cas où le sender est un button
            if (button != null)
            {
                button.State = true;
                // Maps the button to its label by index in the parallel lists; for example, the
                // QWERTY button is index 1 and highlights m_qwertyTxt.
                int index = m_buttonList.FindIndex(btn => btn.Equals(button));
                InvertTextColors(m_buttonTexts[index]);
            }
            // dans le cas où le sender est un texte
            else
            {
                InvertTextColors(text);
                // Same mapping in the other direction: clicking the QWERTY label selects
                // m_buttonList[1].
                int index = m_buttonTexts.FindIndex(txt => txt.Equals(text));
                m_buttonList[index].State = true;
            }

            // Repaints the wizard so the new states and colours show.
            m_wizard.GeneralTemplate.Refresh();
        }

        private void InvertTextColors(GText textToInvert)
        {
            // Invert les colors
            m_buttonTexts.ForEach(text =>
            {
                text.ForeColor = Globals.ColorText7;
                text.BackColor = Color.White;
            });
            textToInvert.ForeColor = Color.White;
            textToInvert.BackColor = Globals.ColorText7;
        }

        private void m_prevBtn_Click(object sender, MouseEventArgs e)
        {
            this.OnPrevClicked(e);
        }

        private void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            // Saving before NextClicked is raised means handlers already see the updated Keyboard
            // parameter.
            Save();
            this.OnNextClicked(e);
        }

        public event MouseEventHandler PrevClicked;
        protected virtual void OnPrevClicked(MouseEventArgs e)
        {
            // With no subscribers, the click does nothing.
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

        public void UpdateAllTexts()
        {
            // Reloads only the title and subtitle, from the same string ids as InitializeTitles;
            // the AZERTY, QWERTY and 4/12 texts are literals and stay as they are.
            m_title.Text = XmlData.Get_String(31007);
            m_subtitle.Text = XmlData.Get_String(31008);
        }

        #endregion
        #endregion 
    }
}
