/*
 * Builds the first wizard step: a language picker with thirteen flag buttons in three rows (five,
 * five and three), a caption row under each, a next button and a step counter. The constructor
 * sizes the canvas, then InitializeComponents builds the rows in a fixed order, because later
 * captions are placed using the heights of earlier rows and the button list needs every flag to
 * exist already. Clicking a flag clears State on all flags, sets it on the clicked one and enables
 * the next button. Clicking next maps the selected flag to a language index, saves it to the
 * software parameter file and raises NextClicked.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GLib.UI.Layout;
using GLib.UI;
using System.Text.RegularExpressions;

namespace Zalvibex.Wizard
{
    public class Step1_Languages : GCanvas
    {
        /// <summary>
        /// The owning wizard. It supplies the flag and wizard image stores and the template that is
        /// refreshed after a flag click.
        /// </summary>
        private FormWizard m_wizard;

        //Button Canvas
        GVLayout m_vertLayout = new GVLayout();
        /// <summary>
        /// One horizontal layout per flag row. Each one is added to m_vertLayout only after its
        /// buttons are in it.
        /// </summary>
        GHLayout m_horFlagLayout1 = new GHLayout();
        GHLayout m_horFlagLayout2 = new GHLayout();
        GHLayout m_horFlagLayout3 = new GHLayout();

        /// <summary>
        /// Caption rows. Each sits under the flag row with the same number because rows are added
        /// to m_vertLayout alternately.
        /// </summary>
        GHLayout m_horTextLayout1 = new GHLayout();
        GHLayout m_horTextLayout2 = new GHLayout();
        GHLayout m_horTextLayout3 = new GHLayout();

        /// <summary>
        /// AddStateButtonsToList fills this with all thirteen flags. Both click handlers iterate
        /// it, so it stays null until InitializeComponents has finished.
        /// </summary>
        List<GButton> m_buttonList;
        GButton m_NeBtn;
        GButton m_FrBtn;
        GButton m_GeBtn;
        GButton m_EnBtn;
        GButton m_ItBtn;
        GButton m_SpBtn;
        GButton m_GrBtn;
        GButton m_PorBtn;
        GButton m_CzBtn;
        GButton m_PolBtn;
        GButton m_RuBtn;
        GButton m_TuBtn;
        GButton m_HuBtn;

        /// <summary>
        /// Caption arrays in the same column order as the flags of the matching row. m_layer1 and
        /// m_layer2 hold five entries, m_layer3 holds three.
        /// </summary>
        GText[] m_layer1;
        GText[] m_layer2;
        /// <summary>
        /// Second line of the two-word caption in row two. It is added straight to the canvas at an
        /// absolute position, not to a layout.
        /// </summary>
        GText m_GreekL2;
        GText[] m_layer3;
        /// <summary>
        /// Second caption line for the split two-word caption in row three, placed like m_GreekL2.
        /// </summary>
        GText m_RussL2;

        /// <summary>
        /// Starts disabled. MenuItem_Click enables it once any flag is clicked.
        /// </summary>
        GButton m_nextBtn;
        GText m_screenInfoTxt;

        /// <summary>
        /// Raised only from m_nextBtn_Click, after a selected language has been saved.
        /// </summary>
        public event MouseEventHandler NextClicked;

        public Step1_Languages(FormWizard wizard)
        {
            m_wizard = wizard;
            Location = new Point(0, 0);
            Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
            // Called last, so that Width and Height are already set when InitHorTextLayer2 and
            // InitHorTextLayer3 compute positions from Width.
            InitializeComponents();
        }

        public void InitializeComponents()
        {
            m_vertLayout.Width = 455;
            // Centres the 455-wide column on x = 400. With integer division, 400 - 455/2 = 400 -
            // 227 = 173, at y 58.
            m_vertLayout.Location = new Point(400 - m_vertLayout.Width/2,58);
            this.Add(m_vertLayout);

            // This order is required. InitHorTextLayer2 reads m_layer1, m_NeBtn and m_SpBtn, and
            // InitHorTextLayer3 also reads m_RuBtn and m_layer2, so each of these must be created
            // before it is used.
            InitHorFlagLayer1();
            InitHorTextLayer1();

            InitHorFlagLayer2();
            InitHorTextLayer2();

            InitHorFlagLayer3();
            InitHorTextLayer3();

            InitNextScreenControls();

            // Must run after every flag row is built. Before that, the button fields are still
            // null when they are added to the list.
            AddStateButtonsToList();
         }

        public void AddStateButtonsToList()
        {
            m_buttonList = new List<GButton>();
            m_buttonList.Add(m_NeBtn);
            m_buttonList.Add(m_FrBtn);
            m_buttonList.Add(m_GeBtn);
            m_buttonList.Add(m_EnBtn);
            m_buttonList.Add(m_ItBtn);
            m_buttonList.Add(m_SpBtn);
            m_buttonList.Add(m_GrBtn);
            m_buttonList.Add(m_PorBtn);
            m_buttonList.Add(m_CzBtn);
            m_buttonList.Add(m_PolBtn);
            m_buttonList.Add(m_RuBtn);
            m_buttonList.Add(m_TuBtn);
            m_buttonList.Add(m_HuBtn);

            // Every flag gets the same click handler and the shared image attributes. PushButton
            // is false here but true for the next button, and the flags' State is what
            // m_nextBtn_Click reads.
            m_buttonList.ForEach(delegate(GButton button)
            {
                button.Click += new MouseEventHandler(MenuItem_Click);
                button.ImageAttributes = Bitmaps.ImageAttr;
                button.PushButton = false;
                button.Enable = true;
            });

        }

        public void InitHorFlagLayer1()
        {
            m_horFlagLayout1.Enable = true;
            m_vertLayout.Enable = true;

            // Each flag needs three images (normal, selected, disabled) looked up by the same name
            // in the wizard's flag store. The button takes its size from the style.
            GButtonStyle style1 = new GButtonStyle();
            style1.NormalImage = m_wizard.FlagPicDB.GetImage("Holland", Bitmaps.PictureStates.Normal);
            style1.ClickedImage = m_wizard.FlagPicDB.GetImage("Holland", Bitmaps.PictureStates.Selected);
            style1.DisabledImage = m_wizard.FlagPicDB.GetImage("Holland", Bitmaps.PictureStates.Disabled);
            m_NeBtn = new GButton(style1);
            m_horFlagLayout1.Add(m_NeBtn);

            GButtonStyle style2 = new GButtonStyle();
            style2.NormalImage = m_wizard.FlagPicDB.GetImage("Frankrijk", Bitmaps.PictureStates.Normal);
            style2.ClickedImage = m_wizard.FlagPicDB.GetImage("Frankrijk", Bitmaps.PictureStates.Selected);
            style2.DisabledImage = m_wizard.FlagPicDB.GetImage("Frankrijk", Bitmaps.PictureStates.Disabled);
            m_FrBtn = new GButton(style2);
            m_horFlagLayout1.Add(m_FrBtn);

            GButtonStyle style3 = new GButtonStyle();
            style3.NormalImage = m_wizard.FlagPicDB.GetImage("Duitsland", Bitmaps.PictureStates.Normal);
            style3.ClickedImage = m_wizard.FlagPicDB.GetImage("Duitsland", Bitmaps.PictureStates.Selected);
            style3.DisabledImage = m_wizard.FlagPicDB.GetImage("Duitsland", Bitmaps.PictureStates.Disabled);
            m_GeBtn = new GButton(style3);
            m_horFlagLayout1.Add(m_GeBtn);

            GButtonStyle style4 = new GButtonStyle();
            style4.NormalImage = m_wizard.FlagPicDB.GetImage("Engeland", Bitmaps.PictureStates.Normal);
            style4.ClickedImage = m_wizard.FlagPicDB.GetImage("Engeland", Bitmaps.PictureStates.Selected);
            style4.DisabledImage = m_wizard.FlagPicDB.GetImage("Engeland", Bitmaps.PictureStates.Disabled);
            m_EnBtn = new GButton(style4);
            m_horFlagLayout1.Add(m_EnBtn);

            GButtonStyle style5 = new GButtonStyle();
            style5.NormalImage = m_wizard.FlagPicDB.GetImage("Italie", Bitmaps.PictureStates.Normal);
            style5.ClickedImage = m_wizard.FlagPicDB.GetImage("Italie", Bitmaps.PictureStates.Selected);
            style5.DisabledImage = m_wizard.FlagPicDB.GetImage("Italie", Bitmaps.PictureStates.Disabled);
            m_ItBtn = new GButton(style5);
            m_horFlagLayout1.Add(m_ItBtn);

            // The row height comes from the first flag. Only this row sets an explicit width,
            // equal to m_vertLayout's 455.
            m_horFlagLayout1.Height = m_NeBtn.Height;
            m_horFlagLayout1.Width = 455;
            m_vertLayout.Add(m_horFlagLayout1);
        }

        public void InitHorTextLayer1()
        {
            m_layer1 = new GText[5];
            m_layer1[0] = new GText("Welkom");
            m_layer1[1] = new GText("Bienvenue");
            m_layer1[2] = new GText("Willkommen");
            m_layer1[3] = new GText("Welcome");
            m_layer1[4] = new GText("Benvenuto");

            // The five captions get a fixed size of 91 by 40, so they line up as columns under the
            // flags regardless of text length.
            for (int i = 0; i < 5; i++)
            {
                m_layer1[i].AutoSize = false;
                m_layer1[i].Width = 91;
                m_layer1[i].Height = 40;
                m_layer1[i].TextAlignment = GContentAlignment.TopLeft;
                m_layer1[i].Font = Globals.FontTextBoldTxt;
                m_layer1[i].ForeColor = Globals.ColorText7;
                m_horTextLayout1.Add(m_layer1[i]);
            }

            // This 40-pixel height is part of the sums that place m_GreekL2 and m_RussL2.
            m_horTextLayout1.Height = m_layer1[0].Height;
            m_vertLayout.Add(m_horTextLayout1);
        }

        public void InitHorFlagLayer2()
        {
            // The reuse of the name style5 is local to this method and does not affect the style
            // of the Italian flag.
            GButtonStyle style5 = new GButtonStyle();
            style5.NormalImage = m_wizard.FlagPicDB.GetImage("Spanje", Bitmaps.PictureStates.Normal);
            style5.ClickedImage = m_wizard.FlagPicDB.GetImage("Spanje", Bitmaps.PictureStates.Selected);
            style5.DisabledImage = m_wizard.FlagPicDB.GetImage("Spanje", Bitmaps.PictureStates.Disabled);
            m_SpBtn = new GButton(style5);
            m_horFlagLayout2.Add(m_SpBtn);

            GButtonStyle style6 = new GButtonStyle();
            style6.NormalImage = m_wizard.FlagPicDB.GetImage("Griekenland", Bitmaps.PictureStates.Normal);
            style6.ClickedImage = m_wizard.FlagPicDB.GetImage("Griekenland", Bitmaps.PictureStates.Selected);
            style6.DisabledImage = m_wizard.FlagPicDB.GetImage("Griekenland", Bitmaps.PictureStates.Disabled);
            m_GrBtn = new GButton(style6);
            m_horFlagLayout2.Add(m_GrBtn);

            GButtonStyle style7 = new GButtonStyle();
            style7.NormalImage = m_wizard.FlagPicDB.GetImage("Portugal", Bitmaps.PictureStates.Normal);
            style7.ClickedImage = m_wizard.FlagPicDB.GetImage("Portugal", Bitmaps.PictureStates.Selected);
            style7.DisabledImage = m_wizard.FlagPicDB.GetImage("Portugal", Bitmaps.PictureStates.Disabled);
            m_PorBtn = new GButton(style7);
            m_horFlagLayout2.Add(m_PorBtn);

            GButtonStyle style8 = new GButtonStyle();
            style8.NormalImage = m_wizard.FlagPicDB.GetImage("Tsjechie", Bitmaps.PictureStates.Normal);
            style8.ClickedImage = m_wizard.FlagPicDB.GetImage("Tsjechie", Bitmaps.PictureStates.Selected);
            style8.DisabledImage = m_wizard.FlagPicDB.GetImage("Tsjechie", Bitmaps.PictureStates.Disabled);
            m_CzBtn = new GButton(style8);
            m_horFlagLayout2.Add(m_CzBtn);

            GButtonStyle style9 = new GButtonStyle();
            style9.NormalImage = m_wizard.FlagPicDB.GetImage("Polen", Bitmaps.PictureStates.Normal);
            style9.ClickedImage = m_wizard.FlagPicDB.GetImage("Polen", Bitmaps.PictureStates.Selected);
            style9.DisabledImage = m_wizard.FlagPicDB.GetImage("Polen", Bitmaps.PictureStates.Disabled);
            m_PolBtn = new GButton(style9);
            m_horFlagLayout2.Add(m_PolBtn);

            m_horFlagLayout2.Height = m_SpBtn.Height;
            m_vertLayout.Add(m_horFlagLayout2);
        }

        public void InitHorTextLayer2()
        {
            m_layer2 = new GText[5];
            m_layer2[0] = new GText("Bienvenido");
            m_layer2[1] = new GText("Καλώς ορίσατε");
            m_layer2[2] = new GText("Bem-vindo");
            m_layer2[3] = new GText("Vitejte");
            m_layer2[4] = new GText("Witamy");

            // Same fixed 91 by 40 caption cells as row one.
            for (int i = 0; i < 5; i++)
            {
                m_layer2[i].AutoSize = false;
                m_layer2[i].Width = 91;
                m_layer2[i].Height = 40;
                m_layer2[i].TextAlignment = GContentAlignment.TopLeft;
                m_layer2[i].Font = Globals.FontTextBoldTxt;
                m_layer2[i].ForeColor = Globals.ColorText7;
                m_horTextLayout2.Add(m_layer2[i]);
            }

            string welkomGreekText = "Καλώς ορίσατε";
            // TrimEnd removes trailing characters that appear in the last word. That strips the
            // last word back to the space, which is not in the set, so the caption in the cell
            // keeps only the first word.
            m_layer2[1].Text = welkomGreekText.TrimEnd(Regex.Split(welkomGreekText, " ").Last().ToCharArray());
            m_layer2[1].Text.Trim();
            // The last word goes into its own text object so it can be drawn as a second line
            // under the first word.
            m_GreekL2 = new GText(Regex.Split(welkomGreekText, " ").Last());
            m_GreekL2.AutoSize = false;
            // Places the second line from the canvas centre minus one 91-wide caption width. This
            // is an absolute canvas coordinate, independent of the layouts.
            m_GreekL2.X = Width / 2 - m_layer1[1].Width;
            // Adds up the heights of flag row one, caption row one, flag row two and caption row
            // two below m_vertLayout's top at 58. Both caption rows are 40, so the sum is 58 +
            // both flag heights + 80. The -27 lifts the line up into the row-two caption cell.
            m_GreekL2.Y = m_vertLayout.Y + m_NeBtn.Height + m_layer1[0].Height + m_SpBtn.Height + m_layer2[0].Height - 27;
            m_GreekL2.Height = m_layer2[1].Height;
            m_GreekL2.TextAlignment = GContentAlignment.TopLeft;
            m_GreekL2.Font = Globals.FontTextBoldTxt;
            m_GreekL2.ForeColor = Globals.ColorText7;
            // Added to the canvas itself, not to m_horTextLayout2, so the layout does not move it.
            this.Add(m_GreekL2);

            // Caption row heights stay at 40 even though the row-two cell now shows only one word.
            m_horTextLayout2.Height = m_layer2[0].Height;
            m_vertLayout.Add(m_horTextLayout2);

        }

        public void InitHorFlagLayer3()
        {
            GButtonStyle style10 = new GButtonStyle();
            style10.NormalImage = m_wizard.FlagPicDB.GetImage("Rusland", Bitmaps.PictureStates.Normal);
            style10.ClickedImage = m_wizard.FlagPicDB.GetImage("Rusland", Bitmaps.PictureStates.Selected);
            style10.DisabledImage = m_wizard.FlagPicDB.GetImage("Rusland", Bitmaps.PictureStates.Disabled);
            m_RuBtn = new GButton(style10);
            m_horFlagLayout3.Add(m_RuBtn);

            GButtonStyle style11 = new GButtonStyle();
            style11.NormalImage = m_wizard.FlagPicDB.GetImage("Turkije", Bitmaps.PictureStates.Normal);
            style11.ClickedImage = m_wizard.FlagPicDB.GetImage("Turkije", Bitmaps.PictureStates.Selected);
            style11.DisabledImage = m_wizard.FlagPicDB.GetImage("Turkije", Bitmaps.PictureStates.Disabled);
            m_TuBtn = new GButton(style11);
            m_horFlagLayout3.Add(m_TuBtn);

            GButtonStyle style12 = new GButtonStyle();
            style12.NormalImage = m_wizard.FlagPicDB.GetImage("Hongarije", Bitmaps.PictureStates.Normal);
            style12.ClickedImage = m_wizard.FlagPicDB.GetImage("Hongarije", Bitmaps.PictureStates.Selected);
            style12.DisabledImage = m_wizard.FlagPicDB.GetImage("Hongarije", Bitmaps.PictureStates.Disabled);
            m_HuBtn = new GButton(style12);
            // Row three has only three flags, while the other rows have five.
            m_horFlagLayout3.Add(m_HuBtn);      

            m_horFlagLayout3.Height = m_RuBtn.Height;
            m_vertLayout.Add(m_horFlagLayout3);
            // Gives a right margin of two flag widths, matching the two empty slots of this
            // shorter row.
            m_horFlagLayout3.MarginRight = 2 * m_HuBtn.Width;


        }

        public void InitHorTextLayer3()
        {
            m_layer3 = new GText[3];
            m_layer3[0] = new GText("Добро пожаловать");
            m_layer3[1] = new GText("Karşılama");
            m_layer3[2] = new GText("Fogadtatás");

            // Same fixed 91 by 40 cells as the other caption rows.
            for (int i = 0; i < 3; i++)
            {
                m_layer3[i].AutoSize = false;
                m_layer3[i].Width = 91;
                m_layer3[i].Height = 40;
                m_layer3[i].TextAlignment = GContentAlignment.TopLeft;
                m_layer3[i].Font = Globals.FontTextBoldTxt;
                m_layer3[i].ForeColor = Globals.ColorText7;
                m_horTextLayout3.Add(m_layer3[i]);
            }

            string welkomRussText = "Добро пожаловать";
            // Same trimming as the row-two caption: the last word and its characters are removed
            // from the end back to the space, so the first cell shows only the first word.
            m_layer3[0].Text = welkomRussText.TrimEnd(Regex.Split(welkomRussText, " ").Last().ToCharArray());
            m_layer3[0].Text.Trim();
            m_RussL2 = new GText(Regex.Split(welkomRussText, " ").Last());
            m_RussL2.AutoSize = false;
            // The X position is the canvas centre minus two 91-wide caption widths, so Width/2 -
            // 182.
            m_RussL2.X = Width / 2 - 2* m_layer3[1].Width;
            // Same stacking sum as m_GreekL2, extended by row three's flag and caption heights,
            // again with -27.
            m_RussL2.Y = m_vertLayout.Y + m_NeBtn.Height + m_layer1[0].Height + m_SpBtn.Height + m_layer2[0].Height + m_RuBtn.Height + m_layer3[1].Height - 27;
            // Uses a row-two caption height, which is also 40 because every caption cell is fixed
            // at 40.
            m_RussL2.Height = m_layer2[2].Height;
            m_RussL2.TextAlignment = GContentAlignment.TopLeft;
            m_RussL2.Font = Globals.FontTextBoldTxt;
            m_RussL2.ForeColor = Globals.ColorText7;
            this.Add(m_RussL2);

            // Row three takes its 40-pixel height from a row-two caption as well.
            m_horTextLayout3.Height = m_layer2[0].Height;
            m_vertLayout.Add(m_horTextLayout3);
            // Two caption widths, 2 × 91 = 182, matching the right margin of the three-flag row
            // above it.
            m_horTextLayout3.MarginRight = 2 * m_layer3[0].Width;
        }

        public void InitNextScreenControls()
        {
            GButtonStyle style1 = new GButtonStyle();
            style1.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
            style1.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
            style1.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
            m_nextBtn = new GButton(style1);
            // Centred horizontally on the canvas at a fixed y of 480.
            m_nextBtn.Location = new Point(this.Width/2 - m_nextBtn.Width/2, 480);
            m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
            m_nextBtn.PushButton = true;
            // Stays disabled so that next cannot be pressed before a flag has been chosen.
            m_nextBtn.Enable = false;
            m_nextBtn.Click += new MouseEventHandler(m_nextBtn_Click);
            this.Add(m_nextBtn);

            // Shows this step's position as static text.
            m_screenInfoTxt = new GText("1/12");
            m_screenInfoTxt.AutoSize = false;
            m_screenInfoTxt.Width = m_nextBtn.Width;
            m_screenInfoTxt.Height = 30;
            // Placed 20 pixels below the next button, with the same X and width.
            m_screenInfoTxt.Location = new Point(m_nextBtn.X, m_nextBtn.Y + m_nextBtn.Height + 20);
            m_screenInfoTxt.TextAlignment = GContentAlignment.BottomLeft;
            m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
            m_screenInfoTxt.ForeColor = Globals.ColorText7;
            this.Add(m_screenInfoTxt);
        }

        /// <summary>
        /// Compares the button against each flag field and returns the matching language's enum
        /// value as an int. Any other button, including m_nextBtn, yields -1.
        /// </summary>
        public int GetLanguageIndex(GButton button)
        {
            if (button.Equals(m_NeBtn))
                return ((int)XmlData.Languages.NL);

            if (button.Equals(m_FrBtn))
                return ((int)XmlData.Languages.FR);

            if (button.Equals(m_EnBtn))
                return ((int)XmlData.Languages.EN);

            if (button.Equals(m_GeBtn))
                return ((int)XmlData.Languages.DE);

            if (button.Equals(m_ItBtn))
                return ((int)XmlData.Languages.IT);

            if (button.Equals(m_SpBtn))
                return ((int)XmlData.Languages.ES);

            if (button.Equals(m_GrBtn))
                return ((int)XmlData.Languages.EL);

            if (button.Equals(m_PorBtn))
                return ((int)XmlData.Languages.PT);

            if (button.Equals(m_CzBtn))
                return ((int)XmlData.Languages.CS);

            if (button.Equals(m_PolBtn))
                return ((int)XmlData.Languages.PL);

            if (button.Equals(m_RuBtn))
                return ((int)XmlData.Languages.RU);

            if (button.Equals(m_TuBtn))
                return ((int)XmlData.Languages.TR);

            if (button.Equals(m_HuBtn))
                return ((int)XmlData.Languages.HU);

            // -1 marks "no language". m_nextBtn_Click treats it as nothing selected.
            return -1;          
        }

        public void SaveLanguage(int index)
        {
            // Reads the parameter file before changing it, so that the write below keeps the other
            // parameters. Only the first parameter entry's Language_ID is set.
            XmlData.Read_Software_Parameter_File();
            XmlData.SoftwareParams.Par[0].Language_ID = index;
            // Loads the string file whose name is registered for this language ID, so later steps
            // read text in the chosen language.
            XmlData.Read_String_File(XmlData.XMLSettings.Languages.FindByID(index).FileName);
            XmlData.Write_Software_Parameter_File();
        }
        void m_nextBtn_Click(object sender, MouseEventArgs e)
        {
            int langIdx = -1;

            // Search the clicked language button
            foreach (GButton button in m_buttonList)
            {
                if (button.State == true)
                {
                    langIdx = GetLanguageIndex(button);
                }
            }

            // If a language was chosen
            if (langIdx != -1)
            {
                // Saving happens before NextClicked is raised, so listeners see the new language
                // already stored.
                SaveLanguage(langIdx);
                OnNextClicked(e);
            }

        }

        void MenuItem_Click(object sender, MouseEventArgs e)
        {
            GButton b = (GButton)sender;
            // Any flag click enables next. After this, the button is never disabled again in this
            // class.
            m_nextBtn.Enable = true;

            // Clears every flag first, then marks only the sender, which keeps a single selection.
            foreach (GButton button in m_buttonList)
            {
                button.State = false;
            }

            b.State = true;
            // Repaints the wizard template so the state change is shown.
            m_wizard.GeneralTemplate.Refresh();
        }

        protected virtual void OnNextClicked(MouseEventArgs e)
        {
            // Copies the delegate into a local, so an unsubscribe between the null check and the
            // call cannot make the call fail.
            MouseEventHandler handler = NextClicked;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
