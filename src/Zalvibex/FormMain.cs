using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// The 800x600 main window: the title bar with the navigation buttons, the selected channel's
    /// menu forms, and the outputs of channel A and B. It owns the device's modules, their loops
    /// and the UI timer that drives both channels.
    /// </summary>
    public class FormMain : Form
    {
        #region ENUMS

        public enum MenuType { None, Home, Objectives, Indications, BodyArea, Cellular, Diagnostics, Therapies, Treatment, MemoryLoad, MemorySave }

        /// <summary>
        /// The modules send (int)ID as the channel byte.
        /// </summary>
        public enum Channel_ID { CH_A = 0, CH_B = 1 }

        /// <summary>
        /// Menus that belong to no channel.
        /// </summary>
        public enum Channel_Independent_Menu { MenuNone, Channels }

        #endregion

        #region VARIABLES

        public Channel Channel_A;
        public Channel Channel_B;
        public Channel SelectedChannel;

        public ELTModule ELTMod = new ELTModule();
        public USModule USMod = new USModule();
        public LASModule LASMod = new LASModule();
        public VacoModule VACMod = new VacoModule();
        public Encoders EncoderCheck = new Encoders();

        public FormVaco FormVaco;
        public FormOutputsMaximized FormOutputsMaximized;
        public PictureBox OutputCHA;
        public PictureBox OutputCHB;
        public PictureBox TitleTemplate;

        public bool bCO_Selected;
        public bool bALT_Sync_Selected;
        /// <summary>
        /// The outputs are shown enlarged (FormOutputsMaximized).
        /// </summary>
        public bool bLevel_6;
        public bool Blinking;
        public bool LaserKeyOK;
        public bool SyncVisible;
        public Channel_Independent_Menu Current_ChannelIndependent_Menu = Channel_Independent_Menu.MenuNone;

        private string Title = "";
        private Dictionary<Channel, string> ChannelTitles = new Dictionary<Channel, string>();
        private System.Windows.Forms.Timer UITimer;
        private int BlinkCounter;
        private bool Paused;

        // Navigation buttons of the title bar
        private Rectangle HomeButton = new Rectangle(5, 4, 70, 32);
        private Rectangle BackButton = new Rectangle(80, 4, 70, 32);
        private Rectangle Level6Button = new Rectangle(455, 4, 60, 32);
        private Rectangle SyncButton = new Rectangle(520, 0, 50, 40);
        private Rectangle StopButton = new Rectangle(585, 0, 50, 40);
        private Rectangle MemorySaveButton = new Rectangle(650, 4, 70, 32);
        private Rectangle MemoryLoadButton = new Rectangle(725, 4, 70, 32);
        private bool HomeVisible, BackVisible, Level6Visible, MemorySaveVisible, MemoryLoadVisible;
        public bool StopVisible;

        #endregion

        #region CTOR

        public FormMain()
        {
            Globals.FormMain = this;
            Bitmaps.LoadTherapyIcons();

            Text = "Zalvibex";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(0, 0, 800, 600);
            BackColor = Color.White;

            TitleTemplate = AddTemplate(this, new Rectangle(0, 0, 800, Globals.FormGeneral_Pos.Y), TitleTemplate_MouseDown);

            OutputCHA = AddTemplate(this, Globals.OutputCHA_Rect, Output_MouseDown);
            OutputCHB = AddTemplate(this, Globals.OutputCHB_Rect, Output_MouseDown);

            // The modules open their ports here; their loops start below, once the channels
            // exist.
            ELTMod.Init_ELTMod(this);
            USMod.Init_USMod(this);
            LASMod.Init_LASMod(this);

            FormVaco = new FormVaco(this);
            FormOutputsMaximized = new FormOutputsMaximized(this);
            Channel_A = new Channel(this, Channel_ID.CH_A);
            Channel_B = new Channel(this, Channel_ID.CH_B);
            SelectedChannel = Channel_A;

            Controls.Add(FormOutputsMaximized);
            Controls.Add(FormVaco);
            AddChannelForms(Channel_A);
            AddChannelForms(Channel_B);

            // Both channels start at Home.
            Channel_A.Init_Channel();
            Channel_B.Init_Channel();
            Channel_A.FormHome.Show();
            Channel_B.FormHome.Show();
            BringChannelToFront(Channel_A);
            DrawTitle(XmlData.Get_String(829));
            Show_Hide_Navigation_Buttons();

            StartThread(ELTMod.Handle_ET_Communication);
            StartThread(USMod.Handle_US_Communication);
            StartThread(LASMod.Handle_LA_Communication);
            StartThread(VACMod.HandleVacoCom);
            StartThread(EncoderCheck.CheckEncoders);

            UITimer = new System.Windows.Forms.Timer();
            UITimer.Interval = 100;
            UITimer.Tick += new EventHandler(UITimer_Tick);
            UITimer.Start();
        }

        /// <summary>
        /// A picture box of a form or panel that is drawn into its image and takes its touches.
        /// </summary>
        public static PictureBox AddTemplate(Control Parent, Rectangle Bounds, MouseEventHandler MouseDown)
        {
            PictureBox Template = new PictureBox();
            Template.Bounds = Bounds;
            Template.Image = new Bitmap(Bounds.Width, Bounds.Height);
            Template.MouseDown += MouseDown;
            Parent.Controls.Add(Template);
            return Template;
        }

        /// <summary>
        /// A channel's forms share one place; the memory form lies above the treatment form it
        /// saves from.
        /// </summary>
        private void AddChannelForms(Channel CH)
        {
            foreach (Control form in ChannelForms(CH))
            {
                form.Visible = false;
                Controls.Add(form);
            }
        }

        private Control[] ChannelForms(Channel CH)
        {
            return new Control[] { CH.FormMemory, CH.FormHome, CH.FormObjectives, CH.FormIndications, CH.FormBodyArea,
                CH.FormCellular, CH.FormDiagnostics, CH.FormTherapy, CH.FormTreatment };
        }

        private void BringChannelToFront(Channel CH)
        {
            Control[] forms = ChannelForms(CH);
            for (int i = forms.Length - 1; i >= 0; i--)
                forms[i].BringToFront();
            if (bLevel_6)
                FormOutputsMaximized.BringToFront();
        }

        private void StartThread(ThreadStart loop)
        {
            Thread thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region TIMER

        /// <summary>
        /// Drives each channel's module handlers by its therapy type, blinks and redraws the
        /// outputs.
        /// </summary>
        private void UITimer_Tick(object sender, EventArgs e)
        {
            foreach (Channel CH in new Channel[] { Channel_A, Channel_B })
            {
                switch (CH.SelectedTherapyType)
                {
                    case Channel.TherapyTypes.ET:
                        CH.Handle_ELT.Handle_ELT_Events();
                        break;
                    case Channel.TherapyTypes.US:
                        CH.Handle_US.Handle_US_Events();
                        break;
                    case Channel.TherapyTypes.LA:
                        CH.Handle_LA.Handle_LA_Events();
                        break;
                    case Channel.TherapyTypes.CO:
                        CH.Handle_ELT.Handle_ELT_Events();
                        CH.Handle_US.Handle_US_Events();
                        break;
                    case Channel.TherapyTypes.None:
                        // The partner of an alternating or synchronous treatment shows its
                        // intensity.
                        if (bALT_Sync_Selected)
                            CH.Handle_ELT.Handle_ELT_Events();
                        break;
                }
                if (CH.Current_Menu == MenuType.Treatment)
                    CH.FormTreatment.GenerateOutputWindowData();
            }
            FormVaco.Handle_Vaco_Status();

            if (ELT_Paused(SelectedChannel) != Paused)
            {
                Paused = !Paused;
                Show_Hide_Navigation_Buttons();
            }
            if (++BlinkCounter >= 5)
            {
                BlinkCounter = 0;
                Blinking = !Blinking;
            }
            Channel_A.DrawOutput_Channel_Output.Draw_Current_Output(SelectedChannel == Channel_A);
            Channel_B.DrawOutput_Channel_Output.Draw_Current_Output(SelectedChannel == Channel_B);
        }

        #endregion

        #region TITLE AND NAVIGATION

        public void DrawTitle(string Title)
        {
            this.Title = Title;
            DrawTitleBar();
        }

        private void DrawTitleBar()
        {
            Graphics g = Graphics.FromImage(TitleTemplate.Image);
            StringFormat Centered = new StringFormat();
            Centered.Alignment = StringAlignment.Center;
            Centered.LineAlignment = StringAlignment.Center;
            SolidBrush TextBrush = new SolidBrush(Globals.ColorText4);

            g.FillRectangle(new SolidBrush(Globals.ColorMainTitleBackground), 0, 0, TitleTemplate.Width, TitleTemplate.Height);
            g.DrawString(Title, Globals.FontBigTextTxt, TextBrush, new RectangleF(155, 0, 295, TitleTemplate.Height), Centered);

            DrawButton(g, HomeButton, HomeVisible, XmlData.Get_String(829));
            DrawButton(g, BackButton, BackVisible, "<");
            DrawButton(g, Level6Button, Level6Visible, bLevel_6 ? "-" : "+");
            DrawButton(g, MemorySaveButton, MemorySaveVisible, "M+");
            DrawButton(g, MemoryLoadButton, MemoryLoadVisible, "M");
            if (StopVisible)
                g.DrawImage(Bitmaps.Stop, StopButton);
            if (SyncVisible)
                g.DrawImage(ELTMod.bEnable_Synchronic ? Bitmaps.Synchronic_Selected : Bitmaps.Synchronic, SyncButton);

            g.Dispose();
            TitleTemplate.Refresh();
        }

        private void DrawButton(Graphics g, Rectangle r, bool Visible, string Text)
        {
            if (Visible)
                DrawButton(g, r, Text, Globals.FontTextBoldTxt, false);
        }

        /// <summary>
        /// A button of the screens: its text centred on the button colour, or on the selection
        /// colour while it is on.
        /// </summary>
        public static void DrawButton(Graphics g, Rectangle r, string Text, Font Font, bool On)
        {
            StringFormat Centered = new StringFormat();
            Centered.Alignment = StringAlignment.Center;
            Centered.LineAlignment = StringAlignment.Center;
            g.FillRectangle(new SolidBrush(On ? Globals.ColorSelection : Globals.ColorButton), r);
            g.DrawString(Text, Font, new SolidBrush(Globals.ColorText4), r, Centered);
        }

        /// <summary>
        /// Home and back while nothing runs on the selected channel, memory load at Home, memory
        /// save and enlarged outputs on the treatment screen.
        /// </summary>
        public void Show_Hide_Navigation_Buttons()
        {
            MenuType Menu = SelectedChannel.Current_Menu;
            // A paused electrotherapy or combination (still level 5) may be left.
            bool Running = SelectedChannel.CurrentLevel == 5 && Menu == MenuType.Treatment && !ELT_Paused(SelectedChannel);
            // From the memory save the way back is to the treatment, which keeps running.
            HomeVisible = Menu != MenuType.Home && Menu != MenuType.MemorySave && !Running;
            BackVisible = Menu != MenuType.Home && !Running;
            MemoryLoadVisible = Menu == MenuType.Home;
            MemorySaveVisible = Menu == MenuType.Treatment && SelectedChannel.FormTreatment.IsSaveEnable();
            Level6Visible = Menu == MenuType.Treatment;
            FormVaco.DrawLevel_1();
            ShowHideStopIcon();
            EnableDisableListItems();
        }

        /// <summary>
        /// The save button of the selected channel's treatment, as its IsSaveEnable finds it.
        /// </summary>
        public void Show_Hide_SaveButton(Channel CH, bool Enable)
        {
            bool Visible = CH.Current_Menu == MenuType.Treatment && Enable;
            if (CH != SelectedChannel || Visible == MemorySaveVisible)
                return;
            MemorySaveVisible = Visible;
            DrawTitleBar();
        }

        private bool ELT_Paused(Channel CH)
        {
            // A combination runs on while its ultrasound runs (ELT_Handling).
            if (CH.SelectedTherapyType == Channel.TherapyTypes.CO && (USMod.CurrentUSInfo.State == 2 || USMod.CurrentUSInfo.State == 3))
                return false;
            return (CH.SelectedTherapyType == Channel.TherapyTypes.ET || CH.SelectedTherapyType == Channel.TherapyTypes.CO) &&
                (CH.ID == Channel_ID.CH_A ? ELTMod.CurrentELTInfo.State_CHA : ELTMod.CurrentELTInfo.State_CHB) == 4;
        }

        /// <summary>
        /// The stop button shows while a treatment runs on either channel.
        /// </summary>
        public void ShowHideStopIcon()
        {
            StopVisible = Channel_A.CurrentLevel == 5 || Channel_B.CurrentLevel == 5;
            DrawTitleBar();
        }

        /// <summary>
        /// Both channels can be started together while each one is on an electrotherapy
        /// treatment of one channel.
        /// </summary>
        public void Show_Hide_SynchronicIcon()
        {
            SyncVisible = Channel_A.Current_Menu == MenuType.Treatment && Channel_B.Current_Menu == MenuType.Treatment &&
                Channel_A.SelectedTherapyType == Channel.TherapyTypes.ET && Channel_B.SelectedTherapyType == Channel.TherapyTypes.ET &&
                !bALT_Sync_Selected && XmlData.SoftwareParams.Par[0].Sync_Channels;
            if (!SyncVisible && ELTMod.bEnable_Synchronic)
            {
                ELTMod.bEnable_Synchronic = false;
                ELTMod.bSynchronic = true;
            }
            DrawTitleBar();
        }

        private void TitleTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            Channel CH = SelectedChannel;
            if (HomeVisible && HomeButton.Contains(e.Location))
            {
                CH.GotoMenu(MenuType.Home, true, false, true);
            }
            else if (BackVisible && BackButton.Contains(e.Location))
            {
                GoBack(CH);
            }
            else if (MemoryLoadVisible && MemoryLoadButton.Contains(e.Location))
            {
                CH.Previous_Menu = CH.Current_Menu;
                CH.GotoMenu(MenuType.MemoryLoad, true, false, true);
            }
            else if (MemorySaveVisible && MemorySaveButton.Contains(e.Location))
            {
                CH.Previous_Menu = CH.Current_Menu;
                CH.GotoMenu(MenuType.MemorySave, true, false, true);
            }
            else if (Level6Visible && Level6Button.Contains(e.Location))
            {
                Set_Level_6(!bLevel_6);
            }
            else if (StopVisible && StopButton.Contains(e.Location))
            {
                StopTreatment(CH);
            }
            else if (SyncVisible && SyncButton.Contains(e.Location))
            {
                ELTMod.bEnable_Synchronic = !ELTMod.bEnable_Synchronic;
                ELTMod.bSynchronic = true;
                DrawTitleBar();
            }
        }

        /// <summary>
        /// Back climbs the levels of a list, then returns to the menu the channel came from.
        /// </summary>
        private void GoBack(Channel CH)
        {
            if (CH.Current_Menu != MenuType.Treatment && CH.Current_Menu != MenuType.MemoryLoad && CH.Current_Menu != MenuType.MemorySave)
            {
                FormLevel123 List = CurrentListForm(CH);
                if (List != null && List.LevelUp())
                    return;
            }
            MenuType Target = CH.Previous_Menu;
            if (Target == MenuType.None || Target == CH.Current_Menu)
                Target = MenuType.Home;
            CH.Previous_Menu = Target == MenuType.Indications && CH.FormIndications.UseBodyAreaList ? MenuType.BodyArea : MenuType.Home;
            CH.GotoMenu(Target, Target == MenuType.Home, false, true);
        }

        private FormLevel123 CurrentListForm(Channel CH)
        {
            switch (CH.Current_Menu)
            {
                case MenuType.Objectives: return CH.FormObjectives;
                case MenuType.Indications: return CH.FormIndications;
                case MenuType.BodyArea: return CH.FormBodyArea;
                case MenuType.Cellular: return CH.FormCellular;
                case MenuType.Diagnostics: return CH.FormDiagnostics;
                case MenuType.Therapies: return CH.FormTherapy;
                default: return null;
            }
        }

        #endregion

        #region CHANNELS

        private void Output_MouseDown(object sender, MouseEventArgs e)
        {
            Select_Channel(sender == OutputCHA ? Channel_A : Channel_B);
        }

        /// <summary>
        /// The selected channel's menu is the one shown; a combination treatment always belongs
        /// to channel A.
        /// </summary>
        public void Select_Channel(Channel CH)
        {
            if (bCO_Selected)
                CH = Channel_A;
            if (CH == SelectedChannel)
                return;
            ChannelTitles[SelectedChannel] = Title;
            SelectedChannel = CH;
            BringChannelToFront(CH);
            FormVaco.DrawLevel_1();
            string ChannelTitle;
            DrawTitle(ChannelTitles.TryGetValue(CH, out ChannelTitle) ? ChannelTitle : XmlData.Get_String(829));
            Show_Hide_Navigation_Buttons();
        }

        public Channel OtherChannel(Channel CH)
        {
            return CH == Channel_A ? Channel_B : Channel_A;
        }

        /// <summary>
        /// Takes the other channel off its treatment when this one needs both outputs or the
        /// module the other one uses: combination, alternating or synchronous, two-channel
        /// programs, and the one ultrasound and laser module.
        /// </summary>
        public void ClearOtherChannel(Channel CH)
        {
            Channel Other = OtherChannel(CH);
            if (Other.Current_Menu != MenuType.Treatment)
                return;
            Channel.TherapyTypes Type = CH.SelectedTherapyType, OtherType = Other.SelectedTherapyType;
            bool UsesUS = Type == Channel.TherapyTypes.US || Type == Channel.TherapyTypes.CO;
            bool OtherUsesUS = OtherType == Channel.TherapyTypes.US || OtherType == Channel.TherapyTypes.CO;
            bool Conflict = bCO_Selected || CH.CurrentELTParameters.Alternating_Channels || CH.CurrentELTParameters.Synchronised_Channels ||
                (CH.SelectedProgram != null && XmlData.Get2ChMode(CH.SelectedProgramNumber)) ||
                (UsesUS && OtherUsesUS) || (Type == Channel.TherapyTypes.LA && OtherType == Channel.TherapyTypes.LA);
            if (!Conflict)
                return;

            Other.Disable_HW_Module();
            Other.SelectedTherapyType = Channel.TherapyTypes.None;
            Other.FormTreatment.Clean_Treatment();
            Other.FormTreatment.Leave_Treatment();
            Other.Current_Menu = MenuType.Home;
            Other.Previous_Menu = MenuType.None;
            Other.FormHome.InitHomeForm();
            Other.FormHome.Show();
            ChannelTitles[Other] = XmlData.Get_String(829);
            ShowHideStopIcon();
        }

        /// <summary>
        /// With the copy setting, an electrotherapy program of one channel starts on the other
        /// channel too, with the same values; with the synchronous setting both start together.
        /// </summary>
        public void Copy_To_Other_Channel(Channel CH)
        {
            Channel Other = OtherChannel(CH);
            if (!XmlData.SoftwareParams.Par[0].Copy_Channels || CH.SelectedTherapyType != Channel.TherapyTypes.ET ||
                bALT_Sync_Selected || XmlData.Get2ChMode(CH.SelectedProgramNumber) || Other.Current_Menu == MenuType.Treatment)
                return;
            Other.SelectedProgramNumber = CH.SelectedProgramNumber;
            Other.Previous_Menu = CH.Previous_Menu;
            Other.GotoMenu(MenuType.Treatment, true, true, true);
            // The other channel's treatment drew its title: it is kept for its selection.
            ChannelTitles[Other] = Title;
            BringChannelToFront(SelectedChannel);
            if (XmlData.SoftwareParams.Par[0].Sync_Channels)
            {
                ELTMod.bEnable_Synchronic = true;
                ELTMod.bSynchronic = true;
                DrawTitleBar();
            }
        }

        /// <summary>
        /// A combination picked on channel B runs on channel A.
        /// </summary>
        public void StartOnChannelA(int ProgNr)
        {
            Channel_A.SelectedProgramNumber = ProgNr;
            Channel_A.Previous_Menu = Channel_B.Previous_Menu;
            Channel_B.Previous_Menu = MenuType.None;
            SelectedChannel = Channel_A;
            BringChannelToFront(Channel_A);
            Channel_A.GotoMenu(MenuType.Treatment, true, false, true);
        }

        /// <summary>
        /// Items of the other channel's modules are disabled while a channel holds them.
        /// </summary>
        public void EnableDisableListItems()
        {
            Set_Enabled_Items(Channel_A, Channel_B);
            Set_Enabled_Items(Channel_B, Channel_A);
        }

        private void Set_Enabled_Items(Channel CH, Channel Other)
        {
            Channel.TherapyTypes OtherType = Other.SelectedTherapyType;
            bool Free = OtherType == Channel.TherapyTypes.None && !bCO_Selected && !bALT_Sync_Selected;
            CH.US_Enabled = OtherType != Channel.TherapyTypes.US && OtherType != Channel.TherapyTypes.CO && !bCO_Selected;
            CH.PH_Enabled = CH.US_Enabled;
            CH.LA_Enabled = OtherType != Channel.TherapyTypes.LA;
            CH.CO_Enabled = Free;
            CH.TWO_CH_Enabled = Free;
            CH.ALT_CH_Enabled = Free;
            CH.SD_Enabled = Free;
            CH.ET_Enabled = !bALT_Sync_Selected && !bCO_Selected || Other.SelectedTherapyType == Channel.TherapyTypes.None;
            CH.IO_Enabled = CH.ET_Enabled;
            FormLevel123 List = CurrentListForm(CH);
            if (List != null)
                List.DrawFormElements();
        }

        #endregion

        #region TREATMENT

        /// <summary>
        /// The stop button pauses the selected channel's running treatment.
        /// </summary>
        private void StopTreatment(Channel CH)
        {
            if (CH.CurrentLevel != 5)
                CH = OtherChannel(CH);
            if (CH.SelectedTherapyType == Channel.TherapyTypes.ET || bCO_Selected)
                ELTMod.bPause = Convert.ToInt32(CH.ID);
            if (CH.SelectedTherapyType == Channel.TherapyTypes.US || bCO_Selected)
            {
                CH.CurrentUSParameters.Set_Intensity = 0;
                USMod.bSet_Intensity_Duty = Convert.ToInt32(CH.ID);
                USMod.bPause = true;
            }
            if (CH.SelectedTherapyType == Channel.TherapyTypes.LA)
                LASMod.bStart_Waiting = true;
            Force_RotaryValue(0, CH.ID);
        }

        /// <summary>
        /// End of a treatment: the end sound, the knob back to zero and the channel ready for a
        /// new run.
        /// </summary>
        public void Handle_EOT(Channel CH)
        {
            // A sequence of the memory runs its steps one after the other; the next step follows
            // once the handler that ended this one has finished with the step's module.
            if (CH.FormTreatment.bIsCustom && CH.SelectedSequenceNumber < CH.FormTreatment.NrOfSequences - 1)
            {
                BeginInvoke(new MethodInvoker(CH.FormTreatment.Next_Step));
                return;
            }
            Sounds.Loop_Wav_5 = 3;
            Force_RotaryValue(0, CH.ID);
            CH.FormTreatment.DrawLevel_1();
            CH.FormTreatment.ParamsTemplate.Refresh();
            Show_Hide_Navigation_Buttons();
        }

        public void Force_RotaryValue(int Value, Channel_ID ID)
        {
            if (ID == Channel_ID.CH_A)
                EncoderCheck.Force_EncoderValue_CHA(Value);
            else
                EncoderCheck.Force_EncoderValue_CHB(Value);
        }

        /// <summary>
        /// Tells the electrotherapy module which channels treat with the vacuum pump.
        /// </summary>
        public void Update_Treatment_Vaco_Status(bool CHA_Vacuum, bool CHB_Vacuum)
        {
            Channel_A.CurrentELTParameters.Vacuum_On_Off = CHA_Vacuum;
            Channel_B.CurrentELTParameters.Vacuum_On_Off = CHB_Vacuum;
            ELTMod.bSet_Vacuum_CHA = true;
            ELTMod.bSet_Vacuum_CHB = true;
        }

        /// <summary>
        /// Shows both outputs enlarged over the menus, or back in their normal place.
        /// </summary>
        public void Set_Level_6(bool Enlarged)
        {
            bLevel_6 = Enlarged;
            Channel_A.DrawOutput_Channel_Output.SetGraphics(Enlarged ? FormOutputsMaximized.OutputCHA.Image : OutputCHA.Image);
            Channel_B.DrawOutput_Channel_Output.SetGraphics(Enlarged ? FormOutputsMaximized.OutputCHB.Image : OutputCHB.Image);
            FormOutputsMaximized.Visible = Enlarged;
            if (Enlarged)
                FormOutputsMaximized.BringToFront();
            FormVaco.DrawLevel_1();
            DrawTitleBar();
        }

        #endregion
    }
}
