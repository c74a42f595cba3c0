/*
 * Runs one channel's treatment screen. InitParamsForm starts the program at its first sequence
 * step, builds four parameter lists from the therapy's positions and the program's values, stores
 * them in the channel's module structures and picks a sub window. DrawLevel_1 paints the state bar
 * and the normal or expert rows into a bitmap template. Clicks on a row or on the button strip
 * open FormParams or a sub window, and an accepted value is written back into its list and sent to
 * the module. The list arrays, EditedList/EditedIndex and ShownButtons are shared between drawing,
 * mouse handlers and GenerateOutputWindowData, and the lists stay null until GetParameterList
 * first runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalvibex.Datafiles;

namespace Zalvibex
{
    /// <summary>
    /// The treatment screen of a channel: the parameters of the selected program and sequence step
    /// on the left (ParamsTemplate), the sub windows and their buttons on the right. It builds the
    /// parameter lists from ParameterPositions and the program's sequence values, sends a changed
    /// parameter through Channel.Update_HW_Module_Parameter and fills the channel's output data.
    /// </summary>
    public class FormTreatment : UserControl
    {
        #region VARIABLES

        /// <summary>
        /// Its Image is the bitmap DrawLevel_1 paints into, and ParamsTemplate_MouseDown maps
        /// clicks on it to parameter rows.
        /// </summary>
        public PictureBox ParamsTemplate;
        /// <summary>
        /// The button strip at (308, 302). DrawButtons paints it and ButtonsTemplate_MouseDown
        /// hit-tests it with the same ButtonRect layout.
        /// </summary>
        private PictureBox ButtonsTemplate;

        /// <summary>
        /// Filled by GetParameterList according to each position's ListType: 0 normal, 1 full
        /// expert, 2 hidden, 3 expert times. Once built, each is an array (possibly empty), never
        /// null, and only element 0 carries NrOfPars.
        /// </summary>
        public FormParams.ParameterStructure[] NormalParameterList;
        public FormParams.ParameterStructure[] Full_ExpertParameterList;
        public FormParams.ParameterStructure[] HiddenParameterList;
        public FormParams.ParameterStructure[] ExpertTimeList;

        /// <summary>
        /// Step count of the selected program. Above 1 it adds the step line to the left side and
        /// makes Edit_Parameter refuse every edit.
        /// </summary>
        public int NrOfSequences;
        /// <summary>
        /// 1 while a combination treatment runs, else 0.
        /// </summary>
        public byte CombinationTherapyState;
        /// <summary>
        /// Set in InitParamsForm from the first step's therapy. It adds the Confirm button, makes
        /// SDWindow the curve window, and makes Init_SD and an accepted value request a board pulse
        /// time.
        /// </summary>
        public bool bIsDiagnostics;
        public bool bIsIO;
        public bool bIsPH;
        public bool bIsCustom;
        /// <summary>
        /// The sequence steps are changed by hand rather than by the module.
        /// </summary>
        public bool IsManualStep;
        /// <summary>
        /// Snapshot taken in InitParamsForm. IsSaveEnable also requires the probe to still be
        /// connected when it is called.
        /// </summary>
        public bool LaserProbeEnabled;

        public Warnings Handle_Warnings;
        public LasKeyWindow LaserKeyWindow;
        public HlpWindow HelpWindow;
        public InfoWindow InfoWindow;
        public ETPLWindow ETPLWindow;
        public NMESWindow NMESWindow;
        public SDWindow SDWindow;
        public VectWindow VectWindow;
        public DiagResultWindow DiagResultWindow;
        public FormParams FormParams;

        private Channel ThisChannel;
        private FormMain FormMain;
        /// <summary>
        /// The list the parameter rows show: the normal list, or the expert list.
        /// </summary>
        private bool ShowExpert;
        /// <summary>
        /// The array and row that FormParams is editing, remembered so FormParams_Value_Accepted
        /// writes into that same element.
        /// </summary>
        private FormParams.ParameterStructure[] EditedList;
        private int EditedIndex;

        /// <summary>
        /// Pulse times of the eighteen rectangular S-D curve points in microseconds, as the board
        /// reported them.
        /// </summary>
        private int[] SD_PulseTimes = new int[18];

        /// <summary>
        /// Row geometry shared by DrawLevel_1 and ParamsTemplate_MouseDown: row i spans Y = 80 +
        /// 40·i up to 119 + 40·i. Drawing and hit testing only agree while both use these
        /// constants.
        /// </summary>
        private const int ParamsWidth = 300;
        private const int RowHeight = 40;
        private const int FirstRowY = 80;

        /// <summary>
        /// The enum value also selects the button's label: DrawButtons shows string 3150 plus the
        /// value, so reordering the members changes the labels.
        /// </summary>
        private enum Buttons { Help, Info, Electrodes, Curve, Expert, Confirm }
        /// <summary>
        /// Rebuilt by every DrawButtons. The click handler relies on it holding the order last
        /// drawn.
        /// </summary>
        private List<Buttons> ShownButtons = new List<Buttons>();

        #endregion

        #region CTOR

        /// <summary>
        /// Every sub window exists before Clean_Treatment runs at the end, because that method
        /// hides all of them and clears the warnings. The parameter lists stay null until
        /// InitParamsForm calls GetParameterList.
        /// </summary>
        public FormTreatment(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
            Size = new Size(800, Globals.FormGeneral_Height);
            Visible = false;
            BackColor = Color.White;

            ParamsTemplate = FormMain.AddTemplate(this, new Rectangle(0, 0, ParamsWidth, Height), ParamsTemplate_MouseDown);
            ButtonsTemplate = FormMain.AddTemplate(this, new Rectangle(308, 302, 480, 32), ButtonsTemplate_MouseDown);

            Handle_Warnings = new Warnings(ThisChannel, FormMain, this);

            HelpWindow = (HlpWindow)AddSubWindow(new HlpWindow());
            InfoWindow = (InfoWindow)AddSubWindow(new InfoWindow());
            ETPLWindow = (ETPLWindow)AddSubWindow(new ETPLWindow());
            ETPLWindow.ETPL_SelectionIndex_Changed += new EventHandler(ETPLWindow_SelectionIndex_Changed);
            // NMESWindow is initialised with the ExpertTimes type before it is added. AddSubWindow
            // runs the default InitSubWindow(true) only on windows whose SubWindowTemplate is
            // still null.
            NMESWindow = new NMESWindow();
            NMESWindow.InitSubWindow(true, NMESWindow.WindowType.ExpertTimes);
            NMESWindow.NMES_SelectionIndex_Changed += new EventHandler(NMESWindow_SelectionIndex_Changed);
            AddSubWindow(NMESWindow);
            SDWindow = (SDWindow)AddSubWindow(new SDWindow());
            VectWindow = (VectWindow)AddSubWindow(new VectWindow());
            DiagResultWindow = (DiagResultWindow)AddSubWindow(new DiagResultWindow());
            LaserKeyWindow = (LasKeyWindow)AddSubWindow(new LasKeyWindow());
            LaserKeyWindow.LaserKey_Entered += new EventHandler(LaserKeyWindow_LaserKey_Entered);

            // FormParams sits at the same place as the sub windows and is one of the controls
            // Hide_SubWindows hides, so opening any sub window also closes an open edit panel.
            FormParams = new FormParams(this);
            FormParams.Location = new Point(308, 0);
            FormParams.Value_Accepted += new EventHandler(FormParams_Value_Accepted);
            Controls.Add(FormParams);
            Clean_Treatment();
        }

        /// <summary>
        /// Places the window on the right side, hidden. It returns the same object so the
        /// constructor can cast it back to its own type.
        /// </summary>
        private SubWindow AddSubWindow(SubWindow Window)
        {
            if (Window.SubWindowTemplate == null)
                Window.InitSubWindow(true);
            Window.Location = new Point(308, 0);
            Window.Visible = false;
            Controls.Add(Window);
            Window.BringToFront();
            return Window;
        }

        #endregion

        #region PARAMETER LISTS

        /// <summary>
        /// Builds the four parameter lists of the selected sequence step: for each position of the
        /// step's therapy, its definition and the program's value (sequence column 4 + position).
        /// </summary>
        public void GetParameterList()
        {
            List<FormParams.ParameterStructure>[] Lists = new List<FormParams.ParameterStructure>[4];
            for (int i = 0; i < 4; i++)
                Lists[i] = new List<FormParams.ParameterStructure>();

            // Without a selected program, all four lists come out empty rather than null, so later
            // Length checks still work.
            if (ThisChannel.SelectedProgram != null)
            {
                // SelectedSequenceNumber must already point at the step to show: InitParamsForm
                // sets it to 0, and Next_Step increments it before calling here.
                Programs.SequenceRow Seq = ThisChannel.SelectedProgram.GetSequenceRows()[ThisChannel.SelectedSequenceNumber];
                ParameterPositions.PositionsRow[] Positions = XmlData.XMLParameterPositions.Ther.FindByID(Seq.Ther).GetPositionsRows();
                for (int k = 0; k < Positions.Length; k++)
                {
                    ProgramParameters.ParameterRow Def = XmlData.XMLProgramParameters.Parameter.FindByID(Positions[k].ParNr);
                    FormParams.ParameterStructure Par = new FormParams.ParameterStructure();
                    Par.ParNr = Positions[k].ParNr;
                    // A step's values start at column 4 of its sequence row, so position k = 2
                    // reads Seq[6]. The order of positions must therefore match the order of the
                    // value columns.
                    Par.Value = (int)Seq[k + 4];
                    Par.Var_Min = Def.Var_Min;
                    Par.Var_Max = Def.Var_Max;
                    Par.Step = Def.Step;
                    Par.DpMode = Def.DpMode;
                    Par.Unit = Def.Unit;
                    Par.StrNr = Def.StrNr;
                    Par.REG12 = Def.StrNr;
                    Par.Enabled = true;
                    // ListType 0 to 3 picks the target list. Any other value throws an
                    // IndexOutOfRangeException here.
                    Lists[Positions[k].ListType].Add(Par);
                }
            }

            NormalParameterList = ToParameterArray(Lists[0]);
            Full_ExpertParameterList = ToParameterArray(Lists[1]);
            HiddenParameterList = ToParameterArray(Lists[2]);
            ExpertTimeList = ToParameterArray(Lists[3]);
        }

        private static FormParams.ParameterStructure[] ToParameterArray(List<FormParams.ParameterStructure> List)
        {
            // Only the first element records the list length: five parameters give
            // Array[0].NrOfPars = 5. An empty list returns an empty array with no count set.
            FormParams.ParameterStructure[] Array = List.ToArray();
            if (Array.Length > 0)
                Array[0].NrOfPars = Array.Length;
            return Array;
        }

        /// <summary>
        /// Index of the parameter in the list, -1 if it is not there.
        /// </summary>
        public int FindParIndexByParNr(FormParams.ParameterStructure[] ParameterList, int ParNr)
        {
            // A null list and an absent ParNr both give -1. If the list holds duplicates, the
            // first match wins.
            if (ParameterList != null)
                for (int i = 0; i < ParameterList.Length; i++)
                    if (ParameterList[i].ParNr == ParNr)
                        return i;
            return -1;
        }

        /// <summary>
        /// Index of the treatment time (parameter 6, 7, 8 or 1028) in the normal list.
        /// </summary>
        public int GetTreatmentTimeIndex()
        {
            // The numbers are tried in this order, so a list holding both 7 and 1028 returns the
            // index of 7, wherever each one sits in the list.
            foreach (int ParNr in new int[] { 6, 7, 8, 1028 })
            {
                int Index = FindParIndexByParNr(NormalParameterList, ParNr);
                if (Index != -1)
                    return Index;
            }
            return -1;
        }

        private IEnumerable<FormParams.ParameterStructure[]> AllLists()
        {
            // This order is the order Apply_Parameters sends in. The hidden list is included here,
            // but CopyValues and the info window leave it out.
            return new FormParams.ParameterStructure[][] { NormalParameterList, Full_ExpertParameterList, HiddenParameterList, ExpertTimeList };
        }

        /// <summary>
        /// Every parameter goes into the channel's module structures; none is sent on its own.
        /// </summary>
        private void Apply_Parameters()
        {
            foreach (FormParams.ParameterStructure[] List in AllLists())
                foreach (FormParams.ParameterStructure Par in List)
                    ThisChannel.Update_HW_Module_Parameter(Par.ParNr, Par.Value, false);
        }

        /// <summary>
        /// The value of a parameter as the screen shows it: options (DpMode 2) by their text, all
        /// else as the memory rows show it.
        /// </summary>
        public string ConstructParamValueString(FormParams.ParameterStructure[] ParameterList, int ParameterIndex, FormParams.ValueType Value_Type)
        {
            FormParams.ParameterStructure Par = ParameterList[ParameterIndex];
            // Min and Max show the definition's limits, and any other type shows the current
            // value.
            double Value = Value_Type == FormParams.ValueType.Min ? Par.Var_Min : Value_Type == FormParams.ValueType.Max ? Par.Var_Max : Par.Value;
            // Every mode except 2 is formatted by the memory rows' layout, so both screens show
            // numbers the same way.
            if (Par.DpMode != 2)
                return Memory.MemoryRowLayout.ConstructParamValueString(ParameterList, ParameterIndex, Value_Type);
            // For options, the value is cast to int, so 2.7 is looked up as option 2. The first
            // row with this ParNr and value supplies the text; if none matches, the bare number is
            // shown.
            foreach (SpecialParameters.OptionRow Row in XmlData.XMLSpecialParameters.Option.Rows)
                if (Row.ParNr == Par.ParNr && Row.Value == (int)Value)
                    return XmlData.Get_String(Row.StrNr);
            return Value.ToString();
        }

        #endregion

        #region TREATMENT

        /// <summary>
        /// Prepares the screen for the channel's program: its lists, the kind of treatment, the
        /// module structures, the windows it offers. With CopyChannel the values of the other
        /// channel's same program are taken over.
        /// </summary>
        public void InitParamsForm(bool CopyChannel)
        {
            // Each program starts at its first step. GetParameterList below reads this number, so
            // it is reset first.
            ThisChannel.SelectedSequenceNumber = 0;
            Program P = ThisChannel.SelectedProgram;
            int Ther = P.GetSequenceRows()[0].Ther;
            NrOfSequences = P.SequenceCount;
            bIsCustom = P.ID >= 1000;
            bIsDiagnostics = XmlData.IsDiagnostic(Ther);
            bIsIO = XmlData.IsIO(Ther);
            // bIsPH is decided from the hardware program ID; the diagnostics and IO flags come
            // from the first step's therapy.
            bIsPH = XmlData.IsPH(ThisChannel.m_hardwareProgramID);
            IsManualStep = false;
            ShowExpert = false;
            CombinationTherapyState = 0;
            Handle_Warnings.ClearWarnings();

            // Order matters here. The lists are rebuilt, the other channel's values are laid over
            // them, and only then does Apply_Parameters store the result, so copied values reach
            // the module structures too.
            GetParameterList();
            if (CopyChannel)
            {
                // A list the other screen has not built yet (null) copies nothing. The hidden list
                // is never copied, so hidden parameters keep this program's own values.
                Channel Other = ThisChannel.ID == FormMain.Channel_ID.CH_A ? FormMain.Channel_B : FormMain.Channel_A;
                CopyValues(Other.FormTreatment.NormalParameterList, NormalParameterList);
                CopyValues(Other.FormTreatment.Full_ExpertParameterList, Full_ExpertParameterList);
                CopyValues(Other.FormTreatment.ExpertTimeList, ExpertTimeList);
            }
            Apply_Parameters();

            // Electrotherapy waits for the module (level 3 until it reports ready); ultrasound
            // and laser are ready at once.
            ThisChannel.CurrentLevel = (byte)(ThisChannel.SelectedTherapyType == Channel.TherapyTypes.ET || FormMain.bCO_Selected ? 3 : 4);
            ThisChannel.CurrentLevel_CO_ELT = 3;
            ThisChannel.CurrentLevel_CO_US = 4;
            LaserProbeEnabled = FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe != LASModule.LaserProbes.None;
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA && LaserProbeEnabled)
                FormMain.LASMod.LasConnectionState = 1;
            // Clear_US_Parameters dropped the active ultrasound head: the attached one is taken again.
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.US || FormMain.bCO_Selected)
                ThisChannel.Handle_US.ScanForValidUSHead();

            // Placements must be loaded before Show_Default_Window, which offers the electrode
            // window only for a non-empty list. Init_SD relies on bIsDiagnostics having been set
            // above.
            Load_Electrode_Placements();
            Init_SD();
            Hide_SubWindows();
            // The laser stays locked until the key code is entered.
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA && !FormMain.LaserKeyOK)
            {
                LaserKeyWindow.ClearStrLaserKey();
                LaserKeyWindow.CorrectLaserConnected = LaserProbeEnabled;
                LaserKeyWindow.DrawFormElements();
                LaserKeyWindow.Show();
            }
            else
                Show_Default_Window();

            // The output data and the left side are built once the lists, the level and the
            // windows are in place.
            GenerateOutputWindowData();
            DrawLevel_1();
        }

        private static void CopyValues(FormParams.ParameterStructure[] From, FormParams.ParameterStructure[] To)
        {
            if (From == null)
                return;
            // Matching is by ParNr, not by position. A target parameter missing from the source
            // keeps its own value, and with duplicate ParNr in the source the last one wins.
            for (int i = 0; i < To.Length; i++)
                foreach (FormParams.ParameterStructure Par in From)
                    if (Par.ParNr == To[i].ParNr)
                        To[i].Value = Par.Value;
        }

        /// <summary>
        /// Resets what a treatment left: its windows, warnings and output values.
        /// </summary>
        public void Clean_Treatment()
        {
            // This method also runs at the end of the constructor, so everything it touches must
            // exist by then.
            Hide_SubWindows();
            Handle_Warnings.ClearWarnings();
            CombinationTherapyState = 0;
            // An alternating or synchronous treatment of this channel ends with it.
            if (ThisChannel.CurrentELTParameters.Alternating_Channels || ThisChannel.CurrentELTParameters.Synchronised_Channels)
            {
                FormMain.bALT_Sync_Selected = false;
                FormMain.OtherChannel(ThisChannel).CurrentLevel = 3;   // the other output ran with it
                ThisChannel.CurrentELTParameters.Alternating_Channels = false;
                ThisChannel.CurrentELTParameters.Synchronised_Channels = false;
            }
            // Level 3 falls to the default case of LevelColor and LevelText.
            ThisChannel.CurrentLevel = 3;
            ThisChannel.CurrentOutputData.Warning = "";
            ThisChannel.CurrentOutputData.Advice = "";
            ThisChannel.CurrentOutputData.TreatmentTime_Tot = "";
            ThisChannel.CurrentOutputData.TreatmentTime_Seq = "";
            ThisChannel.CurrentOutputData.IntensityBarLength = 0;
            ThisChannel.CurrentOutputData.Intensity_Value = "";
            ThisChannel.CurrentOutputData.LaserDetection = false;
            // The looping sounds stop. GenerateOutputWindowData turns Loop_Wav_4_NO_US on again
            // only while an ultrasound treatment runs with no active head.
            Sounds.Loop_Wav_2 = false;
            Sounds.Loop_Wav_4_US = false;
            Sounds.Loop_Wav_4_NO_US = false;
        }

        /// <summary>
        /// The treatment screen goes away; GotoMenu does not hide it.
        /// </summary>
        public void Leave_Treatment()
        {
            // Level 6 is switched off through FormMain before hiding, so it does not stay set with
            // the screen gone.
            if (FormMain.bLevel_6)
                FormMain.Set_Level_6(false);
            Hide();
        }

        /// <summary>
        /// The electrotherapy module has the program: the treatment is ready to start.
        /// </summary>
        public void Handle_ELT_Init_Finished()
        {
            GenerateOutputWindowData();
            DrawLevel_1();
            FormMain.Show_Hide_Navigation_Buttons();
        }

        /// <summary>
        /// The module went on to another sequence step: its parameters are shown.
        /// </summary>
        public void Handle_ETModule_Sequence_Change()
        {
            GetParameterList();
            // SelectedSequenceNumber must already hold the new step, and the values are only read
            // here, not applied. End_Of_Seq is true on the last step: with 3 steps, at step index
            // 2.
            Handle_Warnings.End_Of_Seq = ThisChannel.SelectedSequenceNumber == NrOfSequences - 1;
            DrawLevel_1();
            GenerateOutputWindowData();
        }

        /// <summary>
        /// The next step of a memory sequence goes to the module.
        /// </summary>
        public void Next_Step()
        {
            // The incremented number must still index one of the program's sequence rows, because
            // GetOriginalProgramID and GetParameterList both use it.
            ThisChannel.SelectedSequenceNumber++;
            ThisChannel.m_hardwareProgramID = ThisChannel.SelectedProgram.GetOriginalProgramID(ThisChannel.SelectedSequenceNumber);
            // A step of another therapy runs on its own module, cleared as a new treatment's.
            Channel.TherapyTypes Type = ThisChannel.Get_TherapyType(ThisChannel.SelectedTherapyNumber);
            // The old module is disabled before the type changes. The new type's parameters are
            // cleared before Apply_Parameters fills them from the new step.
            if (Type != ThisChannel.SelectedTherapyType)
            {
                ThisChannel.Disable_HW_Module();
                ThisChannel.SelectedTherapyType = Type;
                if (Type == Channel.TherapyTypes.LA)
                    ThisChannel.Clear_LAS_Parameters();
                if (Type == Channel.TherapyTypes.US)
                {
                    ThisChannel.Clear_US_Parameters();
                    ThisChannel.Handle_US.ScanForValidUSHead();
                }
                if (Type == Channel.TherapyTypes.ET)
                    ThisChannel.Clear_ELT_Parameters();
                FormMain.Show_Hide_Navigation_Buttons();
            }
            GetParameterList();
            // Values are stored in the channel's structures before Init_HW_Module runs for this
            // step.
            Apply_Parameters();
            ThisChannel.CurrentLevel = (byte)(ThisChannel.SelectedTherapyType == Channel.TherapyTypes.ET || FormMain.bCO_Selected ? 3 : 4);
            ThisChannel.Init_HW_Module();
            // Its intensity starts from nothing, as a treatment's opened from the list.
            FormMain.Force_RotaryValue(0, ThisChannel.ID);
            DrawLevel_1();
            GenerateOutputWindowData();
        }

        /// <summary>
        /// A program that may be saved to the memory: a laser program with its probe, an ultrasound
        /// one with a head, any other. The save button follows at once.
        /// </summary>
        public bool IsSaveEnable()
        {
            // A laser program needs its probe both at InitParamsForm and now. An ultrasound
            // program or a combination needs a head on channel A or B, and any other type needs
            // only a program. Example: an ultrasound program with a head on channel B alone is
            // enabled.
            Channel.TherapyTypes Type = ThisChannel.SelectedTherapyType;
            USModule.USInfo US = FormMain.USMod.CurrentUSInfo;
            bool Enable = ThisChannel.SelectedProgram != null &&
                (Type != Channel.TherapyTypes.LA || (LaserProbeEnabled && FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe != LASModule.LaserProbes.None)) &&
                ((Type != Channel.TherapyTypes.US && !FormMain.bCO_Selected) || US.Connected_USHead_CHA != USModule.USHeads.None || US.Connected_USHead_CHB != USModule.USHeads.None);
            FormMain.Show_Hide_SaveButton(ThisChannel, Enable);
            return Enable;
        }

        /// <summary>
        /// The ultrasound head's size sets the highest intensity.
        /// </summary>
        public void Change_HeadSize_Parameter()
        {
            Channel ParameterChannel = FormMain.bCO_Selected ? FormMain.Channel_A : ThisChannel;
            // In a combination the ultrasound parameters live on channel A, where
            // GenerateOutputWindowData also reads them. A large head gives 20; any other state,
            // including no head, gives 30. Set_Intensity is shown in tenths, so these match 2.0
            // and 3.0.
            ParameterChannel.CurrentUSParameters.Max_Intensity = (byte)(FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large ? 20 : 30);
        }

        /// <summary>
        /// In a combination the ultrasound parameters follow the head: the list is shown again.
        /// </summary>
        public void ShowUSParMenu()
        {
            // Only the normal list is shown again; the lists themselves are not rebuilt.
            ShowExpert = false;
            DrawLevel_1();
        }

        #endregion

        #region DRAWING

        /// <summary>
        /// Draws the left side: the state line, the sequence step and the parameter rows.
        /// </summary>
        public void DrawLevel_1()
        {
            // The lists are null until GetParameterList has run, for example right after the
            // constructor, and nothing is drawn then. This check also keeps DrawButtons from
            // reading a null expert list.
            if (NormalParameterList == null)
                return;
            // Everything is painted into the template's bitmap and shows only after the Refresh at
            // the end. The background is copied first so earlier rows do not remain.
            Graphics g = Graphics.FromImage(ParamsTemplate.Image);
            SolidBrush TextBrush = new SolidBrush(Globals.ColorText1);
            SolidBrush ValueBrush = new SolidBrush(Globals.ColorText7);
            SolidBrush DisabledBrush = new SolidBrush(Globals.ColorText6);
            Pen SeparatorPen = new Pen(Globals.ColorSeperator);

            g.DrawImage(Bitmaps.BackgroundTreatment, new Rectangle(0, 0, ParamsWidth, Height), new Rectangle(0, 0, ParamsWidth, Height), GraphicsUnit.Pixel);

            // The 36-pixel state bar takes its colour and text from CurrentLevel.
            g.FillRectangle(new SolidBrush(LevelColor()), 0, 0, ParamsWidth, 36);
            g.DrawString(LevelText(), Globals.FontTextBoldTxt, new SolidBrush(Globals.ColorText4), new RectangleF(8, 0, ParamsWidth - 16, 36),
                new StringFormat() { LineAlignment = StringAlignment.Center });

            // The step number is 1-based: step index 1 of 3 reads "2/3".
            if (NrOfSequences > 1)
                g.DrawString(XmlData.Get_String(3043) + " " + (ThisChannel.SelectedSequenceNumber + 1) + "/" + NrOfSequences, Globals.FontTextBoldTxt, TextBrush, 8, 46);

            FormParams.ParameterStructure[] List = ShownList();
            for (int i = 0; i < List.Length; i++)
            {
                // Row i starts at 80 + 40·i. The third row (i = 2) begins at 160, has its text at
                // 170 and its separator at 199.
                int Y = FirstRowY + i * RowHeight;
                // At level 5 every row is greyed out, matching the click handler, which ignores
                // clicks then.
                bool Enabled = List[i].Enabled && ThisChannel.CurrentLevel != 5;
                g.DrawString(XmlData.Get_String(List[i].StrNr), Globals.FontTextTxt, Enabled ? TextBrush : DisabledBrush, 8, Y + 10);
                string Value = ConstructParamValueString(List, i, FormParams.ValueType.Value);
                // The value is right aligned: its measured width is subtracted from the right edge
                // at x = 292.
                g.DrawString(Value, Globals.FontTextBoldTxt, Enabled ? ValueBrush : DisabledBrush, ParamsWidth - 8 - g.MeasureString(Value, Globals.FontTextBoldTxt).Width, Y + 10);
                g.DrawLine(SeparatorPen, 4, Y + RowHeight - 1, ParamsWidth - 4, Y + RowHeight - 1);
            }

            g.Dispose();
            DrawButtons();
            ParamsTemplate.Refresh();
        }

        private FormParams.ParameterStructure[] ShownList()
        {
            return ShowExpert ? Full_ExpertParameterList : NormalParameterList;
        }

        private Color LevelColor()
        {
            // Level 5 gets the ultrasound colour, level 4 the selection colour, and every other
            // level the disabled colour.
            switch (ThisChannel.CurrentLevel)
            {
                case 5: return Globals.Color_US;
                case 4: return Globals.ColorSelection;
                default: return Globals.ColorButtonDisabled;
            }
        }

        private string LevelText()
        {
            // A locked laser overrides the level text. At level 4, laser and other therapies use
            // different strings.
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA && !FormMain.LaserKeyOK)
                return XmlData.Get_String(6074);
            switch (ThisChannel.CurrentLevel)
            {
                case 5: return XmlData.Get_String(3145);
                case 4: return XmlData.Get_String(ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA ? 6075 : 3146);
                default: return XmlData.Get_String(3147);
            }
        }

        /// <summary>
        /// The buttons of the windows this treatment offers.
        /// </summary>
        private void DrawButtons()
        {
            // Rebuilt on each draw in enum order, so slots shift: with no placements, Curve moves
            // into the third slot.
            ShownButtons.Clear();
            ShownButtons.Add(Buttons.Help);
            ShownButtons.Add(Buttons.Info);
            if (ThisChannel.ElektrodePlacements.Count > 0)
                ShownButtons.Add(Buttons.Electrodes);
            if (CurveWindow() != null)
                ShownButtons.Add(Buttons.Curve);
            // An empty expert list hides the Expert button.
            if (Full_ExpertParameterList.Length > 0)
                ShownButtons.Add(Buttons.Expert);
            if (bIsDiagnostics)
                ShownButtons.Add(Buttons.Confirm);

            Graphics g = Graphics.FromImage(ButtonsTemplate.Image);
            StringFormat Centered = new StringFormat();
            Centered.Alignment = StringAlignment.Center;
            Centered.LineAlignment = StringAlignment.Center;
            g.Clear(Color.White);
            for (int i = 0; i < ShownButtons.Count; i++)
            {
                Rectangle r = ButtonRect(i);
                // Only the Expert button has a selected look, and only while the expert list is
                // shown.
                bool Selected = ShownButtons[i] == Buttons.Expert && ShowExpert;
                g.FillRectangle(new SolidBrush(Selected ? Globals.ColorSelection : Globals.ColorButton), r);
                // The label follows the enum value, not the slot, so Expert (4) always reads
                // string 3154.
                g.DrawString(XmlData.Get_String(3150 + (int)ShownButtons[i]), Globals.FontTextBoldTxt, new SolidBrush(Globals.ColorText4), r, Centered);
            }
            g.Dispose();
            ButtonsTemplate.Refresh();
        }

        private Rectangle ButtonRect(int i)
        {
            // Slot i spans x = 80·i to 80·i + 74, and the 5-pixel gaps belong to no button. Slot 2
            // covers x = 160 to 234.
            return new Rectangle(i * 80, 0, 75, 32);
        }

        #endregion

        #region SUB WINDOWS

        private void Hide_SubWindows()
        {
            // All the windows share one location, so hiding every one of them leaves room for the
            // single window shown next.
            foreach (Control Window in new Control[] { HelpWindow, InfoWindow, ETPLWindow, NMESWindow, SDWindow, VectWindow, DiagResultWindow, LaserKeyWindow, FormParams })
                Window.Hide();
        }

        /// <summary>
        /// The curve of the therapy: NMES times, S-D curve or rotating vector.
        /// </summary>
        private SubWindow CurveWindow()
        {
            // Checked in priority order: an NMES therapy with expert times, then diagnostics, then
            // therapy 25. Null means no Curve button and no curve as the default window.
            int Ther = ThisChannel.SelectedTherapyNumber;
            if (XmlData.IsNMES(Ther) && ExpertTimeList.Length > 0)
                return NMESWindow;
            if (bIsDiagnostics)
                return SDWindow;
            if (Ther == 25)
                return VectWindow;
            return null;
        }

        private void Show_Default_Window()
        {
            // Falls back from the curve to the electrode placements and finally to the info
            // window, so some window is always shown.
            SubWindow Window = CurveWindow();
            if (Window == null && ThisChannel.ElektrodePlacements.Count > 0)
                Window = ETPLWindow;
            if (Window == null)
                Window = InfoWindow;
            Show_SubWindow(Window);
        }

        private void Show_SubWindow(SubWindow Window)
        {
            // While the laser is locked its key window is the one shown.
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA && !FormMain.LaserKeyOK)
                Window = LaserKeyWindow;
            Hide_SubWindows();
            int Ther = ThisChannel.SelectedTherapyNumber;
            string Title = XmlData.Get_Ther_String(Ther);
            if (Window == HelpWindow)
            {
                // A therapy without a help row gets an empty title and text.
                Help_Strings.HelpRow Help = XmlData.XMLHelpStrings.Help.FindByID(Ther);
                Set_Content(HelpWindow, Help == null ? "" : Help.Title, Help == null ? "" : Help.Text);
            }
            else if (Window == InfoWindow)
            {
                // One "name: value," line per parameter of the normal, expert and expert time
                // lists; hidden parameters are left out. Lines beyond the window's capacity are
                // dropped by Set_Content.
                List<string> Lines = new List<string>();
                foreach (FormParams.ParameterStructure[] List in new FormParams.ParameterStructure[][] { NormalParameterList, Full_ExpertParameterList, ExpertTimeList })
                    for (int i = 0; i < List.Length; i++)
                        Lines.Add(XmlData.Get_String(List[i].StrNr) + ": " + ConstructParamValueString(List, i, FormParams.ValueType.Value) + ",");
                Set_Content(InfoWindow, Title, string.Join("\n", Lines));
            }
            else if (Window == ETPLWindow)
                Set_ETPL_Data();
            else if (Window == NMESWindow)
                Set_NMES_Data();
            else if (Window == VectWindow)
                Set_Vector_Data();
            // SDWindow, DiagResultWindow and LaserKeyWindow get no content here: Init_SD,
            // Confirm_SD_Point and InitParamsForm fill them.
            Window.DrawFormElements();
            Window.Show();
        }

        private static void Set_Content(SubWindow Window, string Title, string Text)
        {
            Window._Title = Title;
            // The old lines are cleared first, so a shorter text leaves none of the previous
            // content behind. With a capacity of 10, a 12-line text keeps its first 10 lines.
            Array.Clear(Window._WindowContent, 0, Window._WindowContent.Length);
            string[] Lines = Text.Split('\n');
            Array.Copy(Lines, Window._WindowContent, Math.Min(Lines.Length, Window._WindowContent.Length));
        }

        /// <summary>
        /// The electrode placements of the program, in the channel's list.
        /// </summary>
        private void Load_Electrode_Placements()
        {
            // Placements are matched on the hardware program ID, not the program's own ID. Each
            // program restarts at its first placement.
            ThisChannel.ElektrodePlacements.Clear();
            foreach (ElektrodePlacements.PlacementRow Row in XmlData.XMLElektrodePlacements.Placement.Rows)
                if (Row.ProgNr == ThisChannel.m_hardwareProgramID)
                    ThisChannel.ElektrodePlacements.Add(new Channel.EpListItem() { StrNr = Row.StrNr, EPID = Row.EPID });
            ETPLWindow.SelectionIndex = -1;
            Electrode_Index = 0;
        }

        /// <summary>
        /// Zero-based placement shown in ETPLWindow. The selection handler keeps it between 0 and
        /// Count - 1.
        /// </summary>
        private int Electrode_Index;

        private void Set_ETPL_Data()
        {
            // The counter is 1-based: index 1 of 5 gives "2/5". Back is offered above index 0 and
            // forward below the last index.
            Channel.EpListItem Item = ThisChannel.ElektrodePlacements[Electrode_Index];
            Bitmap Picture = Bitmaps.LoadPictureFromDisk("Pics_SubWindow\\ETPL_" + Item.EPID + ".jpg", false);
            ETPLWindow.Set_ETPL_Data((Electrode_Index + 1) + "/" + ThisChannel.ElektrodePlacements.Count, new string[] { XmlData.Get_String(Item.StrNr) },
                Picture, Electrode_Index > 0, Electrode_Index < ThisChannel.ElektrodePlacements.Count - 1);
        }

        private void ETPLWindow_SelectionIndex_Changed(object sender, EventArgs e)
        {
            // SelectionIndex 1 steps forward and any other value steps back, and the result is
            // clamped. With 3 placements at index 2, a forward step stays at 2.
            Electrode_Index = Math.Max(0, Math.Min(ThisChannel.ElektrodePlacements.Count - 1, Electrode_Index + (ETPLWindow.SelectionIndex == 1 ? 1 : -1)));
            Set_ETPL_Data();
            ETPLWindow.DrawFormElements();
        }

        /// <summary>
        /// NMES curve: the expert times on the curve while ready, the moving marker while running;
        /// curve 3 holds both channels' markers of an alternating or synchronous program.
        /// </summary>
        private void Set_NMES_Data()
        {
            // Only four curve positions exist, so at most the first four expert times appear. The
            // rest of the 11 slots are hidden, empty and placed at (0, 0).
            Point[] Positions = { new Point(70, 120), new Point(175, 45), new Point(280, 120), new Point(375, 170) };
            for (int i = 0; i < 11; i++)
            {
                bool Shown = i < ExpertTimeList.Length && i < Positions.Length;
                ThisChannel.NMES_Visible[i] = Shown;
                // Times can be edited only while not running; a running treatment switches the
                // window to its animation.
                ThisChannel.NMES_Editable[i] = Shown && ThisChannel.CurrentLevel != 5;
                ThisChannel.NMES_Values[i] = Shown ? ConstructParamValueString(ExpertTimeList, i, FormParams.ValueType.Value) : "";
                ThisChannel.NMES_Positions[i] = Shown ? Positions[i] : new Point(0, 0);
            }
            bool Running = ThisChannel.CurrentLevel == 5;
            NMESWindow._WindowType = Running ? NMESWindow.WindowType.Animation : NMESWindow.WindowType.ExpertTimes;
            // Curve 3 is used while FormMain.bALT_Sync_Selected is set, and curve 1 otherwise.
            NMESWindow.Set_NMES_Data(ThisChannel.ID, FormMain.bALT_Sync_Selected, XmlData.Get_Ther_String(ThisChannel.SelectedTherapyNumber),
                ThisChannel.CurrentLevel, FormMain.bALT_Sync_Selected ? 3 : 1, FormMain.ELTMod.CurrentELTInfo.NMES_State_CHA, FormMain.ELTMod.CurrentELTInfo.NMES_State_CHB,
                NMES_Steps(FormMain.ELTMod.CurrentELTInfo.NMES_State_CHA), NMES_Steps(FormMain.ELTMod.CurrentELTInfo.NMES_State_CHB), "NMES", ThisChannel.NMES_Values, ThisChannel.NMES_Editable, ThisChannel.NMES_Visible,
                ThisChannel.NMES_Positions, -1, !Running);
        }

        /// <summary>
        /// Redraws per phase of the NMES curve: the phase's time in tenths of a second. The board
        /// numbers the phases from 1 (ramp up, on, ramp down, off), 0 while not running.
        /// </summary>
        private int NMES_Steps(int Phase)
        {
            // Phase p reads expert time p - 1 with a floor of 1. Phase 2 with value 30 gives 30, a
            // zero time gives 1, and phase 0 or a phase beyond the list gives 1.
            return Phase > 0 && Phase <= ExpertTimeList.Length ? Math.Max(1, (int)ExpertTimeList[Phase - 1].Value) : 1;
        }

        private void NMESWindow_SelectionIndex_Changed(object sender, EventArgs e)
        {
            // Clicks go through Edit_Parameter, so a sequence program refuses them there as well.
            if (NMESWindow.SelectionIndex >= 0 && NMESWindow.SelectionIndex < ExpertTimeList.Length)
                Edit_Parameter(ExpertTimeList, NMESWindow.SelectionIndex);
        }

        private void Set_Vector_Data()
        {
            // Both parameters come from the expert list only. A missing 55 gives rotation 0, and
            // the first argument is true only when 53 is present with value 2.
            int ModeIndex = FindParIndexByParNr(Full_ExpertParameterList, 53);
            int AngleIndex = FindParIndexByParNr(Full_ExpertParameterList, 55);
            double Rotation = AngleIndex == -1 ? 0 : Full_ExpertParameterList[AngleIndex].Value;
            VectWindow.Set_Vector_Data(ModeIndex != -1 && Full_ExpertParameterList[ModeIndex].Value == 2, Rotation, 15, FormMain.ELTMod.CurrentELTInfo.Rotation_Angle);
        }

        private void LaserKeyWindow_LaserKey_Entered(object sender, EventArgs e)
        {
            // LaserKeyOK is held by FormMain, which both channels' screens read. The module is
            // initialised only after a correct key, and the state bar is redrawn either way.
            if (!LaserKeyWindow.WrongKeyCode)
            {
                FormMain.LaserKeyOK = true;
                ThisChannel.Init_HW_Module();
                Show_Default_Window();
            }
            DrawLevel_1();
        }

        #endregion

        #region DIAGNOSTICS

        private void Init_SD()
        {
            // -1 marks a point not yet measured, for all 18 points of both curve kinds. The
            // results also start at -1, which keeps the result window unset.
            for (int i = 0; i < 18; i++)
            {
                SDWindow.SD_Intensities_Rect[i] = -1;
                SDWindow.SD_Intensities_Triang[i] = -1;
            }
            SDWindow.SD_X_ELTMod_Index = 0;
            SDWindow.Last_Valid_Index_Rect = -1;
            SDWindow.Last_Valid_Index_Trian = -1;
            SDWindow.SD_RH = SDWindow.SD_CHR = SDWindow.SD_AQ = SDWindow.SD_Intensity = -1;
            SDWindow.SD_OPT = -1;
            // A first pulse time is requested only for a diagnostics program.
            if (bIsDiagnostics)
                Read_SD_PulseTime();
        }

        /// <summary>
        /// The board's pulse time of the point to confirm next (ELTModule.Current_SD_PulseTime).
        /// </summary>
        private void Read_SD_PulseTime()
        {
            if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
                FormMain.ELTMod.bRead_Pulse_Time_CHA = true;
            else
                FormMain.ELTMod.bRead_Pulse_Time_CHB = true;
        }

        /// <summary>
        /// S-D curve: the intensity the patient feels at the point's pulse time is shown while it
        /// is raised; Confirm stores it.
        /// </summary>
        public void Handle_SD_State()
        {
            // Nothing is updated while the S-D window is hidden.
            if (!SDWindow.Visible)
                return;
            SDWindow.SD_Intensity = Set_Intensity();
            SDWindow.DrawFormElements();
        }

        private int Set_Intensity()
        {
            // The set intensity of this channel's output, as the electrotherapy module reports it.
            return ThisChannel.ID == FormMain.Channel_ID.CH_A ? FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHA : FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHB;
        }

        /// <summary>
        /// Stores the threshold of the current point: eighteen rectangular pulses, then eighteen
        /// triangular ones. Rheobase (RH, longest rectangular pulse), chronaxie (CHR, the shortest
        /// pulse that needs at most twice RH) and accommodation quotient (AQ, triangular over
        /// rectangular at the longest pulse) follow from them.
        /// </summary>
        public void Confirm_SD_Point()
        {
            // Points 0 to 17 are rectangular and 18 to 35 triangular, stored at Index - 18. Any
            // confirm after the 36th does nothing.
            int Index = SDWindow.SD_X_ELTMod_Index;
            if (Index >= 36)
                return;
            if (Index < 18)
            {
                SDWindow.SD_Intensities_Rect[Index] = Set_Intensity();
                // Pulse times are recorded only for rectangular points; CHR is later taken from
                // them.
                SD_PulseTimes[Index] = FormMain.ELTMod.Current_SD_PulseTime;
                SDWindow.Last_Valid_Index_Rect = Index;
            }
            else
            {
                SDWindow.SD_Intensities_Triang[Index - 18] = Set_Intensity();
                SDWindow.Last_Valid_Index_Trian = Index - 18;
            }
            // The index moves on before the board is told, and the next point's pulse time is
            // requested right after the confirm flag.
            SDWindow.SD_X_ELTMod_Index = Index + 1;
            if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
                FormMain.ELTMod.bConfirm_CHA = true;
            else
                FormMain.ELTMod.bConfirm_CHB = true;
            // The board goes on to the next point's pulse time.
            Read_SD_PulseTime();

            // After the 18th rectangular point, RH is that last point's intensity, and CHR is the
            // pulse time of the first point whose intensity is at most twice RH. Example: RH 10
            // with intensities 50, 35, 22, 19… gives CHR from point 3, since 19 ≤ 20. For a
            // non-negative RH the scan stops at point 17 at the latest.
            if (Index == 17)
            {
                SDWindow.SD_RH = SDWindow.SD_Intensities_Rect[17];
                SDWindow.SD_RH_PulseTime = SD_PulseTimes[17];
                for (int i = 0; i < 18; i++)
                {
                    if (SDWindow.SD_Intensities_Rect[i] <= 2 * SDWindow.SD_RH)
                    {
                        SDWindow.SD_CHR = SD_PulseTimes[i];
                        break;
                    }
                }
            }
            // After the 36th point, AQ is the last triangular intensity over RH: 30 over 10 gives
            // 3. RH must be positive, so the division never divides by zero.
            if (Index == 35 && SDWindow.SD_RH > 0)
                SDWindow.SD_AQ = SDWindow.SD_Intensities_Triang[17] / SDWindow.SD_RH;
            SDWindow.DrawFormElements();

            // Results appear once RH is known, after 18 points. RH is shown in tenths as mA (10
            // reads "1.0 mA"), and AQ shows "-" until it is measured.
            if (SDWindow.SD_RH != -1)
            {
                DiagResultWindow.RH = SDWindow.SD_RH;
                DiagResultWindow.CHR = SDWindow.SD_CHR;
                DiagResultWindow.AQ = SDWindow.SD_AQ;
                Set_Content(DiagResultWindow, XmlData.Get_String(624),
                    "RH: " + (SDWindow.SD_RH / 10.0).ToString("0.0") + " mA\nCHR: " + SDWindow.SD_CHR + " µs\nAQ: " + (SDWindow.SD_AQ == -1 ? "-" : SDWindow.SD_AQ.ToString("0.00")));
            }
        }

        #endregion

        #region INPUT

        private void ParamsTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            // A running treatment keeps its parameters.
            if (ThisChannel.CurrentLevel == 5 || e.Y < FirstRowY)
                return;
            // The row comes from the click height: Y = 175 gives (175 - 80) / 40 = 2, the third
            // row. Rows past the list end and disabled rows do nothing.
            int Index = (e.Y - FirstRowY) / RowHeight;
            FormParams.ParameterStructure[] List = ShownList();
            if (Index < List.Length && List[Index].Enabled)
                Edit_Parameter(List, Index);
        }

        private void Edit_Parameter(FormParams.ParameterStructure[] List, int Index)
        {
            // The steps of a sequence program stay as they are.
            if (NrOfSequences > 1)
            {
                // Setting the counter to Globals.Warning_Duration starts the warning instead of
                // opening the panel.
                Handle_Warnings.Pars_Seq_Not_Adjustable_Display_Counter = Globals.Warning_Duration;
                return;
            }
            // Remembered for FormParams_Value_Accepted, which writes into this same array element.
            EditedList = List;
            EditedIndex = Index;
            FormParams.Edit_Parameter(List, Index);
        }

        private void FormParams_Value_Accepted(object sender, EventArgs e)
        {
            // A treatment that started while the panel was open keeps its parameters too.
            if (ThisChannel.CurrentLevel != 5)
            {
                // The value goes into the list and, with true, straight to the module, unlike the
                // stored-only updates of Apply_Parameters.
                EditedList[EditedIndex].Value = FormParams.EditedValue;
                ThisChannel.Update_HW_Module_Parameter(EditedList[EditedIndex].ParNr, FormParams.EditedValue, true);
                // A changed pulse is the pulse time of the next diagnostics point.
                if (bIsDiagnostics)
                    Read_SD_PulseTime();
            }
            // Redrawing runs even when the value was refused at level 5. Show_Default_Window also
            // hides FormParams, closing the panel.
            GenerateOutputWindowData();
            DrawLevel_1();
            Show_Default_Window();
        }

        private void ButtonsTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            // Hit testing uses the same ShownButtons and ButtonRect as the last DrawButtons, so
            // slot i here is the button drawn in slot i.
            for (int i = 0; i < ShownButtons.Count; i++)
            {
                if (!ButtonRect(i).Contains(e.Location))
                    continue;
                switch (ShownButtons[i])
                {
                    case Buttons.Help: Show_SubWindow(HelpWindow); break;
                    case Buttons.Info: Show_SubWindow(InfoWindow); break;
                    case Buttons.Electrodes: Show_SubWindow(ETPLWindow); break;
                    case Buttons.Curve: Show_SubWindow(CurveWindow()); break;
                    case Buttons.Expert:
                        // Toggles which list the rows show; drawing and row clicks both take it
                        // from ShownList.
                        ShowExpert = !ShowExpert;
                        DrawLevel_1();
                        break;
                    case Buttons.Confirm:
                        Confirm_SD_Point();
                        // The result window opens only once RH has been set by the 18th confirm.
                        if (SDWindow.SD_RH != -1)
                            Show_SubWindow(DiagResultWindow);
                        break;
                }
            }
        }

        #endregion

        #region OUTPUT WINDOW

        /// <summary>
        /// Fills the channel's output data from the modules: name and number, times, intensity,
        /// the values of the treatment kind, warning and advice.
        /// </summary>
        public void GenerateOutputWindowData()
        {
            // Channel B of a combination shows its ultrasound without a program of its own.
            if (ThisChannel.SelectedProgram == null && !FormMain.bCO_Selected)
                return;
            int Ther = ThisChannel.SelectedTherapyNumber;
            // Custom programs (ID 1000 or more) use their own name, and programs with string
            // number -1 use the therapy's name.
            if (ThisChannel.SelectedProgram != null)
                ThisChannel.CurrentOutputData.CurrentForm_Name = ThisChannel.SelectedProgram.ID >= 1000 ? ThisChannel.SelectedProgram.CustomProgramName :
                    ThisChannel.SelectedProgram.StrNr == -1 ? XmlData.Get_Ther_String(Ther) : XmlData.Get_String(ThisChannel.SelectedProgram.StrNr);
            ThisChannel.CurrentOutputData.Program_Number = ThisChannel.SelectedProgramNumber.ToString();

            // Remaining time from the module; before the run the set time.
            int Seconds = Remaining_Time();
            int TimeIndex = GetTreatmentTimeIndex();
            int SetSeconds = TimeIndex == -1 ? 0 : (int)NormalParameterList[TimeIndex].Value;
            // Before the run (level below 5), a module time of 0 or less is replaced by the set
            // time from the normal list, which is 0 when that list has no time parameter.
            if (ThisChannel.CurrentLevel < 5 && Seconds <= 0)
                Seconds = SetSeconds;
            // Minutes and two-digit seconds: 125 s reads "2:05".
            ThisChannel.CurrentOutputData.TreatmentTime_Tot = (Seconds / 60) + ":" + (Seconds % 60).ToString("D2");
            ThisChannel.CurrentOutputData.TreatmentTime_Blinking = ThisChannel.CurrentLevel == 4;
            // The circle has 60 parts, scaled by remaining over set time and capped at 60: 300 s
            // of 600 s gives 30. With no set time it stays at 0.
            ThisChannel.CurrentOutputData.TT_Circle_Number = (byte)(SetSeconds > 0 ? Math.Min(60, 60 * Seconds / SetSeconds) : 0);
            ThisChannel.CurrentOutputData.Show_Seq_Time = NrOfSequences > 1;
            ThisChannel.CurrentOutputData.TreatmentTime_Seq = (ThisChannel.SelectedSequenceNumber + 1) + "/" + NrOfSequences;

            // In a combination channel A has the electrotherapy; Update_Intensity takes the -1 of
            // channel B as its ultrasound knob.
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.ET || FormMain.bCO_Selected && ThisChannel.ID == FormMain.Channel_ID.CH_A)
            {
                // Reached for electrotherapy or, because && binds before ||, for channel A of a
                // combination.
                ThisChannel.CurrentOutputData.CC_CV = ThisChannel.CurrentELTParameters.CC_CV ? "CC" : "CV";
                // Only the low three bits of Polarity make up the name: 13 gives "Polarity_5".
                ThisChannel.CurrentOutputData.Polarity = "Polarity_" + (ThisChannel.CurrentELTParameters.Polarity & 7);
                ThisChannel.Update_Intensity(-1);
            }
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.US || FormMain.bCO_Selected)
            {
                USModule.USInfo Info = FormMain.USMod.CurrentUSInfo;
                // In a combination both channels show channel A's ultrasound parameters; otherwise
                // each channel shows its own.
                Channel.USParameters Par = FormMain.Channel_A.CurrentUSParameters;
                if (!FormMain.bCO_Selected)
                    Par = ThisChannel.CurrentUSParameters;
                // Set_Intensity is in tenths, so 15 reads "1.5". A Max_Intensity of 0 gives 0
                // instead of dividing by zero.
                ThisChannel.CurrentOutputData.Iset = (Par.Set_Intensity / 10.0).ToString("0.0");
                ThisChannel.CurrentOutputData.ISet_Percentage = Par.Max_Intensity == 0 ? 0 : (double)Par.Set_Intensity / Par.Max_Intensity;
                ThisChannel.CurrentOutputData.Pkp = (Info.US_Power / 10.0).ToString("0.0");
                ThisChannel.CurrentOutputData.Duty_Cycle = Par.Set_Duty_Cycle;
                Sounds.Loop_Wav_4_NO_US = ThisChannel.CurrentLevel == 5 && Info.Connected_USHead_Active_CH == USModule.USHeads.None;
            }
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA)
            {
                LASModule.LasInfo Info = FormMain.LASMod.CurrentLasInfo;
                // Energies in mJ (average power in mW times seconds), shown in J.
                ThisChannel.CurrentOutputData.Eset_Value = (ThisChannel.CurrentLASParameters.Set_E / 1000).ToString("0.0");
                ThisChannel.CurrentOutputData.Eset_Unit = "J";
                // A Tot_E of 2500 reads "2.5".
                ThisChannel.CurrentOutputData.Etot_Value = (Info.Tot_E / 1000.0).ToString("0.0");
                ThisChannel.CurrentOutputData.Etot_Unit = "J";
                ThisChannel.CurrentOutputData.Pav_Value = Info.Average_Power.ToString();
                ThisChannel.CurrentOutputData.Pav_Unit = "mW";
                ThisChannel.CurrentOutputData.LaserDetection = ThisChannel.CurrentLevel == 5;
            }

            // A number of -1 means none and empties the text.
            int WarningNr = Handle_Warnings.GetWarningNr(Ther);
            int AdviceNr = Handle_Warnings.GetAdviceNr(Ther);
            ThisChannel.CurrentOutputData.Warning = WarningNr == -1 ? "" : XmlData.Get_String(WarningNr);
            ThisChannel.CurrentOutputData.Advice = AdviceNr == -1 ? "" : XmlData.Get_String(AdviceNr);

            // Visible curve windows are refreshed as well, so they follow the module state on
            // every rebuild.
            if (NMESWindow.Visible)
            {
                Set_NMES_Data();
                NMESWindow.DrawFormElements();
            }
            if (VectWindow.Visible)
            {
                Set_Vector_Data();
                VectWindow.DrawFormElements();
            }
        }

        private int Remaining_Time()
        {
            // Ultrasound and laser report one time per module, while electrotherapy reports one
            // per channel.
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.US)
                return FormMain.USMod.CurrentUSInfo.TreatmentTime;
            if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA)
                return FormMain.LASMod.CurrentLasInfo.TreatmentTime;
            return ThisChannel.ID == FormMain.Channel_ID.CH_A ? FormMain.ELTMod.CurrentELTInfo.TreatmentTime_CHA : FormMain.ELTMod.CurrentELTInfo.TreatmentTime_CHB;
        }

        #endregion
    }
}
