/*
 * Holds the per-channel state of a two-channel therapy front end: the chosen program and sequence
 * step, the parameter structs for electrotherapy, ultrasound and laser, and one set of menu forms
 * per channel. GotoMenu is the navigation hub. It shows the requested form and draws its title,
 * hides the form of the menu being left, and on entering or leaving treatment starts or stops the
 * hardware through Init_HW_Module and Disable_HW_Module. None of these methods, nor
 * Update_HW_Module_Parameter or Update_Intensity, writes to the device; they fill the structs and
 * raise request flags on ELTMod, USMod and LASMod held by FormMain. Combination and alternating or
 * synchronised modes make both channels read and change each other through FormMain.Channel_A and
 * Channel_B.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// Defines Indications, Objectives, etc., levels along with other properties.
    /// </summary>
    public class Channel
    {
        #region VARIABLES

        #region PUBLIC
        /// <summary>
        /// The constructor gives this drawer channel A's or channel B's image from FormMain, chosen
        /// by ID. GotoMenu redraws both channels' drawers after every menu change, not only this
        /// one.
        /// </summary>
        public DrawOutput DrawOutput_Channel_Output;
        /// <summary>
        /// The constructor creates every form below once per channel, so each channel keeps its own
        /// navigation state. They all share one position and height, and GotoMenu shows the form of
        /// the new menu and hides the form of the menu being left.
        /// </summary>
        public FormHome FormHome;
        public FormObjectives FormObjectives;
        public FormIndications FormIndications;
        public FormBodyArea FormBodyArea;
        public FormCellular FormCellular;
        public FormDiagnostics FormDiagnostics;
        public FormTherapies FormTherapy;
        public FormTreatment FormTreatment;
        public FormMemory FormMemory;
        /// <summary>
        /// GotoMenu reads Current_Menu to decide which form to hide and updates it only at its very
        /// end, so the value must always match the form that is on screen. Init_Channel sets
        /// Current_Menu to Home and Previous_Menu to None without showing or hiding anything.
        /// </summary>
        public FormMain.MenuType Current_Menu, Previous_Menu;
        /// <summary>
        /// The code compares ID against CH_A and CH_B to pick the per-channel ELTMod flags and
        /// encoders. Convert.ToInt32(ID) is also written into the US, laser and rotation request
        /// fields, so those fields record which channel asks rather than a plain on/off.
        /// </summary>
        public FormMain.Channel_ID ID;
        public List<EpListItem> ElektrodePlacements = new List<EpListItem>();
        /// <summary>
        /// Index of the currently selected sequence step of the program.
        /// </summary>
        private int m_sequenceNum = 0;
        public int RefNumber = -1;
        /// <summary>
        /// Backing field for SelectedProgram and SelectedProgramNumber. Null means no program, and
        /// both SelectedProgramNumber and SelectedTherapyNumber then return -1.
        /// </summary>
        public Program m_program = null;
        /// <summary>
        /// Init_HW_Module hands this program number to the hardware. For IDs of 1000 or more it
        /// holds the program's OriginalProgramID instead of its ID, as the setters below show.
        /// </summary>
        public int m_hardwareProgramID = 0;
        /// <summary>
        /// Update_HW_Module_Parameter requests a new electrotherapy time from ELTMod only while
        /// this value is 4 or more. It starts at 3.
        /// </summary>
        public byte CurrentLevel = 3;
        public byte CurrentLevel_CO_ELT = 3;
        public byte PreviousLevel_CO_ELT = 3;
        public byte CurrentLevel_CO_US = 3;
        public byte PreviousLevel_CO_US = 3;
        // Which kinds of therapy this channel may still pick while the other channel is running
        public bool ET_Enabled = true;
        public bool IO_Enabled = true;
        public bool US_Enabled = true;
        public bool PH_Enabled = true;
        public bool CO_Enabled = true;
        public bool LA_Enabled = true;
        public bool SD_Enabled = true;
        public bool TWO_CH_Enabled = true;
        public bool ALT_CH_Enabled = true;
        /// <summary>
        /// The therapy running on this channel, and None outside treatment. GotoMenu sets it from
        /// the first sequence row when treatment starts and resets it to None when treatment is
        /// left. Init_HW_Module, Disable_HW_Module and the update methods choose which module to
        /// touch from it.
        /// </summary>
        public TherapyTypes SelectedTherapyType = TherapyTypes.None;
        /// <summary>
        /// The four NMES arrays run in parallel, with one slot per index 0 to 10. A change to one
        /// length must be made to all four.
        /// </summary>
        public Point[] NMES_Positions = new Point[11];
        public bool[] NMES_Editable = new bool[11];
        public bool[] NMES_Visible = new bool[11];
        public string[] NMES_Values = new string[11];


        /// <summary>
        /// These three parameter sets and the output data are structs held in fields, so the
        /// methods below change them in place through this.CurrentXxx.Field. Editing a copy taken
        /// into a local would leave the channel unchanged.
        /// </summary>
        public ELTParameters CurrentELTParameters;
        public USParameters CurrentUSParameters;
        public LASParameters CurrentLASParameters;
        public OutputData CurrentOutputData;
        /// <summary>
        /// The constructor creates these three handlers last, with this channel and FormMain, after
        /// every form field is set.
        /// </summary>
        public US_Handling Handle_US;
        public LA_Handling Handle_LA;
        public ELT_Handling Handle_ELT;
        #endregion

        #region PRIVATE
        /// <summary>
        /// Every method uses this back reference to reach the modules, the encoders, the title bar,
        /// the vacuum form and the other channel.
        /// </summary>
        private FormMain FormMain;
        #endregion

        #endregion

        #region CTOR

        /// <summary>
        /// Builds the output drawer, nine forms and three handlers for one channel. FormMain must
        /// already expose OutputCHA and OutputCHB, because their Image is read here.
        /// </summary>
        public Channel(FormMain FormMain, FormMain.Channel_ID ID)
        {
            this.FormMain = FormMain;

            this.ID = ID;

            // Channel A draws into OutputCHA, and any other ID draws into OutputCHB.
            if (ID == FormMain.Channel_ID.CH_A)
                DrawOutput_Channel_Output = new DrawOutput(this, FormMain, FormMain.OutputCHA.Image);
            else
                DrawOutput_Channel_Output = new DrawOutput(this, FormMain, FormMain.OutputCHB.Image);

            // Each form receives this channel and FormMain, so a form acts on the channel that
            // created it.
            this.FormHome = new FormHome(this, FormMain);
            this.FormObjectives = new FormObjectives(this, FormMain);
            this.FormIndications = new FormIndications(this, FormMain);
            this.FormBodyArea = new FormBodyArea(this, FormMain);
            this.FormCellular = new FormCellular(this, FormMain);
            this.FormDiagnostics = new FormDiagnostics(this, FormMain);
            this.FormTherapy = new FormTherapies(this, FormMain);
            this.FormTreatment = new FormTreatment(this, FormMain);

            //Set the locations
            FormHome.Location = Globals.FormGeneral_Pos;
            FormObjectives.Location = Globals.FormGeneral_Pos;
            FormIndications.Location = Globals.FormGeneral_Pos;
            FormBodyArea.Location = Globals.FormGeneral_Pos;
            FormCellular.Location = Globals.FormGeneral_Pos;
            FormDiagnostics.Location = Globals.FormGeneral_Pos;
            FormTherapy.Location = Globals.FormGeneral_Pos;
            FormTreatment.Location = Globals.FormGeneral_Pos;
            // FormMemory is created after the other forms and gets its location and height right
            // here, because the height block below does not include it.
            FormMemory = new FormMemory(this, FormMain);
            FormMemory.Location = Globals.FormGeneral_Pos;
            FormMemory.Height = Globals.FormGeneral_Height;

            //Set the heights
            FormHome.Height = Globals.FormGeneral_Height;
            FormObjectives.Height = Globals.FormGeneral_Height;
            FormIndications.Height = Globals.FormGeneral_Height;
            FormBodyArea.Height = Globals.FormGeneral_Height;
            FormCellular.Height = Globals.FormGeneral_Height;
            FormDiagnostics.Height = Globals.FormGeneral_Height;
            FormTherapy.Height = Globals.FormGeneral_Height;
            FormTreatment.Height = Globals.FormGeneral_Height;

            Handle_US = new US_Handling(this, FormMain);
            Handle_LA = new LA_Handling(this, FormMain);
            Handle_ELT = new ELT_Handling(this, FormMain);
        }


        #endregion

        #region PROPERTIES

        /// <summary>
        /// The currently selected program. Setting it also updates the program ID used by the hardware.
        /// </summary>
        public Program SelectedProgram
        {
            // Returns the stored program as is, null when none is selected.
            get
            {
                return m_program;
            }
            // The value must not be null, because its ID is read right away. Assign
            // SelectedProgramNumber = -1 to clear the program.
            set
            {
                m_program = value;
                // An ID below 1000 is sent as is; for example ID 42 gives hardware ID 42. An ID of
                // 1000 or more sends OriginalProgramID instead, so such a program must carry a
                // valid one.
                if (m_program.ID < 1000)
                    m_hardwareProgramID = m_program.ID;
                else
                    m_hardwareProgramID = m_program.OriginalProgramID;
            }
        }

        /// <summary>
        /// The ID of the currently selected program, -1 if none. Setting it loads the program from the matching program list.
        /// </summary>
        public int SelectedProgramNumber
        {
            get
            {
                // -1 signals that no program is selected.
                if (m_program == null)
                    return -1;
                return m_program.ID;
            }
            // Each range loads a new Program from a different XML list. Below 1000 uses
            // XMLPrograms, 1701 to 1750 uses XMLSharedPrograms, and 1800 to 1999 uses
            // XMLDiagnosticsPrograms. Everything else uses XMLCustomPrograms, such as 1000 to
            // 1700, 1751 to 1799, or 2000 and up. Example: 1725 loads a shared program and sends
            // its OriginalProgramID, while 42 loads a standard program and sends 42.
            set
            {
                // -1 clears the program but leaves m_hardwareProgramID at its previous value.
                if (value == -1)
                {
                    m_program = null;
                }
                else if (value < 1000)
                {
                    m_program = new Program(XmlData.XMLPrograms.Program.FindByID(value));
                    m_hardwareProgramID = m_program.ID;
                }
                else if (value > 1700 && value <= 1750)
                {
                    m_program = new Program(XmlData.XMLSharedPrograms.Program.FindByID(value));
                    m_hardwareProgramID = m_program.OriginalProgramID;
                }
                else if (value >= 1800 && value < 2000)
                {
                    m_program = new Program(XmlData.XMLDiagnosticsPrograms.Program.FindByID(value));
                    m_hardwareProgramID = m_program.OriginalProgramID;
                }
                else
                {
                    m_program = new Program(XmlData.XMLCustomPrograms.Program.FindByID(value));
                    m_hardwareProgramID = m_program.OriginalProgramID;
                }
            }
        }

        /// <summary>
        /// The therapy number of the current sequence step, -1 if no program is selected.
        /// Setting it sets the sequence step index.
        /// </summary>
        public int SelectedTherapyNumber
        {
            get
            {
                if (m_program == null)
                    return -1;
                // Reading this property has a side effect: a step index past the last row is reset
                // to 0. For example, index 3 on a program with 2 sequence rows becomes 0, and row
                // 0's therapy is returned.
                if (m_sequenceNum > m_program.GetSequenceRows().Length - 1)
                    m_sequenceNum = 0;
                return m_program.GetSequenceRows()[m_sequenceNum].Ther;
            }
            // The setter stores a sequence step index, exactly like SelectedSequenceNumber, not a
            // therapy number.
            set
            {
                m_sequenceNum = value;
            }
        }

        /// <summary>
        /// Index of the currently selected sequence step.
        /// </summary>
        public int SelectedSequenceNumber
        {
            get
            {
                return m_sequenceNum;
            }
            // No range check here; the getter of SelectedTherapyNumber wraps a too-large index
            // back to 0 on its next read.
            set
            {
                m_sequenceNum = value;
            }
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Reinits the channels to the default values since the device boots up with all channels at zero
        /// </summary>
        public void Init_Channel()
        {
            // Resets the home, objectives, indications, body area and diagnostics forms, then
            // returns the channel to the home menu with no therapy. The cellular, therapies,
            // treatment and memory forms are not reset here, and no form is shown or hidden.
            FormHome.InitHomeForm();
            FormObjectives.InitLevel123Form();
            FormIndications.InitLevel123Form();
            FormBodyArea.InitBodyAreaForm();
            FormDiagnostics.InitLevel123Form();
            this.SelectedTherapyType = TherapyTypes.None;
            this.Current_Menu = FormMain.MenuType.Home;
            this.Previous_Menu = FormMain.MenuType.None;
        }
        /// <summary>
        /// Changes the current menu type accordingly and shows/hides the appropiate forms and buttons
        /// </summary>
        public void GotoMenu(FormMain.MenuType New_Menu, bool Reset, bool CopyChannel, bool Refresh)
        {
            #region Rotary Parameters Check
            // When saving to memory, disable the rotary controllers of the channel so that the levels don't change
            if (ID == FormMain.Channel_ID.CH_A)
            {
                // Each call raises exactly one rotary flag for this channel: disable when the
                // target is MemorySave, enable for any other target. Leaving MemorySave therefore
                // unlocks the rotary again. An ID other than CH_A or CH_B raises neither flag.
                if (New_Menu == FormMain.MenuType.MemorySave)
                    FormMain.ELTMod.bDisable_Rotary_CHA = true;
                else
                    FormMain.ELTMod.bEnable_Rotary_CHA = true;
            }
            else if (ID == FormMain.Channel_ID.CH_B)
            {
                if (New_Menu == FormMain.MenuType.MemorySave)
                    FormMain.ELTMod.bDisable_Rotary_CHB = true;
                else
                    FormMain.ELTMod.bEnable_Rotary_CHB = true;
            }
            #endregion

            // The new menu's form is shown and titled before the old menu's form is hidden in the
            // switch on Current_Menu further down. Reset re-initialises the target form first.
            // Refresh matters only for Home, and CopyChannel only for Treatment.
            switch (New_Menu)
            {
                #region HOME
                case FormMain.MenuType.Home:
                    {
                        if (Reset)
                        {
                            this.FormHome.InitHomeForm();
                        }
                        this.FormHome.Show();
                        FormMain.DrawTitle(XmlData.Get_String(829));//Home
                        FormHome.DrawFormElements();

                        // Refresh forces an immediate repaint of the home template after its
                        // elements are drawn.
                        if (Refresh)
                            this.FormHome.GeneralTemplate.Refresh();
                        break;
                    }
                #endregion

                #region OBJECTIVES
                case FormMain.MenuType.Objectives:
                    {
                        if (Reset)
                        {
                            // Resetting objectives also resets the slider on FormIndications, not
                            // on FormObjectives.
                            this.FormIndications.ResetSlider();
                            this.FormObjectives.InitLevel123Form();
                        }
                        this.FormObjectives.Show();
                        // On level 4 the title is the selected sub-objective's string, from level
                        // 1 when icons show or from level 2 when the list shows. With neither view
                        // shown, no title is drawn. Below level 4, string 1 is the title.
                        if (this.FormObjectives.ShowLevel4)
                        {
                            if (this.FormObjectives.ShowLevel2Icons)
                            {
                                FormMain.DrawTitle(XmlData.Get_String(XmlData.XMLObjectives.SubObjective1.FindByID(FormObjectives.SelectedSubObjective1ID).StrNr));
                            }
                            else if (this.FormObjectives.ShowLevel2List)
                            {
                                FormMain.DrawTitle(XmlData.Get_String(XmlData.XMLObjectives.SubObjective2.FindByID(FormObjectives.SelectedSubObjective2ID).StrNr));
                            }
                        }
                        else
                            FormMain.DrawTitle(XmlData.Get_String(1));
                        break;
                    }
                #endregion

                #region INDICATIONS
                case FormMain.MenuType.Indications:
                    {
                        if (Reset)
                        {
                            this.FormIndications.ResetSlider();
                            this.FormIndications.InitLevel123Form();
                        }
                        FormIndications.Show();
                        // When a body area drives the list, its string becomes the title.
                        // Otherwise the generic indications title is drawn, and the keyboard is
                        // shown when neither level-2 view is open.
                        if (this.FormIndications.UseBodyAreaList)
                        {
                            FormMain.DrawTitle(XmlData.Get_String(XmlData.XMLBodyAreaIndications.BodyArea.FindByID(this.FormIndications.SelectedBodyAreaID).StrNr));
                        }
                        else
                        {
                            FormMain.DrawTitle(XmlData.Get_String(197));
                            if (!this.FormIndications.ShowLevel2List && !this.FormIndications.ShowLevel2Icons)
                            {
                                this.FormIndications.DisplayKeyboard();
                            }
                        }
                        // A lower level keeps its own title.
                        if (this.FormIndications.LevelTitle != null)
                            FormMain.DrawTitle(this.FormIndications.LevelTitle);
                        break;
                    }
                #endregion

                #region BODY AREA
                case FormMain.MenuType.BodyArea:
                    {
                        if (Reset)
                        {
                            this.FormBodyArea.InitBodyAreaForm();
                        }
                        FormBodyArea.Show();
                        // Body area, cellular and diagnostics each draw one fixed title string.
                        FormMain.DrawTitle(XmlData.Get_String(708));
                        break;
                    }
                #endregion

                #region CELLULAR
                case FormMain.MenuType.Cellular:
                    {
                        if (Reset)
                        {
                            this.FormCellular.InitLevel123Form();
                        }
                        this.FormCellular.Show();
                        FormMain.DrawTitle(XmlData.Get_String(224));
                        break;
                    }
                #endregion

                #region DIAGNOSTICS
                case FormMain.MenuType.Diagnostics:
                    {
                        if (Reset)
                        {
                            FormDiagnostics.InitLevel123Form();
                        }
                        FormDiagnostics.Show();
                        FormMain.DrawTitle(XmlData.Get_String(624));
                        break;
                    }
                #endregion

                #region THERAPIES
                case FormMain.MenuType.Therapies:
                    {
                        if (Reset)
                        {
                            FormTherapy.InitTherapiesForm();
                        }
                        FormTherapy.Show();
                        // The title depends on the therapy group chosen in FormTherapy, IDs 0 to
                        // 5; any other ID draws no group title. A non-null LevelTitle then
                        // overrides the group title, because the later DrawTitle call wins.
                        switch (FormTherapy.SelectedTherapyID)
                        {
                            case 0:
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(508));
                                    break;
                                }
                            case 1:
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(626));
                                    break;
                                }
                            case 2:
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(627));
                                    break;
                                }
                            case 3:
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(527));
                                    break;
                                }
                            case 4:
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(700));
                                    break;
                                }
                            case 5:
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(628));
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                        if (FormTherapy.LevelTitle != null)
                            FormMain.DrawTitle(FormTherapy.LevelTitle);
                        break;
                    }
                #endregion

                #region TREATMENT
                case FormMain.MenuType.Treatment:
                    {
                        if (Reset)
                        {
                            // On Reset the therapy type comes from the first sequence row of the
                            // program. For example, therapy 40 gives US and 50 gives CO. With no
                            // program, the previous SelectedTherapyType is kept.
                            if (m_program != null)
                            {
                                SelectedTherapyType = Get_TherapyType(SelectedProgram.GetSequenceRows()[0].Ther);
                            }

                            // bCO_Selected belongs to FormMain, so a combination program picked on
                            // either channel switches combination mode on for both channels'
                            // hardware paths.
                            FormMain.bCO_Selected = (SelectedTherapyType == TherapyTypes.CO);

                            FormMain.FormVaco.DrawLevel_1();

                            // The structs are cleared before Init_HW_Module fills them. In
                            // combination mode, this channel's ultrasound and electrotherapy
                            // structs are cleared together with channel B's ultrasound struct.
                            if (SelectedTherapyType == TherapyTypes.LA)
                                Clear_LAS_Parameters();
                            if (SelectedTherapyType == TherapyTypes.US || FormMain.bCO_Selected)
                                Clear_US_Parameters();
                            if (FormMain.bCO_Selected)
                                FormMain.Channel_B.Clear_US_Parameters();
                            if (SelectedTherapyType == TherapyTypes.ET || FormMain.bCO_Selected)
                                Clear_ELT_Parameters();

                            //Clear Other Channel to counter work on other channel while this therapy is still selected
                            FormMain.ClearOtherChannel(this);

                            // A combination picked on channel B is moved to channel A: A starts
                            // the same program number, B's treatment form is hidden, and B's
                            // therapy type becomes None. The break leaves the menu switch at once,
                            // so B gets no title. The old menu is still hidden, and Current_Menu
                            // still becomes Treatment.
                            if(FormMain.bCO_Selected && this.ID == FormMain.Channel_ID.CH_B)
                            {
                                FormMain.StartOnChannelA(SelectedProgramNumber);
                                FormTreatment.Hide();
                                // Channel A's handlers serve the combination; channel B has no
                                // therapy of its own, as when the combination is picked on A.
                                SelectedTherapyType = TherapyTypes.None;
                                break;
                            }
                            else
                            {
                                // Init_HW_Module runs after the form is initialised and shown. It
                                // reads the SelectedTherapyType and bCO_Selected values set above.
                                FormTreatment.InitParamsForm(CopyChannel);
                                FormTreatment.Show();
                                Init_HW_Module();

                                // The encoders start at 0: A's for channel A, B's for channel B,
                                // and both in combination mode. There, Update_Intensity treats A's
                                // rotary as electrotherapy and B's rotary as ultrasound.
                                if(ID == FormMain.Channel_ID.CH_A || FormMain.bCO_Selected)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHA(0);

                                if (ID == FormMain.Channel_ID.CH_B || FormMain.bCO_Selected)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                            }
                        }
                        // This title logic also runs without Reset, when returning to treatment. A
                        // multi-step, non-diagnostic sequence gets one fixed string. Otherwise the
                        // program's own string is used, or, when StrNr is -1, the therapy string
                        // of its first row. With no program and one step, no title is drawn.
                        if (FormTreatment.NrOfSequences > 1 && !FormTreatment.bIsDiagnostics)
                        {
                            FormMain.DrawTitle(XmlData.Get_String(3043));
                        }
                        else
                        {
                            if (m_program != null)
                            {
                                if (m_program.StrNr == -1)
                                {
                                    FormMain.DrawTitle(XmlData.Get_Ther_String(SelectedProgram.GetSequenceRows()[0].Ther));
                                }
                                else
                                {
                                    FormMain.DrawTitle(XmlData.Get_String(m_program.StrNr));
                                }
                            }
                        }
                        break;
                    }
                #endregion

                #region MEMORY
                case FormMain.MenuType.MemoryLoad:
                    {
                        // The memory menus are always re-initialised, in load or save state,
                        // whatever Reset says.
                        FormMemory.InitMemoryForm(FormMemory.States.LoadState);
                        FormMemory.ShowMemory();
                        FormMain.DrawTitle(XmlData.Get_String(21010));
                        break;
                    }
                case FormMain.MenuType.MemorySave:
                    {
                        FormMemory.InitMemoryForm(FormMemory.States.SaveState);
                        FormMemory.ShowMemory();
                        FormMain.DrawTitle(XmlData.Get_String(21000));
                        break;
                    }
                    #endregion

            }
            #region Hide Old Menu
            // Hides the form of the menu being left. Current_Menu still holds the old menu here,
            // because it is updated only after this switch.
            switch (Current_Menu)
            {
                case FormMain.MenuType.Home:
                    {
                        FormHome.Hide();
                        break;
                    }
                case FormMain.MenuType.Objectives:
                    {
                        FormObjectives.Hide();
                        break;
                    }
                case FormMain.MenuType.Indications:
                    {
                        FormIndications.Hide();
                        break;
                    }
                case FormMain.MenuType.Cellular:
                    {
                        FormCellular.Hide();
                        break;
                    }
                case FormMain.MenuType.BodyArea:
                    {
                        FormBodyArea.Hide();
                        break;
                    }
                case FormMain.MenuType.Diagnostics:
                    {
                        FormDiagnostics.Hide();
                        break;
                    }
                case FormMain.MenuType.Therapies:
                    {
                        FormTherapy.Hide();
                        break;
                    }
                case FormMain.MenuType.Treatment:
                    {
                        // Going from treatment to MemorySave keeps the hardware running; only the
                        // rotary is locked at the top of this method. Any other target ends the
                        // treatment.
                        if (New_Menu != FormMain.MenuType.MemorySave)
                        {
                            // Disable_HW_Module must run before SelectedTherapyType becomes None
                            // and before bCO_Selected is cleared, because it picks the modules to
                            // stop from those two values. Reversing the order would leave the
                            // modules running.
                            this.FormMain.SyncVisible = false;
                            Disable_HW_Module();
                            this.SelectedTherapyType = TherapyTypes.None;

                            // In combination mode the other channel is cleared as well, before the
                            // flag drops.
                            if (FormMain.bCO_Selected)
                                FormMain.ClearOtherChannel(this);

                            FormMain.bCO_Selected = false;

                            // No reduction of the vacuum stays pending or in force, and the pump
                            // runs on only for the other channel.
                            FormMain.FormVaco.Disable_VacoReduce_Delay(ID);
                            FormTreatment.Clean_Treatment();
                            FormTreatment.Leave_Treatment();
                            // Once the treatment form is cleaned and left, the pump status is
                            // recomputed without this channel's therapy, and the vacuum view is
                            // redrawn.
                            FormMain.FormVaco.Update_Pump_Status();
                            FormMain.FormVaco.DrawLevel_1();
                        }
                        break;
                    }
                case FormMain.MenuType.MemoryLoad:
                case FormMain.MenuType.MemorySave:
                    {
                        FormMemory.Hide();
                        break;
                    }
            }
            #endregion

            // Updated last, so the hide switch above still saw the previous menu.
            this.Current_Menu = New_Menu;

            //Set the current output type of the current channel 
            if (FormMain.SelectedChannel.ID == FormMain.Channel_ID.CH_A)
                FormMain.Channel_A.DrawOutput_Channel_Output.Draw_Current_Output(true);
            else
                FormMain.Channel_A.DrawOutput_Channel_Output.Draw_Current_Output(false);

            if (FormMain.SelectedChannel.ID == FormMain.Channel_ID.CH_B)
                FormMain.Channel_B.DrawOutput_Channel_Output.Draw_Current_Output(true);
            else
                FormMain.Channel_B.DrawOutput_Channel_Output.Draw_Current_Output(false);

            // The sync icon and navigation buttons are refreshed after every change, since both
            // depend on FormMain-wide state set above.
            FormMain.Show_Hide_SynchronicIcon();
            FormMain.Show_Hide_Navigation_Buttons();
        }
        /// <summary>
        /// Fills in the Struct for ELT_Parameters when 'Set_Program_Parameters' was received for each sequence step.
        /// This upper structure is packed into the Send_Time or Send_Param structure to be sent to the device.
        /// </summary>
        public void Init_HW_Module()
        {
            // Electrotherapy setup runs for ET and also in combination mode. It stores the
            // hardware program number and step 1 in the struct, then raises this channel's
            // select-program, set-parameters and set-time requests, plus the shared combination
            // request.
            if ((SelectedTherapyType == TherapyTypes.ET) || (FormMain.bCO_Selected))
            {
                this.CurrentELTParameters.Program_number = m_hardwareProgramID;
                // The step starts at 1 here, while Clear_ELT_Parameters sets it to 0.
                this.CurrentELTParameters.Sequence_Step_number = 1;
                // The shared bSet_Combination request below is raised in plain ET too; this field
                // carries whether combination is actually on.
                this.CurrentELTParameters.Combi_On_Off = FormMain.bCO_Selected;

                //Startup
                if (ID == FormMain.Channel_ID.CH_A)
                {
                    FormMain.ELTMod.bSelect_Program_CHA = true;
                    FormMain.ELTMod.bSet_Parameters_CHA = true;
                }
                else
                {
                    FormMain.ELTMod.bSelect_Program_CHB = true;
                    FormMain.ELTMod.bSet_Parameters_CHB = true;
                }
                FormMain.ELTMod.bSet_Combination = true;

                // Therapy number 25 also requests rotation parameters. The field receives the
                // channel ID as an int, not a bool.
                if (this.SelectedTherapyNumber == 25)
                {
                    FormMain.ELTMod.bSet_Rotation_Parameters = Convert.ToInt32(ID);
                }
                if (ID == FormMain.Channel_ID.CH_A)
                {
                    FormMain.ELTMod.bSet_Time_CHA = true;
                }
                else
                {
                    FormMain.ELTMod.bSet_Time_CHB = true;
                }
                FormMain.FormVaco.Update_Pump_Status();
                // Each channel's vacuum state on the treatment screen is true only when the pump
                // is on and that channel's vacuum flag is set.
                FormMain.Update_Treatment_Vaco_Status(FormMain.FormVaco.Pump_ON && FormMain.FormVaco.CHA_VAC, FormMain.FormVaco.Pump_ON && FormMain.FormVaco.CHB_VAC);
            }

            // The laser starts only when the laser key check and the probe on the treatment form
            // both allow it. Otherwise nothing is requested, and the laser struct stays as
            // cleared.
            if ((this.SelectedTherapyType == TherapyTypes.LA) && (FormMain.LaserKeyOK) && (FormTreatment.LaserProbeEnabled == true))
            {

                FormMain.LASMod.bStart_Waiting = true;
                FormMain.LASMod.bSet_Parameters = Convert.ToInt32(ID);

            }
            // Ultrasound starts at intensity 0 in both US and combination mode. Any intensity then
            // comes only from rotary input through Update_Intensity.
            if ((SelectedTherapyType == TherapyTypes.US) || (FormMain.bCO_Selected))
            {
                this.CurrentUSParameters.Set_Intensity = 0;
                FormMain.USMod.bSet_Parameters = Convert.ToInt32(ID);
                FormMain.USMod.bSet_Time = Convert.ToInt32(ID);
            }
        }

        /// <summary>
        /// This method is used to update a certain parameter for the active therapy type
        /// </summary>
        public void Update_HW_Module_Parameter(int ParNr, double Value, bool Update_HW)
        {
            #region ELECTROTHERAPY
            // This block also runs in combination mode, so one ParNr can be handled by both the
            // electrotherapy and the ultrasound blocks. For example, ParNr 7 sets both the ELT
            // treatment time and the US time.
            if ((this.SelectedTherapyType == TherapyTypes.ET) || (FormMain.bCO_Selected))
            {
                // Change the new value that the user has selected
                this.CurrentELTParameters.Single_Parameter_Value = (int)Value;
                #region SingleParameter
                // Time parameters only set SetTreatmentTime and ignore Update_HW. The time request
                // is raised only at CurrentLevel 4 or more. They leave the Single_Parameter fields
                // unchanged.
                if ((ParNr == 6) || (ParNr == 7) || (ParNr == 8) || (ParNr == 1028))
                {
                    this.CurrentELTParameters.SetTreatmentTime = (short)Value;
                    if (this.CurrentLevel >= 4)
                    {
                        if (ID == FormMain.Channel_ID.CH_A)
                        {
                            FormMain.ELTMod.bSet_Time_CHA = true;
                        }
                        else
                        {
                            FormMain.ELTMod.bSet_Time_CHB = true;
                        }
                    }
                }

                else
                {
                    // Each case names one slot for a single-field update. Single_Parameter_Index
                    // selects the field, and NrOfBytes gives its width (1, 2 or 4), matching the
                    // field's byte, short or int type. A ParNr not listed leaves the index and
                    // width of the previous call in place.
                    switch (ParNr)
                    {
                        case 49:
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 1;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                // Casting the double to short or int truncates toward zero; for
                                // example 2.9 becomes 2.
                                this.CurrentELTParameters.Carrier_Wave_Freq = (short)Value;
                                break;
                            }
                        case 10: //Pulse Time 1 for RUSS
                        case 11: //AFS Time
                        case 13: //HVS Time 1
                        case 14: //HV Pulse Train Time 1
                        case 74:  //Pulse Train Time 1 for NEMS/EMS
                        case 123:  //Pulse wagon Time
                        case 130:  //HVS Pulse Train Time 1
                        case 144:  //Impulse Train Time
                        case 149:
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 2;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 4;
                                this.CurrentELTParameters.Pulse_Time = (int)Value;
                                break;
                            }
                        case 124:  //Wagon On/Off Time
                        case 150:
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 3;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 4;
                                this.CurrentELTParameters.Pulse_Time_2 = (int)Value;
                                break;
                            }
                        case 15: //Pause Time/HV PS Time Train
                        case 75: //Pulse Train Pause Time for NEMS/EMS
                        case 76:  //Pulse Train Pause time
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 4;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 4;
                                this.CurrentELTParameters.Pulse_Pause = (int)Value;
                                break;
                            }
                        case 20: //Burst Frequency
                        case 21:  //Burst Frequency
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 5;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Burst_Freq = (short)Value;
                                break;
                            }
                        case 16: //Base Frequency
                        case 18: //Base Frequency
                        case 19: //Base Frequency
                        case 43:  //HV Freq 1
                        case 44: //HV Frequency
                        case 50: //Wagon Main Frequency
                        case 71: //Base Frequency for NEMS/EMS
                        case 81: //Spannung Frequenz
                        case 107:  //HV Freq 1
                        case 125:  //Wagon Main Frequency
                        case 136:
                        case 138:
                        case 139:  //RUSS
                        case 142:  //C.V. Freq
                        case 143:
                        case 147:  //Basisfrequenz

                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 6;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Base_Pulse_DF_MF_AM_Freq = (short)Value;
                                break;
                            }
                        case 17:
                        case 51: //Wagon Top Frequency
                        case 108:  //HV Freq 2
                        case 140:
                        case 148:
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 7;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Top_Freq2 = (short)Value;
                                break;
                            }
                        case 22: //Frequency Increase Time for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 8;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Frequency_Increase_Time = (short)Value;
                                break;
                            }
                        case 23: //Frequency Decrease Time for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 9;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Frequency_Decrease_Time = (short)Value;
                                break;
                            }
                        case 24: //Hold Low Time for NEMS/EMS
                        case 45: //Hold Time
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 10;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Frequency_Hold_Low_Time_MF_Pause_RS_MF_Time_CP = (short)Value;
                                break;
                            }
                        case 46: //HF Time
                        case 47: //Hold High Time for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 11;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Frequency_Hold_High_Time_MF_Time_RS_DF_Time_CP = (short)Value;
                                break;
                            }
                        case 27: //Up Time for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 12;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Surge_In_Time = (short)Value;
                                break;
                            }
                        case 28: //Down Time for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 13;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Surge_out_Shrink_Time = (short)Value;
                                break;
                            }
                        case 30: //On Time
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 14;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.On_Time = (short)Value;
                                break;
                            }
                        case 31: //Off Time
                        {
                            // Parameter 31 writes the off/rest slot only when treatment mode 86 is
                            // absent or not 2. Parameter 82 below writes the same slot only when
                            // mode 86 is 2. Example: in mode 2, a change to 31 leaves the slot
                            // alone, and a change to 82 fills it.
                            int index = FormTreatment.FindParIndexByParNr(FormTreatment.Full_ExpertParameterList, 86);
                            if (index != -1)
                            {
                                if (FormTreatment.Full_ExpertParameterList[index].Value != 2)
                                {
                                    this.CurrentELTParameters.Single_Parameter_Index = 15;
                                    this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                    this.CurrentELTParameters.Off_Active_Rest_Time = (short)Value;
                                }
                            }
                            else
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 15;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Off_Active_Rest_Time = (short)Value;
                            }
                            break;
                        }
                        case 82: //Rest Time for NEMS/EMS
                            {
                                int index = FormTreatment.FindParIndexByParNr(FormTreatment.Full_ExpertParameterList, 86);
                                if ((index != -1))
                                {
                                    if (FormTreatment.Full_ExpertParameterList[index].Value == 2)
                                    {
                                        this.CurrentELTParameters.Single_Parameter_Index = 15;
                                        this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                        this.CurrentELTParameters.Off_Active_Rest_Time = (short)Value;
                                    }
                                }
                                break;
                            }
                        case 32: //I Max Freq
                        case 33: //I min Frequency
                        case 34: //II max Frequency
                        case 35: //II min Frequency
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 16;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Rest_Freq = (short)Value;
                                break;
                            }
                        case 36: //II. Frequency
                        case 37: //N max Frequency
                        case 38: //CP 2. Frequency
                        case 89: //Freq part 2 sawtooth
                        case 126: //Its on Frequency
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 17;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.On2_Freq = (short)Value;
                                break;
                            }
                        case 127: //On=On2 Time
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 18;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.On_On2_Time = (short)Value;
                                break;
                            }
                        case 85: //on phase intensity reduction for NEMS/EMS
                        case 128: //Its-RM
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 19;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.On2_Intensity_Reduction = (byte)Value;
                                break;
                            }
                        case 84: //Rest Phase Intensity Reduction for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 20;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.Rest_Intensity_Reduction = (byte)Value;
                                break;
                            }
                        case 72: //Electrode Type for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 22;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;

                                // Value 0 means synchronised (sent as 2), 1 means alternating
                                // (sent as 1), and 2 means neither (sent as 0). Any other value
                                // keeps the previous flags and sends Value itself.
                                switch ((int)Value)
                                {
                                    case 0:
                                        {
                                            this.CurrentELTParameters.Alternating_Channels = false;
                                            this.CurrentELTParameters.Synchronised_Channels = true;
                                            this.CurrentELTParameters.Single_Parameter_Value = 2;
                                            break;
                                        }
                                    case 1:
                                        {
                                            this.CurrentELTParameters.Alternating_Channels = true;
                                            this.CurrentELTParameters.Synchronised_Channels = false;
                                            this.CurrentELTParameters.Single_Parameter_Value = 1;
                                            break;
                                        }
                                    case 2:
                                        {
                                            this.CurrentELTParameters.Alternating_Channels = false;
                                            this.CurrentELTParameters.Synchronised_Channels = false;
                                            this.CurrentELTParameters.Single_Parameter_Value = 0;
                                            break;
                                        }
                                }
                                // Either mode clears the other channel and sets its
                                // SelectedProgramNumber to -1. The FormMain-wide
                                // bALT_Sync_Selected then makes Update_Intensity take the therapy
                                // of a channel with none from its partner.
                                if(CurrentELTParameters.Alternating_Channels || CurrentELTParameters.Synchronised_Channels)
                                {
                                    FormMain.ClearOtherChannel(this);
                                }

                                FormMain.bALT_Sync_Selected = CurrentELTParameters.Alternating_Channels || CurrentELTParameters.Synchronised_Channels;

                                // if alt or sync, the other channel will not have a program number stored in it
                                if (FormMain.bALT_Sync_Selected)
                                {
                                    if (this.ID == FormMain.Channel_ID.CH_A)
                                    {
                                        FormMain.Channel_B.SelectedProgramNumber = -1;
                                    }
                                    else if (this.ID == FormMain.Channel_ID.CH_B)
                                    {
                                        FormMain.Channel_A.SelectedProgramNumber = -1;
                                    }
                                }


                                // Both channels' output data are regenerated, not just this
                                // channel's.
                                FormMain.Channel_A.FormTreatment.GenerateOutputWindowData();
                                FormMain.Channel_B.FormTreatment.GenerateOutputWindowData();
                                FormMain.Show_Hide_SynchronicIcon();
                                break;
                            }
                        case 61: //Electrode Type (CH-A) for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 23;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                // Convert.ToBoolean of a double is true for any nonzero value.
                                // Value 1 gives false, so ISO_Setting becomes true and 1 is sent.
                                // Value 2 gives true, so ISO_Setting becomes false and 0 is sent.
                                this.CurrentELTParameters.ISO_Setting = !(Convert.ToBoolean(Value - 1));
                                this.CurrentELTParameters.Single_Parameter_Value = Convert.ToByte(CurrentELTParameters.ISO_Setting);
                                break;
                            }
                        case 9: //Pulse shape for RUSS
                        case 73:
                        case 77: //HV Pulse Train Pulse shape
                        case 145:
                        case 151:
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 24;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                // Pulse shape, CC/CV and rotation mode share one mapping: list
                                // value 1 becomes false and 0, and value 2 becomes true and 1.
                                this.CurrentELTParameters.Pulse_Shape = Convert.ToBoolean(Value - 1);
                                this.CurrentELTParameters.Single_Parameter_Value = (int)(Value - 1);
                                break;
                            }
                        case 39: //CC CV
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 25;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.CC_CV = Convert.ToBoolean(Value - 1);
                                this.CurrentELTParameters.Single_Parameter_Value = (int)(Value - 1);

                                // A CC/CV change marks both channels' ELT info as changed, not
                                // only this channel's.
                                FormMain.ELTMod.ELT_CHA_InfoChanged = true;
                                FormMain.ELTMod.ELT_CHB_InfoChanged = true;

                                break;
                            }
                        case 1: //Polarity +
                        case 2: //Polarity -
                        case 3: //1Phase polarity +
                        case 4: //1Phase polarity -
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 26;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                // While the bipolar variant is on, the new polarity keeps it by
                                // adding 3: Value 1 becomes 4 and Value 4 becomes 7.
                                if (this.CurrentELTParameters.Bipolar)
                                {
                                    this.CurrentELTParameters.Polarity = (byte)(Value + 3);
                                }
                                else
                                {
                                    this.CurrentELTParameters.Polarity = (byte)(Value);
                                }
                                this.CurrentELTParameters.Single_Parameter_Value = this.CurrentELTParameters.Polarity;
                                break;
                            }

                        case 5: //Bipolar for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 26;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;

                                // Value 1 turns bipolar on and value 2 turns it off. A value that
                                // matches the current state changes nothing but still sends
                                // Polarity again.
                                if ((this.CurrentELTParameters.Bipolar) && (Value == 2))
                                {
                                    // Subtracting 3 maps the values 4 to 7 back to 1 to 4. Value 4
                                    // is both polarity 4 and the bipolar variant of polarity 1, so
                                    // the variant is kept apart in Bipolar.
                                    this.CurrentELTParameters.Polarity = (byte)(this.CurrentELTParameters.Polarity - 3);
                                    this.CurrentELTParameters.Bipolar = false;
                                }
                                else if ((!this.CurrentELTParameters.Bipolar) && (Value == 1))
                                {
                                    this.CurrentELTParameters.Polarity = (byte)(this.CurrentELTParameters.Polarity + 3);
                                    this.CurrentELTParameters.Bipolar = true;
                                }
                                this.CurrentELTParameters.Single_Parameter_Value = this.CurrentELTParameters.Polarity;
                                break;
                            }
                        // Mode 86 also decides whether Off Time (31) or Rest Time (82) fills the
                        // off/rest slot above.
                        case 86: //Treatment Mode for NEMS/EMS
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 27;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.Special_Mode = (byte)Value;
                                break;
                            }
                        case 26: //Sweep Mode
                        case 95: //Sweep Mode
                        case 96: //Sweep Mode
                        case 141:
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 28;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.Sweep_Mode = (byte)Value;
                                break;
                            }
                        case 54: //Rotation Time
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 29;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.Rotation_time = (byte)Value;
                                break;
                            }
                        case 60: //Segment Time
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 30;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.Segment_time = (byte)Value;
                                break;
                            }
                        case 55: //Rotation Angle
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 31;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Rotation_Angle = (short)Value;
                                break;
                            }
                        case 56: //Pencil Segment Angle
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 32;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 2;
                                this.CurrentELTParameters.Segment_Angle = (short)Value;
                                break;
                            }
                        case 53: //Mode
                            {
                                this.CurrentELTParameters.Single_Parameter_Index = 33;
                                this.CurrentELTParameters.Single_Parameter_NrOfBytes = 1;
                                this.CurrentELTParameters.Rotation_mode = Convert.ToBoolean(Value - 1);
                                this.CurrentELTParameters.Single_Parameter_Value = (int)(Value - 1);
                                break;
                            }
                    }

                    // With Update_HW false the struct is updated but nothing is requested from
                    // ELTMod.
                    if (Update_HW)
                    {
                        if (ID == FormMain.Channel_ID.CH_A)
                        {
                            FormMain.ELTMod.bSet_Single_Parameter_CHA = true;
                        }
                        else
                        {
                            FormMain.ELTMod.bSet_Single_Parameter_CHB = true;
                        }
                    }
                }
                    #endregion
            }
            #endregion

            #region LASER
            if ((this.SelectedTherapyType == TherapyTypes.LA))
            {
                switch (ParNr)
                {
                    // A new pulse frequency recomputes the rotary position that matches the set
                    // energy and forces this channel's encoder to it. Example: Set_E 100, Epulse 2
                    // and frequency 5000 give 100 / (2 × 5000 / 10000) = 100. A quad probe makes
                    // the divisor four times larger, giving 25. The int cast truncates.
                    case 110:
                        {
                            this.CurrentLASParameters.Set_Pulse_freq = Value;
                            int Temp_Max_E = 0;
                            if (FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.Quad)
                            {
                                Temp_Max_E = (int)(this.CurrentLASParameters.Set_E / (FormMain.LASMod.CurrentLasInfo.Epulse * 4 * (this.CurrentLASParameters.Set_Pulse_freq ) / 10000));
                            }
                            else
                            {
                                Temp_Max_E = (int)(this.CurrentLASParameters.Set_E / (FormMain.LASMod.CurrentLasInfo.Epulse * (this.CurrentLASParameters.Set_Pulse_freq ) / 10000));
                            }
                            if (this.ID == FormMain.Channel_ID.CH_A)
                                FormMain.EncoderCheck.Force_EncoderValue_CHA(Temp_Max_E);
                            if (this.ID == FormMain.Channel_ID.CH_B)
                                FormMain.EncoderCheck.Force_EncoderValue_CHB(Temp_Max_E);
                            break;
                        }
                    case 1028:
                        {
                            // The energy follows the treatment time (LA_Handling, connection
                            // state 2).
                            if (Update_HW)
                                FormMain.LASMod.LasConnectionState = 2;
                            break;
                        }
                    case 111:
                        {
                            // A new energy also raises bReset_Energy on the laser module.
                            this.CurrentLASParameters.Set_E = Value;
                            FormMain.LASMod.bReset_Energy = true;
                            break;
                        }
                    case 112:
                        {
                            // Value 2 turns repeat mode off and 1 turns it on; other values keep
                            // it.
                            if (Value == 2)
                            {
                                this.CurrentLASParameters.Set_Repeat_mode = false;
                            }
                            else if (Value == 1)
                            {
                                this.CurrentLASParameters.Set_Repeat_mode = true;
                            }
                            break;
                        }
                }
                // Both allowed fields are set to 10 on every laser call, whatever ParNr is.
                // Clear_LAS_Parameters sets them to 0.
                this.CurrentLASParameters.Set_Type_allowed = 10;
                this.CurrentLASParameters.Set_Owner_allowed = 10;
                if (Update_HW)
                {
                    FormMain.LASMod.bSet_Parameters = Convert.ToInt32(ID);
                }
            }
            #endregion

            #region ULTRASOUND
            if ((this.SelectedTherapyType == TherapyTypes.US) || (FormMain.bCO_Selected))
            {
                switch (ParNr)
                {
                    // In combination mode the ultrasound time is forced to 0 instead of the chosen
                    // value.
                    case 7:     //UST Treatment Time
                        {
                            if (FormMain.bCO_Selected)
                            {
                                this.CurrentUSParameters.Set_TreatmentTime = 0;
                            }
                            else
                            {
                                this.CurrentUSParameters.Set_TreatmentTime = (short)Value;
                            }
                            if (Update_HW)
                            {
                                FormMain.USMod.bSet_Time = Convert.ToInt32(ID);
                            }
                            break;
                        }
                    case 100:   //Frequency
                        {
                            this.CurrentUSParameters.Set_Frequency = (byte)(Value);
                            if (Update_HW)
                            {
                                FormMain.USMod.bSet_Parameters = Convert.ToInt32(ID);
                            }
                            break;
                        }
                    case 101:   //Mode
                        {
                            this.CurrentUSParameters.Set_Active_Channel = (byte)Value;
                            // On the device type checked here, a mode change zeroes both encoders,
                            // not only this channel's.
                            if (Globals.Current_Device_Type == Globals.DeviceType.Pulson)
                            {
                                FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                                FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                            }
                            if (Update_HW)
                            {
                                FormMain.USMod.bSet_Parameters = Convert.ToInt32(ID);
                            }
                            break;
                        }
                    case 121:   //Duty Cycle
                        {
                            // Values 0 to 5 are multiplied by 10 into a percentage, for example 3
                            // becomes 30. Any value above 5 gives 100.
                            if (Value <= 5)
                            {
                                this.CurrentUSParameters.Set_Duty_Cycle = (byte)(Value * 10);
                            }
                            else
                            {
                                this.CurrentUSParameters.Set_Duty_Cycle = 100;
                            }
                            if (Update_HW)
                            {
                                // A duty-cycle change raises both the parameter request and the
                                // intensity/duty request for this channel.
                                FormMain.USMod.bSet_Parameters = Convert.ToInt32(ID);
                                FormMain.USMod.bSet_Intensity_Duty = Convert.ToInt32(ID);
                            }
                            break;
                        }
                    default: break;
                }
            }
            #endregion
        }

        /// <summary>
        /// Disables the hardware work threads
        /// </summary>
        public void Disable_HW_Module()
        {
            // Each module is stopped only for the therapy type it runs. Combination mode stops
            // both electrotherapy and ultrasound.
            // A start still queued would reach the module after its end: it is dropped.
            if (this.SelectedTherapyType == TherapyTypes.LA)
            {
                FormMain.LASMod.bStart_Waiting = false;
                FormMain.LASMod.bEnd = true;
            }
            if ((SelectedTherapyType == TherapyTypes.ET) || (FormMain.bCO_Selected))
            {
                if (ID == FormMain.Channel_ID.CH_A)
                {
                    // The chained assignment clears all three start requests of this channel and
                    // leaves the other channel's flags untouched.
                    FormMain.ELTMod.bSelect_Program_CHA = FormMain.ELTMod.bSet_Parameters_CHA = FormMain.ELTMod.bSet_Time_CHA = false;
                    FormMain.ELTMod.bEnd_CHA = true;
                }
                else if (ID == FormMain.Channel_ID.CH_B)
                {
                    FormMain.ELTMod.bSelect_Program_CHB = FormMain.ELTMod.bSet_Parameters_CHB = FormMain.ELTMod.bSet_Time_CHB = false;
                    FormMain.ELTMod.bEnd_CHB = true;
                }
            }
            if ((SelectedTherapyType == TherapyTypes.US) || (FormMain.bCO_Selected))
            {
                // Ultrasound has one end flag for the whole module rather than one per channel.
                FormMain.USMod.bEnd = true;
            }
        }

        /// <summary>
        /// Updates the appropriate channel's intensity with the given rotary value. I.e. when CHA is rotating, it updates the channel A's intensity
        /// </summary>
        /// <param name="RotaryValue"></param>
        public void Update_Intensity(int RotaryValue)
        {
            // max_intensity stays 0 for an ID other than CH_A or CH_B.
            double max_intensity = 0;
            int TempTherapyType = 0;
            bool TempIsCCCV;
            // The case when we are on the treatment list level and one of the 3 alternating/synchronized treatments are selected
            if(FormMain.bALT_Sync_Selected && SelectedTherapyType == TherapyTypes.None)
            {
                // In alternating or synchronised mode, the channel whose program was dropped has
                // no therapy of its own. Its therapy number and CC/CV are therefore taken from the
                // other channel.
                if (ID == FormMain.Channel_ID.CH_A)
                {
                    TempTherapyType = FormMain.Channel_B.SelectedTherapyNumber;
                    TempIsCCCV = FormMain.Channel_B.CurrentELTParameters.CC_CV;
                }
                else
                {
                    
                    TempTherapyType = FormMain.Channel_A.SelectedTherapyNumber;
                    TempIsCCCV = FormMain.Channel_A.CurrentELTParameters.CC_CV;
                }
            }
            else // Any other case
            {
                // The range tables below use TempTherapyType, while the diagnostic checks and the
                // therapy-25 check use this channel's own SelectedTherapyNumber.
                TempTherapyType = SelectedTherapyNumber;
                TempIsCCCV = CurrentELTParameters.CC_CV;
            }

            // The electrotherapy display runs for ET, for channel A in combination mode, and for a
            // channel with no therapy in alternating or synchronised mode. In combination mode,
            // channel B goes to the ultrasound block instead.
            if ((SelectedTherapyType == TherapyTypes.ET) || (FormMain.bCO_Selected && ID == FormMain.Channel_ID.CH_A) || (SelectedTherapyType == TherapyTypes.None && FormMain.bALT_Sync_Selected))
            #region ELECTROTHERAPY
            {
                if (ID == FormMain.Channel_ID.CH_A)
                {
                    // The shown value is the set intensity divided by 10; for example 245 becomes
                    // 24.5. The bar below uses the actual intensity, except for therapy 25.
                    max_intensity = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHA;
                }
                else if (ID == FormMain.Channel_ID.CH_B)
                {
                    max_intensity = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHB;
                }

                // Full scale for the intensity bar, chosen from the therapy number. A number that
                // appears in no table leaves it at 0.
                double TargetMaxIntensity = 0;
                //Patient Micro, Diagnostics Sinus, Diagnostics Acu, Diagnostics Skin
                if (SelectedTherapyNumber == 48 || SelectedTherapyNumber == 36 || SelectedTherapyNumber == 37 || SelectedTherapyNumber == 59)
                {
                    // These diagnostic therapies use a full scale of 10000 and one decimal. The
                    // next group uses 5000 and the default number format.
                    TargetMaxIntensity = 10000;
                    CurrentOutputData.Intensity_Value = (max_intensity / 10).ToString("0.0");
                    CurrentOutputData.Intensity_Unit = "µÂ";
                }
                //Diagnostics Micro, Diagnostics Muscle, Diagnostics EMS Specific
                else if (SelectedTherapyNumber == 38 || SelectedTherapyNumber == 39 || SelectedTherapyNumber == 60)
                {
                    TargetMaxIntensity = 5000;
                    CurrentOutputData.Intensity_Value = (max_intensity / 10).ToString();
                    CurrentOutputData.Intensity_Unit = "V";
                }
                else if (TempIsCCCV)
                {
                    // The CC/CV table differs from the plain one. For example, 42 to 46 get 1200
                    // only with CC/CV, and 27 gets 400 only without it.
                    switch (TempTherapyType)
                    {
                        case 2:
                        case 4:
                        case 5:
                        case 11:
                        case 12:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 32:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                        case 56:
                        case 57:
                            {
                                TargetMaxIntensity = 800;
                                break;
                            }
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 13:
                        case 14:
                        case 34:
                        case 42:
                        case 43:
                        case 44:
                        case 45:
                        case 46:
                            {
                                TargetMaxIntensity = 1200;
                                break;
                            }
                        case 15:
                        case 16:
                        case 17:
                        case 23:
                        case 24:
                        case 25:
                        case 41:
                        case 58:
                            {
                                TargetMaxIntensity = 1000;
                                break;
                            }
                    }
                    // CC/CV uses default ToString, so 245 shows as 24.5 but 240 shows as 24. The
                    // plain branch always keeps one decimal.
                    CurrentOutputData.Intensity_Value = (max_intensity / 10).ToString();
                    CurrentOutputData.Intensity_Unit = "V";
                }
                else
                {
                    switch (TempTherapyType)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 11:
                        case 12:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                        case 28:
                        case 29:
                        case 30:
                        case 31:
                        case 32:
                        case 33:
                            {
                                TargetMaxIntensity = 800;
                                break;
                            }
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 13:
                        case 14:
                        case 34:
                            {
                                TargetMaxIntensity = 1200;
                                break;
                            }
                        case 15:
                        case 16:
                        case 17:
                        case 23:
                        case 24:
                        case 25:
                        case 26:
                            {
                                TargetMaxIntensity = 1000;
                                break;
                            }
                        case 27:
                            {
                                TargetMaxIntensity = 400;
                                break;
                            }
                    }


                    CurrentOutputData.Intensity_Value = (max_intensity / 10).ToString("0.0");
                    CurrentOutputData.Intensity_Unit = "mÂ";
                }
                // Therapy 25 scales the bar by set intensity rather than actual intensity.
                // Example: 400 against a full scale of 800 gives a bar length of 0.5.
                if (SelectedTherapyNumber == 25)
                {
                    if (ID == FormMain.Channel_ID.CH_A)
                    {
                        CurrentOutputData.IntensityBarLength = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHA / TargetMaxIntensity;
                    }
                    else if (ID == FormMain.Channel_ID.CH_B)
                    {
                        CurrentOutputData.IntensityBarLength = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHB / TargetMaxIntensity;
                    }
                }
                else
                {
                    if (ID == FormMain.Channel_ID.CH_A)
                    {
                        CurrentOutputData.IntensityBarLength = FormMain.ELTMod.CurrentELTInfo.Actual_Intensity_CHA / TargetMaxIntensity;
                    }
                    else if (ID == FormMain.Channel_ID.CH_B)
                    {
                        CurrentOutputData.IntensityBarLength = FormMain.ELTMod.CurrentELTInfo.Actual_Intensity_CHB / TargetMaxIntensity;
                    }
                }
            }
            #endregion

            #region LASER
            // The laser display runs only when the module reports a nonzero average power, which
            // also keeps the divisions below from dividing by zero.
            if ((SelectedTherapyType == TherapyTypes.LA) && (FormMain.LASMod.CurrentLasInfo.Average_Power != 0))
            {
                // Energy is the rotary value times the average power. Example: rotary 100 at power
                // 2 gives 200, and dividing back gives 100, which is within 3600.
                // Update_HW_Module_Parameter(111) then stores and sends the 200 and raises
                // bReset_Energy.
                if (((RotaryValue * FormMain.LASMod.CurrentLasInfo.Average_Power) / FormMain.LASMod.CurrentLasInfo.Average_Power) <= 3600)
                {
                    CurrentLASParameters.Set_E = RotaryValue * FormMain.LASMod.CurrentLasInfo.Average_Power;
                    Update_HW_Module_Parameter(111, CurrentLASParameters.Set_E, true);
                }
                // The minimum pulse frequency on the form follows the energy: Set_E / (3.6 ×
                // Epulse), times 4 for a quad probe, truncated and then multiplied by 10. Example:
                // Set_E 200 and Epulse 2 give 27.7, then 27, then 270. With a quad probe they give
                // 6.9, then 6, then 60.
                if (FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.Quad)
                    FormTreatment.NormalParameterList[FormTreatment.FindParIndexByParNr(FormTreatment.NormalParameterList, 110)].Var_Min = (int)(CurrentLASParameters.Set_E / ((3.6 * FormMain.LASMod.CurrentLasInfo.Epulse) * 4)) * 10;
                else
                    FormTreatment.NormalParameterList[FormTreatment.FindParIndexByParNr(FormTreatment.NormalParameterList, 110)].Var_Min = (int)(CurrentLASParameters.Set_E / ((3.6 * FormMain.LASMod.CurrentLasInfo.Epulse))) * 10;

            }
            #endregion

            #region ULTRASOUND
            // The ultrasound display runs for US and, in combination mode, only for channel B,
            // whose rotary drives the ultrasound intensity.
            if ((this.SelectedTherapyType == TherapyTypes.US) || ((FormMain.bCO_Selected) && (ID == FormMain.Channel_ID.CH_B)))
            {
                if (FormMain.bCO_Selected)
                {
                    // The intensity follows the rotary only while a head is connected; without one
                    // it is held at 0 and the encoder is forced back. Above Max_Intensity it is
                    // capped and the encoder is forced to the cap; for example, rotary 25 with
                    // maximum 20 gives 20.
                    if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH != USModule.USHeads.None)
                    {
                        // In combination mode the value is stored in channel A's ultrasound struct
                        // and requested for channel A, while B's encoder is the one corrected.
                        FormMain.Channel_A.CurrentUSParameters.Set_Intensity = (byte)RotaryValue;
                        if (FormMain.Channel_A.CurrentUSParameters.Set_Intensity > FormMain.Channel_A.CurrentUSParameters.Max_Intensity)
                        {
                            FormMain.Channel_A.CurrentUSParameters.Set_Intensity = FormMain.Channel_A.CurrentUSParameters.Max_Intensity;
                            FormMain.EncoderCheck.Force_EncoderValue_CHB(FormMain.Channel_A.CurrentUSParameters.Max_Intensity);
                        }
                    }
                    else
                    {
                        FormMain.Channel_A.CurrentUSParameters.Set_Intensity = 0;
                        FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                    }
                    FormMain.USMod.bSet_Intensity_Duty = Convert.ToInt32(FormMain.Channel_A.ID);
                }
                else
                {
                    if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH != USModule.USHeads.None)
                    {
                        this.CurrentUSParameters.Set_Intensity = (byte)RotaryValue;
                        if (this.CurrentUSParameters.Set_Intensity > this.CurrentUSParameters.Max_Intensity)
                        {
                            this.CurrentUSParameters.Set_Intensity = this.CurrentUSParameters.Max_Intensity;
                            if (ID == FormMain.Channel_ID.CH_A)
                                FormMain.EncoderCheck.Force_EncoderValue_CHA(this.CurrentUSParameters.Max_Intensity);

                            if (ID == FormMain.Channel_ID.CH_B)
                                FormMain.EncoderCheck.Force_EncoderValue_CHB(this.CurrentUSParameters.Max_Intensity);
                        }
                    }
                    else
                    {
                        this.CurrentUSParameters.Set_Intensity = 0;
                        if (ID == FormMain.Channel_ID.CH_A)
                            FormMain.EncoderCheck.Force_EncoderValue_CHA(0);

                        if (ID == FormMain.Channel_ID.CH_B)
                            FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                    }
                    FormMain.USMod.bSet_Intensity_Duty = Convert.ToInt32(ID);
                }
            }
            #endregion

        }

        /// <summary>
        /// Gets the 'treatment'(therapy) from the TherapyNr given.
        /// </summary>
        /// <param name="TherapyNr"></param>
        /// <returns></returns>
        public TherapyTypes Get_TherapyType(int TherapyNr)
        {
            // Example mapping: 35 gives LA and 40 gives US. 41 to 46 and 49 to 60 give CO.
            // Anything else, including 47, 48 and negative numbers, gives ET. This method never
            // returns None or HR.
            if (TherapyNr == 35)
                return TherapyTypes.LA;
            if (TherapyNr == 40)
                return TherapyTypes.US;
            if ((TherapyNr >= 41 && TherapyNr <= 46) || (TherapyNr >= 49 && TherapyNr <= 60))
                return TherapyTypes.CO;

            return TherapyTypes.ET;
        }

        /// <summary>
        /// Clears the currently selected LAS Parameters
        /// </summary>
        public void Clear_LAS_Parameters()
        {
            this.CurrentLASParameters.Set_Pulse_freq = 0d;
            this.CurrentLASParameters.Set_E = 0d;
            this.CurrentLASParameters.Set_Repeat_mode = false;
            this.CurrentLASParameters.Set_Type_allowed = 0;
            this.CurrentLASParameters.Set_Owner_allowed = 0;
            // Clearing also raises bReset_Energy on the laser module.
            FormMain.LASMod.bReset_Energy = true;
        }

        /// <summary>
        /// Clears the currently selected US Parameters
        /// </summary>
        public void Clear_US_Parameters()
        {
            // Clearing marks the head as disconnected; the treatment screen takes the attached
            // head again (FormTreatment.InitParamsForm).
            FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.None;
            // After clearing, the defaults are not all zero: frequency 1, duty 100 and maximum
            // intensity 20. The intensity/duty request is then raised for this channel.
            this.CurrentUSParameters.Set_TreatmentTime = 0;
            this.CurrentUSParameters.Set_Active_Channel = 0;
            this.CurrentUSParameters.Set_Frequency = 1;
            this.CurrentUSParameters.Set_Duty_Cycle = 100;
            this.CurrentUSParameters.Set_Intensity = 0;
            this.CurrentUSParameters.Max_Intensity = 20;
            FormMain.USMod.bSet_Intensity_Duty = Convert.ToInt32(ID);
        }

        /// <summary>
        /// Clears the currently selected ELT Parameters
        /// </summary>
        public void Clear_ELT_Parameters()
        {
            // Every field is zeroed except the three Single_Parameter fields, which keep their
            // last values. The sequence time in the output data is hidden too.
            this.CurrentELTParameters.SetTreatmentTime = 0;
            this.CurrentELTParameters.Program_number = 0;
            this.CurrentELTParameters.Sequence_Step_number = 0;
            this.CurrentELTParameters.Carrier_Wave_Freq = 0;
            this.CurrentELTParameters.Pulse_Time = 0;
            this.CurrentELTParameters.Pulse_Time_2 = 0;
            this.CurrentELTParameters.Pulse_Pause = 0;
            this.CurrentELTParameters.Burst_Freq = 0;
            this.CurrentELTParameters.Base_Pulse_DF_MF_AM_Freq = 0;
            this.CurrentELTParameters.Top_Freq2 = 0;
            this.CurrentELTParameters.Frequency_Increase_Time = 0;
            this.CurrentELTParameters.Frequency_Decrease_Time = 0;
            this.CurrentELTParameters.Frequency_Hold_Low_Time_MF_Pause_RS_MF_Time_CP = 0;
            this.CurrentELTParameters.Frequency_Hold_High_Time_MF_Time_RS_DF_Time_CP = 0;
            this.CurrentELTParameters.Surge_In_Time = 0;
            this.CurrentELTParameters.Surge_out_Shrink_Time = 0;
            this.CurrentELTParameters.On_Time = 0;
            this.CurrentELTParameters.Off_Active_Rest_Time = 0;
            this.CurrentELTParameters.Rest_Freq = 0;
            this.CurrentELTParameters.On2_Freq = 0;
            this.CurrentELTParameters.On_On2_Time = 0;
            this.CurrentELTParameters.On2_Intensity_Reduction = 0;
            this.CurrentELTParameters.Rest_Intensity_Reduction = 0;
            this.CurrentELTParameters.Electrode_Type = false;
            this.CurrentELTParameters.Alternating_Channels = false;
            this.CurrentELTParameters.Synchronised_Channels = false;
            this.CurrentELTParameters.ISO_Setting = false;
            this.CurrentELTParameters.Pulse_Shape = false;
            this.CurrentELTParameters.CC_CV = false;
            this.CurrentELTParameters.Polarity = 0;
            this.CurrentELTParameters.Bipolar = false;
            this.CurrentELTParameters.Special_Mode = 0;
            this.CurrentELTParameters.Sweep_Mode = 0;
            this.CurrentELTParameters.Rotation_time = 0;
            this.CurrentELTParameters.Segment_time = 0;
            this.CurrentELTParameters.Rotation_Angle = 0;
            this.CurrentELTParameters.Segment_Angle = 0;
            this.CurrentELTParameters.Rotation_mode = false;
            this.CurrentELTParameters.Combi_On_Off = false;
            this.CurrentELTParameters.Vacuum_On_Off = false;
            this.CurrentOutputData.Show_Seq_Time = false;

        }
        
        #endregion

        #region METHOD RELATED

        /// <summary>
        /// Represents data for a particular list item in an electrode placement.
        /// In other words, stores the string number and the EPID for a particular list item in an electrode placement
        /// </summary>
        public class EpListItem
        {
            /// <summary>
            /// Holds the number which can be used to get the string value from the strings.xml. Indirect way of getting the string to show to user in GUI
            /// </summary>
            public int StrNr { get; set; }

            /// <summary>
            /// This is what the output module uses as it's product specific data. This is an index value of [0-4]
            /// </summary>
            public int EPID { get; set; }
        }

        /// <summary>
        /// Represents the types of treatments available
        /// </summary>
        public enum TherapyTypes
        {
            /// <summary>
            /// Electrotherapy
            /// </summary>
            ET = 0,

            /// <summary>
            /// Ultrasound
            /// </summary>
            US = 1,

            /// <summary>
            /// Laser
            /// </summary>
            LA = 2,

            /// <summary>
            /// Combination of two treatments simultaneously (ULTRASOUND + ELECTROSTIM)
            /// </summary>
            CO = 3,
            /// <summary>
            /// None, this is its default value
            /// </summary>
            None = 4,

            /// <summary>
            /// Special therapy that the warnings tell apart
            /// </summary>
            HR = 5,
        }

        /// <summary>
        /// Flat struct with one field per electrotherapy setting. Its last three fields describe a
        /// single-field update: which field (Single_Parameter_Index), its value, and its width in
        /// bytes. Update_HW_Module_Parameter fills those three.
        /// </summary>
        public struct ELTParameters
        {
            public short SetTreatmentTime;  // = Total duration of the treatment in s    /* Set, when one of the 3 values that are referring to treatmenttime specifically are changed. */
            public int Program_number;  //Programme number of this therapy that is being generated from the indiction                            /* Received from the PC side from the GUI */
            public byte Sequence_Step_number; // Current sequence number. This is not their unique ID(refer to results file) and will always be 0(first) for single programs
            public short Carrier_Wave_Freq; // HFS Hz / PS Ets. Hz / DF Hz / CP Hz                                                                /* Received from the PC side from the GUI */
            public int Pulse_Time; //[RUSS Pulse Length in  0,1 ms / HV Pulse Time in us / Pulse Length in 100 us / ctr In and Ctr Out shrinkage Time in ms / RM Rest Time in ms                /* Received from the PC side from the GUI */
            public int Pulse_Time_2; // [Wagon On/off Time in ms / RM On Time in ms                                                                      /* Received from the PC side from the GUI */
            public int Pulse_Pause; // [Pause Time in ms / HVS Pause Time in us / Pulse Rest in 100 us                                              /* Received from the PC side from the GUI */
            public short Burst_Freq; //[Burst Frequency in Hz (0,0.5-500)                                                                          /* Received from the PC side from the GUI */
            public short Base_Pulse_DF_MF_AM_Freq; //[DF Pulse Base Freq in Hz / MF Modulation Freq in Hz / Basic Frequency in Hz/ AM Freq / RM gesam Frequency  /* Received from the PC side from the GUI */
            public short Top_Freq2;  // [Wagon Freq2 + On2 Freq + Max Frequency + MF Top Freq + HVS Freq2                                         /* Received from the PC side from the GUI */
            public short Frequency_Increase_Time;  // [ctr increase time
            public short Frequency_Decrease_Time; // [ctr down time 
            public short Frequency_Hold_Low_Time_MF_Pause_RS_MF_Time_CP; // [ctr hold low Time / Pause Time / MF Pause Pulse time RM Rest time on Hb. / CP 1 Time in ms
            public short Frequency_Hold_High_Time_MF_Time_RS_DF_Time_CP;  // [ctr hold high Time / Time in ms / RM Time on Hb. / DF Pulse Time in ms / CP2 Time in ms
            public short Surge_In_Time; // ctr 1 time 
            public short Surge_out_Shrink_Time; // ctr 2 time
            public short On_Time; // ms Time on (no=off)
            public short Off_Active_Rest_Time; // ms Time off(no= on); active rest time
            public short Rest_Freq; // I max Frequency / I min Frequency / II max Frequency / II min Frequency                                    /* Received from the PC side from the GUI */
            public short On2_Freq; // Second Frequency, on2Frequency
            public short On_On2_Time;  // ON=ON2 Time
            public byte On2_Intensity_Reduction; // On2 Phase Intensity Reduction %
            public byte Rest_Intensity_Reduction; // Rest Phase Intensity Reduction %
            public bool Electrode_Type; /*0 Single, 1 ALT.*/

            /// <summary> /* Received from the PC side, but isn't really used because LED 'SYNCHRON.' is always turned on by the device, regardless of setting from GUI */
            /// Consecutive treatment 
            /// (Only for EMS/NEMS Machines)
            /// </summary> 
            public bool Alternating_Channels;

            /// <summary> /* Received from the PC side */
            /// Synchronised treatment
            /// (Only for EMS/NEMS Machines)
            /// </summary> 
            public bool Synchronised_Channels;

            /// <summary> /* Received from the PC side */
            /// ISO Settings
            /// 0 = NON
            /// 1 = ISO
            /// </summary> 
            public bool ISO_Setting;
            public bool Pulse_Shape; /*0 Square, 1 Sinus*/
            public bool CC_CV; /*0 CV, 1 CC*/
            public byte Polarity; /*0x01 CH1 positive, 0x02 CH2 positive, 0x03 All positive, 0x11  CH1 negative, 0x22  CH2 negative, 0x33  All Negativ*/
            public bool Bipolar; /*Polarity holds the bipolar variant, its value plus 3*/
            public byte Special_Mode; /*0 none, 1 Dia BIO, 2 HV PS Peak Find, 3 US Peak Find*/
            public byte Sweep_Mode; /*0 none, 1 linear, 2 logarithmic*/
            public byte Rotation_time; //One rotation time in ms
            public byte Segment_time; //Time per pencil or segment in ms
            public short Rotation_Angle; //Rotation Angle in ?
            public short Segment_Angle; //Angle per pencil or segment in ?
            public bool Rotation_mode; // Rotation mode, 0= Pencil, 1= Segment
            public bool Combi_On_Off; //CO_Active true or false
            public bool Vacuum_On_Off; //CO
            /// <summary>
            /// Slot number set by the switch in Update_HW_Module_Parameter, from 1 to 33.
            /// </summary>
            public byte Single_Parameter_Index;
            /// <summary>
            /// Usually (int)Value, but a coded value for electrode type, ISO, pulse shape, CC/CV,
            /// polarity and rotation mode.
            /// </summary>
            public int Single_Parameter_Value;
            /// <summary>
            /// 1, 2 or 4, matching the type of the field named by the index.
            /// </summary>
            public byte Single_Parameter_NrOfBytes;
        }

        /// <summary>
        /// Stores the parameters for a laser treatment 
        /// </summary>
        public struct LASParameters
        {
            /// <summary>
            /// Update_HW_Module_Parameter divides this frequency by 10000 when it computes the
            /// encoder position.
            /// </summary>
            public double Set_Pulse_freq; /*Pulse Frequanz - Hz percent */
            /// <summary>
            /// Update_Intensity sets this to the rotary value times the module's average power.
            /// </summary>
            public double Set_E; /*Maximum Energy - J percent */
            public bool Set_Repeat_mode;
            /// <summary>
            /// Set to 10 on every laser parameter change and to 0 by Clear_LAS_Parameters.
            /// </summary>
            public int Set_Type_allowed;
            public int Set_Owner_allowed;
        }

        /// <summary>
        /// Stores all the data required to be displayed on the output section for a particular treatment
        /// </summary>
        public struct OutputData
        {
            public string CurrentForm_Name; // Currently being displayed form on the page also the name of the `Class Object`. E.g. FormTreatment, FormIndications, FormHome, FormMain, etc..
            public string Program_Number; //The order number of the current sequence currently selected
            public bool Show_Seq_Time;
            public string TreatmentTime_Seq;
            public string TreatmentTime_Tot;
            public bool TreatmentTime_Blinking;
            public byte TT_Circle_Number;
            public byte Duty_Cycle_Number;
            public string CC_CV;
            public string Polarity;
            /// <summary>
            /// Update_Intensity writes the value and unit as ready-to-draw strings.
            /// </summary>
            public string Intensity_Value;
            public string Intensity_Unit;
            /// <summary>
            /// Intensity divided by the therapy's full scale; 0.5 means half.
            /// </summary>
            public double IntensityBarLength;
            public string Eset_Value;
            public string Eset_Unit;
            public string Etot_Value;
            public string Etot_Unit;
            public string Pav_Value;
            public string Pav_Unit;
            public bool LaserDetection;
            public string Iset;
            public string Pkp;
            public double ISet_Percentage;
            public byte Duty_Cycle; //Duty Cycle in percent
            public string Warning;
            public string Advice;
        }

        /// <summary>
        /// Stores the parameters for an ultrasound treatment
        /// </summary>
        public struct USParameters
        {
            public short Set_TreatmentTime; /* in s = Time the procedure remains active, once initiated. */
            public byte Set_Active_Channel; /* 0 = 1mHz - 3,3mHz (Both Channels), 1 = Channel A, 2 = Channel B, 3 = 3,3mHz - 5,0mHz*/
            public byte Set_Frequency;
            /// <summary>
            /// Percentage: 0 to 50 in steps of 10 or 100 from Update_HW_Module_Parameter, and 100
            /// after clearing.
            /// </summary>
            public byte Set_Duty_Cycle;
            /// <summary>
            /// Update_Intensity caps this at Max_Intensity and holds it at 0 while no ultrasound
            /// head is connected.
            /// </summary>
            public byte Set_Intensity;
            public byte Max_Intensity;  /* in W/cm² */
        }

        #endregion
    }
}
