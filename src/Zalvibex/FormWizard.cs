/*
 * Runs as a borderless 800x600 form that hosts every wizard page on GeneralTemplate, keeping
 * exactly one page visible. The constructor loads the pictures, builds every page with this form
 * as its owner, hides all of them and shows step 1. m_pages fixes the order that Next follows.
 * m_history records the pages actually visited, so Prev returns along the real path. For example,
 * Skip on step 2 jumps straight to registration, and Prev from there returns to step 2, not step
 * 12. Finish writes the software parameter file and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLib.UI;
using GLib.Widgets;
using Zalvibex.Wizard;

namespace Zalvibex
{
    /// <summary>
    /// The setup wizard a new device shows at its first start. Hosts the pages (there is no step 3)
    /// on GeneralTemplate, one visible at a time, and writes the settings file on Finish.
    /// </summary>
    public class FormWizard : Form
    {
        #region Attributes

        /// <summary>
        /// Parent of every page. Each change of visibility is followed by its Refresh.
        /// </summary>
        public FenrobexBox GeneralTemplate;
        public GPictureDb WizardPicDB;
        public GPictureDb FlagPicDB;

        public Image PrevStepButton;
        public Image TherapyIcon_1;
        public Image TherapyIcon_2;
        public Image TherapyIcon_3;
        public Image TherapyIcon_4;
        public Image OwnProgramsIcon;
        public Image FavouritesIcon;
        public Image DiagnosticsIcon;
        public Image SequentialIcon;
        public Image SharedIcon;
        public Image PreviewEye;
        public Image SignalIcon;
        public Image CongratulationsImg;
        public Image LineEnabled;
        public Image LineDisabled;

        private Step1_Languages m_step1;
        private Step2_DeviceSetup m_step2;
        private Step4_Keyboard m_step4;
        private Step5_TherapyIcon m_step5;
        private Step6_StartInfo m_step6;
        private Step7_SoundSettings m_step7;
        private Step8_ElectroChannels m_step8;
        private Step9_TimerUltrasound m_step9;
        private Step10_MemoryPath m_step10;
        private Step11_LaserKeyCode m_step11;
        private Step12_VacuumParameter m_step12;
        private RegisterNewDeviceLayout m_register;
        private CongratulationsLayout m_congratulations;

        /// <summary>
        /// All pages in their order; Prev goes back through the pages actually shown.
        /// </summary>
        private List<GCanvas> m_pages = new List<GCanvas>();
        /// <summary>
        /// The top of the stack is the page on show. After the constructor, step 1 is always at the
        /// bottom.
        /// </summary>
        private Stack<GCanvas> m_history = new Stack<GCanvas>();

        #endregion

        #region Constructor

        public FormWizard()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(0, 0, 800, 600);
            BackColor = Color.White;

            GeneralTemplate = new FenrobexBox();
            GeneralTemplate.Bounds = new Rectangle(0, 0, 800, 597);
            Controls.Add(GeneralTemplate);

            // The pictures are loaded before the pages are built, and the pages receive this form
            // only after that.
            LoadPictures();
            InitializePages();
            ShowPage(m_step1);
        }

        private void LoadPictures()
        {
            WizardPicDB = new GPictureDb(Bitmaps.PictureStates.Normal, Globals.BitmapsDir + "Pics_Wizard");
            FlagPicDB = new GPictureDb(Bitmaps.PictureStates.Normal, Globals.BitmapsDir + "Pics_Flags");
            PrevStepButton = WizardPicDB.GetImage("PrevStep", Bitmaps.PictureStates.Normal);
            TherapyIcon_1 = WizardPicDB.GetImage("TherapyIcon_1", Bitmaps.PictureStates.Normal);
            TherapyIcon_2 = WizardPicDB.GetImage("TherapyIcon_2", Bitmaps.PictureStates.Normal);
            TherapyIcon_3 = WizardPicDB.GetImage("TherapyIcon_3", Bitmaps.PictureStates.Normal);
            TherapyIcon_4 = WizardPicDB.GetImage("TherapyIcon_4", Bitmaps.PictureStates.Normal);
            OwnProgramsIcon = Bitmaps.MemoryPicDb.GetImage("IconOwn", Bitmaps.PictureStates.Normal);
            FavouritesIcon = Bitmaps.MemoryPicDb.GetImage("IconFav", Bitmaps.PictureStates.Normal);
            DiagnosticsIcon = Bitmaps.MemoryPicDb.GetImage("IconDiag", Bitmaps.PictureStates.Normal);
            SequentialIcon = Bitmaps.MemoryPicDb.GetImage("IconIman", Bitmaps.PictureStates.Normal);
            SharedIcon = Bitmaps.MemoryPicDb.GetImage("IconShared", Bitmaps.PictureStates.Normal);
            PreviewEye = WizardPicDB.GetImage("PreviewEye", Bitmaps.PictureStates.Normal);
            SignalIcon = WizardPicDB.GetImage("Signal", Bitmaps.PictureStates.Normal);
            CongratulationsImg = WizardPicDB.GetImage("Congratulations", Bitmaps.PictureStates.Normal);
            LineEnabled = WizardPicDB.GetImage("Line", Bitmaps.PictureStates.Normal);
            // Both images come from the same "Line" picture, in its Normal and Disabled states.
            LineDisabled = WizardPicDB.GetImage("Line", Bitmaps.PictureStates.Disabled);
        }

        /// <summary>
        /// GeneralTemplate must exist first: step 6 adds its input screen to it.
        /// </summary>
        private void InitializePages()
        {
            m_step1 = new Step1_Languages(this);
            m_step1.NextClicked += new MouseEventHandler(m_step1_NextClicked);
            m_step2 = new Step2_DeviceSetup(this);
            m_step2.NextClicked += new MouseEventHandler(m_step2_NextClicked);
            m_step2.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step4 = new Step4_Keyboard(this);
            m_step4.NextClicked += new MouseEventHandler(m_step4_NextClicked);
            m_step4.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step5 = new Step5_TherapyIcon(this);
            m_step5.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step5.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step6 = new Step6_StartInfo(this);
            m_step6.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step6.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step6.GoToInputClicked += new EventHandler(m_step6_GoToInputClicked);
            m_step6.InputApplyClicked += new EventHandler(m_step6_InputApplyClicked);
            m_step6.InputCancelClicked += new EventHandler(m_step6_InputCancelClicked);
            m_step7 = new Step7_SoundSettings(this);
            m_step7.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step7.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step8 = new Step8_ElectroChannels(this);
            m_step8.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step8.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step9 = new Step9_TimerUltrasound(this);
            m_step9.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step9.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step10 = new Step10_MemoryPath(this);
            m_step10.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step10.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step11 = new Step11_LaserKeyCode(this);
            m_step11.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step11.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_step12 = new Step12_VacuumParameter(this);
            m_step12.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_step12.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_register = new RegisterNewDeviceLayout(this);
            m_register.NextClicked += new MouseEventHandler(Page_NextClicked);
            m_register.PrevClicked += new MouseEventHandler(Page_PrevClicked);
            m_congratulations = new CongratulationsLayout(this);
            m_congratulations.FinishClicked += new MouseEventHandler(m_congratulations_FinishClicked);
            m_congratulations.PrevClicked += new MouseEventHandler(Page_PrevClicked);

            // This order drives Page_NextClicked: step 4 directly follows step 2, and the
            // congratulations page is last.
            m_pages.AddRange(new GCanvas[] { m_step1, m_step2, m_step4, m_step5, m_step6, m_step7, m_step8,
                m_step9, m_step10, m_step11, m_step12, m_register, m_congratulations });
            foreach (GCanvas page in m_pages)
            {
                // Every page starts hidden; only ShowPage and Page_PrevClicked make one visible.
                page.Visible = false;
                GeneralTemplate.Add(page);
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// The page on show.
        /// </summary>
        public GCanvas CurrentPage
        {
            // Stack.Peek throws InvalidOperationException on an empty stack. Step 1 has no Prev
            // handler, so Page_PrevClicked never pops the last entry.
            get { return m_history.Peek(); }
        }

        private void ShowPage(GCanvas page)
        {
            // The current page is hidden before the new one is pushed, so only one page is ever
            // visible.
            if (m_history.Count > 0)
                CurrentPage.Visible = false;
            m_history.Push(page);
            page.Visible = true;
            GeneralTemplate.Refresh();
        }

        private void Page_NextClicked(object sender, MouseEventArgs e)
        {
            // The sender must be a page in m_pages. The last page raises FinishClicked rather than
            // NextClicked, so the index + 1 stays inside the list.
            ShowPage(m_pages[m_pages.IndexOf((GCanvas)sender) + 1]);
        }

        private void Page_PrevClicked(object sender, MouseEventArgs e)
        {
            // Popping hides the current page, and the new top, which is the page visited before
            // it, is shown again.
            m_history.Pop().Visible = false;
            CurrentPage.Visible = true;
            GeneralTemplate.Refresh();
        }

        /// <summary>
        /// The language is stored and its strings are loaded: every page takes the new texts.
        /// </summary>
        private void m_step1_NextClicked(object sender, MouseEventArgs e)
        {
            // Every page that implements IWizardLayout reloads its texts before step 2 appears;
            // other pages are skipped.
            foreach (GCanvas page in m_pages)
            {
                IWizardLayout layout = page as IWizardLayout;
                if (layout != null)
                    layout.UpdateAllTexts();
            }
            Page_NextClicked(sender, e);
        }

        /// <summary>
        /// Personalize goes through the pages; Skip takes the settings as they are and goes on to
        /// the registration; Factory settings puts every setting back to the factory profile
        /// (as a device switched off and on again) and goes on to the registration too.
        /// </summary>
        private void m_step2_NextClicked(object sender, MouseEventArgs e)
        {
            // There is no default branch, so any other SelectedOperation leaves step 2 on show.
            switch (m_step2.SelectedOperation)
            {
                case SetupOperation.Personalize:
                    Page_NextClicked(sender, e);
                    break;
                case SetupOperation.Skip:
                    ShowPage(m_register);
                    break;
                case SetupOperation.FactorySettings:
                    // The language chosen in step 1 is saved before the parameter file is deleted
                    // and read again, then written back, so it survives the reset.
                    int language = XmlData.SoftwareParams.Par[0].Language_ID;
                    XmlData.Delete_Software_Parameter_File();
                    XmlData.Read_Software_Parameter_File();
                    XmlData.SoftwareParams.Par[0].Language_ID = language;
                    ShowPage(m_register);
                    break;
            }
        }

        private void m_step4_NextClicked(object sender, MouseEventArgs e)
        {
            // Step 6's keyboard is updated here, before step 6 can be reached, so that page shows
            // the choice made on step 4.
            m_step6.UpdateKeyboard();
            Page_NextClicked(sender, e);
        }

        private void m_step6_GoToInputClicked(object sender, EventArgs e)
        {
            // The current text is sent before the input screen is shown, so the screen opens with
            // it.
            m_step6.SendCurrentTextToInputScreen();
            m_step6.ShowInputScreen();
            GeneralTemplate.Refresh();
        }

        private void m_step6_InputApplyClicked(object sender, EventArgs e)
        {
            // Apply copies the text back before hiding the screen. Cancel below only hides it,
            // which leaves step 6's text unchanged.
            m_step6.SetTextFromInputScreen();
            m_step6.HideInputScreen();
            GeneralTemplate.Refresh();
        }

        private void m_step6_InputCancelClicked(object sender, EventArgs e)
        {
            m_step6.HideInputScreen();
            GeneralTemplate.Refresh();
        }

        private void m_congratulations_FinishClicked(object sender, MouseEventArgs e)
        {
            // The settings file is written only here. Closing the wizard any other way writes
            // nothing from this class.
            XmlData.Write_Software_Parameter_File();
            Close();
        }

        #endregion
    }
}
