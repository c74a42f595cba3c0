/*
 * Drives the main screen through treatments on channels A and B using the shared MainScreen
 * fixture. Each test picks a program, touches screen areas or turns a knob, then polls UI state
 * with UntilUi until the simulated modules report the expected values. Program data, sound flags,
 * knobs and module states are shared across tests. Tests therefore wait for an earlier run to end
 * or set a setting back before they finish. The constructor puts the screen back on channel A's
 * Home before each test. xUnit runs the tests of one collection one after the other, so this
 * shared state is never touched by two tests at once.
 */
using System;
using System.Drawing;
using System.Linq;
using Zalvibex.Datafiles;
using Xunit;

namespace Zalvibex.Tests
{
    /// <summary>
    /// Treatments on either channel, run by the simulated modules from their start to their end.
    /// </summary>
    [Collection("4 Main screen")]
    public class TreatmentTests
    {
        /// <summary>
        /// The collection fixture handed in by xUnit; every touch, knob turn and UI read goes
        /// through it.
        /// </summary>
        private readonly MainScreen Screen;
        /// <summary>
        /// Main and the two channels are read through Screen on every access, not stored, so they
        /// always follow the form the fixture currently holds.
        /// </summary>
        private FormMain Main { get { return Screen.Main; } }
        private Channel A { get { return Main.Channel_A; } }
        private Channel B { get { return Main.Channel_B; } }

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test. The
        /// channel is selected before Home so that Home acts on channel A.
        /// </summary>
        public TreatmentTests(MainScreen Screen)
        {
            this.Screen = Screen;
            Screen.Select(Main.Channel_A);
            Screen.Home();
            Screen.Ui(() =>
            {
                // Copy and sync are cleared here because Copied_channels and the synchronous test
                // leave them set. The laser key is cleared so each laser test must type the code
                // again; the laser test asserts that LaserKeyOK is still false after a wrong code.
                XmlData.SoftwareParams.Par[0].Copy_Channels = XmlData.SoftwareParams.Par[0].Sync_Channels = false;
                Main.LaserKeyOK = false;
            });
        }

        /// <summary>
        /// A program picked from a channel's list.
        /// </summary>
        private void Pick(Channel CH, int ProgNr)
        {
            // Selecting the channel first makes the following menu change act on the channel the
            // screen shows.
            Screen.Select(CH);
            Screen.Ui(() =>
            {
                // The program number and the previous menu are set before GotoMenu builds the
                // treatment screen, because that screen is built from them. Home is given as the
                // previous menu, as if the program had been picked from Home.
                CH.SelectedProgramNumber = ProgNr;
                CH.Previous_Menu = FormMain.MenuType.Home;
                CH.GotoMenu(FormMain.MenuType.Treatment, true, false, true);
            });
        }

        /// <summary>
        /// Touches a button of the treatment screen, counted from the left.
        /// </summary>
        private void Button(Channel CH, int Index)
        {
            // Single throws unless exactly one PictureBox of the treatment form sits at Y 302, so
            // the button bar must be unique. The x position is Index * 80 + 30: index 0 touches x
            // 30, index 3 (curve or confirm) touches x 270, always at y 16.
            Screen.Touch(CH.FormTreatment.Controls.OfType<System.Windows.Forms.PictureBox>().Single(p => p.Location.Y == 302), Index * 80 + 30, 16);
        }

        /// <summary>
        /// Sets a parameter of the list on the parameter panel and OK.
        /// </summary>
        private void Set_Parameter(Channel CH, int Row, double Value)
        {
            // Rows are 40 pixels apart from y 100: row 0 touches (100, 100) and row 1 touches
            // (100, 140). The value goes straight into EditedValue, skipping the keypad, and (240,
            // 195) is the panel's OK, which the tests also touch directly.
            Screen.Touch(CH.FormTreatment.ParamsTemplate, 100, 100 + Row * 40);
            Screen.Ui(() => CH.FormTreatment.FormParams.EditedValue = Value);
            Screen.Touch(CH.FormTreatment.FormParams.ParamTemplate, 240, 195);
        }

        /// <summary>
        /// The colours of a part of a drawn image, to compare what two screens show.
        /// </summary>
        private string Pixels(Image Image, Rectangle Part)
        {
            // Index i walks the part row by row: x = X + i % Width, y = Y + i / Width. For a 2×2
            // part at (10, 5), i = 3 gives pixel (11, 6). The ARGB values are joined into one
            // comma string, so two captures compare by string equality; an empty part gives an
            // empty string. The reads run inside Screen.Ui, on the UI side that draws the image.
            return Screen.Ui(() => string.Join(",", Enumerable.Range(0, Part.Width * Part.Height)
                .Select(i => ((Bitmap)Image).GetPixel(Part.X + i % Part.Width, Part.Y + i / Part.Width).ToArgb())));
        }

        [Fact]
        public void Electrotherapy_on_channel_B_counts_down_pauses_and_ends()
        {
            // Row 0 is set to 10 before the start, and TreatmentTime_Tot must then reach "0:08",
            // so the time has counted down while running. The first pause touch must give
            // State_CHB 4 before the second touch resumes.
            Pick(B, 1);
            Assert.True(Screen.UntilUi(() => B.CurrentLevel == 4));
            Set_Parameter(B, 0, 10);
            Screen.Knob("B +5");
            Assert.True(Screen.UntilUi(() => B.CurrentLevel == 5));
            Assert.True(Screen.UntilUi(() => B.CurrentOutputData.TreatmentTime_Tot == "0:08"));
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // pause
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.State_CHB == 4));
            // Waiting for Loop_Wav_5 to drop to zero first means the later Loop_Wav_5 > 0 can only
            // come from this test's own end.
            Assert.True(Screen.UntilUi(() => Sounds.Loop_Wav_5 == 0));  // an earlier test's end sound is over
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // on again
            Assert.True(Screen.UntilUi(() => Sounds.Loop_Wav_5 > 0, 15000));
            // After the end sound the channel is back at level 4.
            Assert.Equal(4, Screen.Ui(() => B.CurrentLevel));
        }

        [Fact]
        public void A_value_accepted_after_the_start_leaves_the_treatment_as_it_runs()
        {
            Pick(A, 1);
            // The program's time is read before the panel opens, to compare with what the board
            // gets later.
            double Time = Screen.Ui(() => A.FormTreatment.NormalParameterList[0].Value);
            Screen.Touch(A.FormTreatment.ParamsTemplate, 100, 100);
            // 320 is only typed into the open panel. OK is not touched until after the knob has
            // started the treatment.
            Screen.Ui(() => A.FormTreatment.FormParams.EditedValue = 320);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            Screen.Touch(A.FormTreatment.FormParams.ParamTemplate, 240, 195);   // OK
            // The board's treatment time still equals the value read before the edit, so
            // confirming after the start leaves the running treatment unchanged.
            Assert.Equal(Time, Screen.Ui(() => A.CurrentELTParameters.SetTreatmentTime));   // the time for the board
        }

        [Fact]
        public void The_treatment_screen_shows_its_help_info_and_electrode_windows()
        {
            // Buttons 0, 1 and 2 open help, info and electrode placement. Each check is made right
            // after its touch, with no polling.
            Pick(A, 1);
            Button(A, 0);
            Assert.True(Screen.Ui(() => A.FormTreatment.HelpWindow.Visible && A.FormTreatment.HelpWindow._Title == "TENS"));
            Button(A, 1);
            // The info text reports 20:00 for program 1, and its electrode list holds three
            // placements.
            Assert.True(Screen.Ui(() => A.FormTreatment.InfoWindow.Visible && A.FormTreatment.InfoWindow._WindowContent[0].StartsWith("Treatment time: 20:00")));
            Button(A, 2);
            Assert.True(Screen.Ui(() => A.FormTreatment.ETPLWindow.Visible && A.ElektrodePlacements.Count == 3));
        }

        [Fact]
        public void NMES_starts_with_the_knob_and_its_marker_runs_along_the_curve()
        {
            // Program 5 opens on the NMES expert times window. Touching the on time opens the
            // parameter panel, and OK keeps the value as it was.
            Pick(A, 5);
            Assert.True(Screen.Ui(() => A.FormTreatment.NMESWindow.Visible && A.FormTreatment.NMESWindow._WindowType == NMESWindow.WindowType.ExpertTimes));
            Screen.Touch(A.FormTreatment.NMESWindow.SubWindowTemplate, 175, 55);   // the on time
            Assert.True(Screen.Ui(() => A.FormTreatment.FormParams.Visible));
            Screen.Touch(A.FormTreatment.FormParams.ParamTemplate, 240, 195);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            // Level 4 alone does not show the program has started; State_CHA 1 is taken as ready.
            Assert.Equal(1, Screen.Ui(() => Main.ELTMod.CurrentELTInfo.State_CHA));   // ready, not started
            Button(A, 0);                                                // help: the curve is not drawn at the start
            Screen.Knob("A +5");
            // Knob +5 shows as "0.5" in the intensity field.
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && A.CurrentOutputData.Intensity_Value == "0.5"));
            // Paused, the marker waits on the first segment (y 200, from x 20 to 40).
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // pause
            // After the pause, NMES_State_CHA must read 0 before the curve is opened.
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.NMES_State_CHA == 0));
            Button(A, 3);                                                // the curve
            // Range(15, 30) scans x 15 to 44 at y 203. This covers the 20 to 40 segment with a
            // margin, just below its line at y 200, looking for the marker colour ColorText1.
            Assert.True(Screen.UntilUi(() => Enumerable.Range(15, 30).Any(X =>
                ((Bitmap)A.FormTreatment.NMESWindow.SubWindowTemplate.Image).GetPixel(X, 203).ToArgb() == Globals.ColorText1.ToArgb())));
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // on again
            // Resuming switches the window from the expert times to the animation.
            Assert.True(Screen.UntilUi(() => A.FormTreatment.NMESWindow._WindowType == NMESWindow.WindowType.Animation));
            // In the on phase the marker runs along the top of the curve (y 80, from x 100 to 250).
            Assert.True(Screen.UntilUi(() =>
            {
                // The image is fetched again on every poll, so the check sees whichever bitmap the
                // window holds at that moment.
                System.Drawing.Bitmap Curve = (System.Drawing.Bitmap)A.FormTreatment.NMESWindow.SubWindowTemplate.Image;
                // Range(95, 160) scans x 95 to 254 at y 77, around the 100 to 250 top of the
                // curve. It counts only while NMES_State_CHA is 2, the on phase.
                return Main.ELTMod.CurrentELTInfo.NMES_State_CHA == 2 &&
                    Enumerable.Range(95, 160).Any(X => Curve.GetPixel(X, 77).ToArgb() == Globals.ColorText1.ToArgb());
            }));
        }

        [Fact]
        public void The_treatment_screen_shows_values_as_the_memory_rows_do()
        {
            Pick(A, 5);
            // The value is read from the channel's formatted NMES_Values, the same text the memory
            // rows show.
            Assert.Equal("12 s", Screen.Ui(() => A.NMES_Values[3]));          // the rest time, 120 tenths
            Button(A, 1);
            // Assert.Contains on the info lines needs one line equal to the whole string, trailing
            // comma included, not a substring.
            Assert.Contains("Channels: One channel,", Screen.Ui(() => A.FormTreatment.InfoWindow._WindowContent));
        }

        [Fact]
        public void The_rotating_vector_turns_while_it_runs()
        {
            Pick(A, 8);
            Assert.True(Screen.UntilUi(() => A.FormTreatment.VectWindow.Visible && A.CurrentLevel == 4));
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            // The angle is read once after the start, and the test waits for any other value. One
            // change is enough to prove it turns.
            int Angle = Screen.Ui(() => Main.ELTMod.CurrentELTInfo.Rotation_Angle);
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.Rotation_Angle != Angle));
        }

        [Fact]
        public void A_sequence_program_goes_on_to_its_second_step_when_the_first_is_over()
        {
            // A program of two TENS steps, the first of five seconds, for the program and the board.
            Screen.Ui(() =>
            {
                // Program 11 is added to the built-in programs. It is written to Programs.xml
                // before it is picked, so both the program list and the board read the same two
                // steps.
                Programs.ProgramRow Row = XmlData.XMLPrograms.Program.AddProgramRow(11, "Default", "", -1, 11, "", "", "", "");
                // Steps are added in array order, so step 1 lasts 5 and step 2 lasts 600.
                foreach (int Time in new[] { 5, 600 })
                {
                    Programs.SequenceRow Step = XmlData.XMLPrograms.Sequence.NewSequenceRow();
                    Step.SetParentRow(Row);
                    Step.OriginalProgramID = 11; Step.Ther = 1; Step.P1 = Time; Step.P2 = 100; Step.P3 = 200; Step.P4 = 2;
                    XmlData.XMLPrograms.Sequence.AddSequenceRow(Step);
                }
                XmlData.XMLPrograms.WriteXml(Globals.DatafilesDir + "Programs.xml");
            });
            Pick(A, 11);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && A.CurrentOutputData.TreatmentTime_Seq == "1/2"));
            // Level still 5 once "2/2" shows means the second step went on without a new knob
            // turn; 15 s leaves room for the 5 s first step.
            Assert.True(Screen.UntilUi(() => A.CurrentOutputData.TreatmentTime_Seq == "2/2" && A.CurrentLevel == 5, 15000));
        }

        [Fact]
        public void The_S_D_curve_takes_each_point_at_the_boards_pulse_time()
        {
            Pick(A, 30);
            Assert.True(Screen.Ui(() => A.FormTreatment.SDWindow.Visible));
            // Program 30 opens the S-D window. The board's first pulse time must be 10 before the
            // knob turns.
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4 && Main.ELTMod.Current_SD_PulseTime == 10));
            // 4.0 mA for the eight shortest pulses, then 1.5 mA from 1 ms on (RH, and CHR 1000 µs at
            // twice RH), and 3.0 mA for the longest triangular pulse (AQ 2).
            Screen.Knob("A +40");
            // Of the 36 points, i 0 to 7 are taken at 40. At i 8 the knob drops by 25 to 15, and
            // at i 35 it rises by 15 to 30; the Intensity line picks the same three values.
            for (int i = 0; i < 36; i++)
            {
                if (i == 8) Screen.Knob("A -25");
                if (i == 35) Screen.Knob("A +15");
                int Intensity = i < 8 ? 40 : i < 35 ? 15 : 30;
                // Each point waits until the board holds the new intensity, records the pulse
                // time, confirms with button 3, then waits for the pulse time to change. The next
                // point is therefore taken at the board's next pulse.
                Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.Set_Intensity_CHA == Intensity));
                int PulseTime = Screen.Ui(() => Main.ELTMod.Current_SD_PulseTime);
                Button(A, 3);                                          // confirm
                Assert.True(Screen.UntilUi(() => Main.ELTMod.Current_SD_PulseTime != PulseTime));
            }
            Assert.True(Screen.Ui(() => A.FormTreatment.SDWindow.SD_RH == 15 && A.FormTreatment.SDWindow.SD_CHR == 1000 && A.FormTreatment.SDWindow.SD_AQ == 2));
            // When the result window is hidden the ternary yields "", so the comparison fails
            // instead of reading a hidden window.
            Assert.Equal("CHR: 1000 µs", Screen.Ui(() => A.FormTreatment.DiagResultWindow.Visible ? A.FormTreatment.DiagResultWindow._WindowContent[1] : ""));
        }

        [Fact]
        public void Chronaxie_reads_the_pulse_changed_before_its_first_point()
        {
            Pick(B, 27);
            // Program 27 on B starts with a pulse of 400 on the board.
            Assert.True(Screen.UntilUi(() => B.CurrentLevel == 4 && Main.ELTMod.Current_SD_PulseTime == 400));
            // Row 1 is set to 50 before any point is confirmed. The board's current pulse must
            // follow to 50.
            Set_Parameter(B, 1, 50);
            Assert.True(Screen.UntilUi(() => Main.ELTMod.Current_SD_PulseTime == 50));
        }

        [Fact]
        public void Ultrasound_starts_with_the_knob_and_pauses_at_zero()
        {
            // Stop_US_Timer is turned off for this test and set back to true at its end.
            Screen.Ui(() => XmlData.SoftwareParams.Par[0].Stop_US_Timer = false);
            Pick(A, 40);
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large));
            Screen.Knob("A +5");
            // The knob value 5 reaches the US parameters as Set_Intensity 5, and the level goes to
            // running.
            Assert.True(Screen.UntilUi(() => A.CurrentUSParameters.Set_Intensity == 5 && A.CurrentLevel == 5));
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.TreatmentTimeHandling));
            // Lifting the head starts the Loop_Wav_4_US sound, while the level stays at 5.
            // Restoring contact ends that sound.
            MainScreen.Stub("contact", "off");                          // the head is lifted
            Assert.True(Screen.UntilUi(() => Sounds.Loop_Wav_4_US && A.CurrentLevel == 5));
            MainScreen.Stub("contact", "on");
            Assert.True(Screen.UntilUi(() => !Sounds.Loop_Wav_4_US));
            // Turning the knob back by 5 leaves intensity 0, and the channel returns to level 4.
            Screen.Knob("A -5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            Screen.Ui(() => XmlData.SoftwareParams.Par[0].Stop_US_Timer = true);
        }

        [Fact]
        public void Ultrasound_programs_one_after_the_other_start_with_the_knob()
        {
            // A runs first, then B, on the same US program 40.
            foreach (Channel CH in new[] { A, B })
            {
                Pick(CH, 40);
                // Ready, once the module has ended the run before.
                Assert.True(Screen.UntilUi(() => CH.CurrentLevel == 4 && Main.USMod.CurrentUSInfo.State != 2));
                // The knob name is built from the channel, so each pass turns its own knob.
                Screen.Knob((CH == A ? "A" : "B") + " +5");
                Assert.True(Screen.UntilUi(() => CH.CurrentUSParameters.Set_Intensity == 5 && CH.CurrentLevel == 5));
                // Home before the next pass, which then waits for the module to leave State 2.
                Screen.Home();
            }
        }

        [Fact]
        public void Laser_stays_locked_until_the_key_code_and_takes_its_energy_from_the_knob()
        {
            Pick(A, 32);
            LasKeyWindow Key = A.FormTreatment.LaserKeyWindow;
            // The test waits for the mono probe and for the keypad to accept it as the correct
            // laser before using the keypad.
            Assert.True(Screen.UntilUi(() => Main.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.Mono && Key.CorrectLaserConnected));
            Assert.True(Screen.UntilUi(() => A.CurrentOutputData.Advice == XmlData.Get_String(6074)));
            Button(A, 0);                                                // help: the keypad stays
            Assert.True(Screen.Ui(() => Key.Visible));
            // One digit, 9, and enter give a wrong code. The keypad stays shown and the key is not
            // accepted.
            Screen.Touch(Key.SubWindowTemplate, 205, 62);                // 9
            Screen.Touch(Key.SubWindowTemplate, 207, 215);               // enter
            Assert.True(Screen.Ui(() => Key.WrongKeyCode && !Main.LaserKeyOK && Key.Visible));
            // Backspace clears the wrong digit before the right code is typed.
            Screen.Touch(Key.SubWindowTemplate, 60, 212);                // backspace
            Enter_Laser_Key(Key);
            Assert.True(Screen.Ui(() => Main.LaserKeyOK && !Key.Visible));
            // The knob counts seconds of the laser's average power.
            Assert.True(Screen.UntilUi(() => Main.EncoderCheck.RotaryValueA == 60));
            Screen.Knob("A +3");
            Assert.True(Screen.UntilUi(() => A.CurrentLASParameters.Set_E == 63 * Main.LASMod.CurrentLasInfo.Average_Power));
        }

        /// <summary>
        /// Types the seed's key code 1234 on the keypad and enter.
        /// </summary>
        private void Enter_Laser_Key(LasKeyWindow Key)
        {
            // Each pair is an x, y touch on the keypad window, typed in the order of the code's
            // digits. The enter touch at (207, 215) follows, the same point as in the laser test.
            foreach (int[] Digit in new[] { new[] { 67, 162 }, new[] { 137, 162 }, new[] { 205, 162 }, new[] { 67, 112 } })
                Screen.Touch(Key.SubWindowTemplate, Digit[0], Digit[1]);
            Screen.Touch(Key.SubWindowTemplate, 207, 215);
        }

        [Fact]
        public void A_laser_runs_for_the_time_set_before_its_start()
        {
            Pick(A, 32);
            LasKeyWindow Key = A.FormTreatment.LaserKeyWindow;
            // A laser armed by an earlier test runs out first.
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4 && Main.LASMod.CurrentLasInfo.State != 2 && Key.CorrectLaserConnected &&
                A.CurrentLASParameters.Set_E == 60 * Main.LASMod.CurrentLasInfo.Average_Power, 70000));
            // The time is set while the laser is still locked; the keypad must stay shown
            // afterwards.
            Set_Parameter(A, 0, 30);                                     // 1:00 -> 0:30
            Assert.True(Screen.Ui(() => Key.Visible));
            Assert.True(Screen.UntilUi(() => A.CurrentOutputData.TreatmentTime_Tot == "0:30" && A.CurrentOutputData.Eset_Value == "3.0"));
            Enter_Laser_Key(Key);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            // After the key the run uses the 30 s set before the start, and the energy is 30 times
            // the average power.
            Assert.True(Screen.Ui(() => Main.LASMod.CurrentLasInfo.TreatmentTime <= 30 && A.CurrentLASParameters.Set_E == 30 * Main.LASMod.CurrentLasInfo.Average_Power));
        }

        [Fact]
        public void The_quad_probe_program_turns_mono_with_the_mono_probe_and_runs_with_the_quad_probe()
        {
            // With the mono probe attached, quad program 46 is replaced by 32.
            Pick(A, 46);                                                 // the mono probe is attached
            Assert.True(Screen.UntilUi(() => A.SelectedProgramNumber == 32));
            // Attaching the quad probe brings 46 back. The wait is up to 70 s, so any run before
            // can end.
            MainScreen.Stub("attach", "probe quad");
            LasKeyWindow Key = A.FormTreatment.LaserKeyWindow;
            Assert.True(Screen.UntilUi(() => A.SelectedProgramNumber == 46 && Key.CorrectLaserConnected && Main.LASMod.CurrentLasInfo.State != 2, 70000));
            Enter_Laser_Key(Key);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && Main.LASMod.CurrentLasInfo.State == 2));
            // The program number stays 46 while the laser runs, not switched back.
            Assert.Equal(46, Screen.Ui(() => A.SelectedProgramNumber));
            // Home and the mono probe are restored, so later laser tests find program 32 runnable.
            Screen.Home();
            MainScreen.Stub("attach", "probe mono");
        }

        [Fact]
        public void A_laser_program_for_the_other_probe_offers_no_saving()
        {
            Screen.Ui(() =>
            {
                // Custom memory is cleared, so 1000 is the only custom program.
                XmlData.Clear_Complete_Memory();
                Programs.ProgramRow Row = XmlData.XMLCustomPrograms.Program.AddProgramRow(1000, "OwnProgram", "Quad", -1, 46, "", "", "", "");
                Programs.SequenceRow Step = XmlData.XMLCustomPrograms.Sequence.NewSequenceRow();
                // The step copies every value of program 46's first step. SetParentRow runs after
                // the copy, so the step's parent is the new row and not 46.
                Step.ItemArray = XmlData.XMLPrograms.Program.FindByID(46).GetSequenceRows()[0].ItemArray;
                Step.SetParentRow(Row);
                XmlData.XMLCustomPrograms.Sequence.AddSequenceRow(Step);
            });
            Pick(B, 1000);
            // B's laser handler flags the quad program as the wrong probe, because the mono probe
            // is plugged in.
            Assert.True(Screen.UntilUi(() => B.Handle_LA.WrongProbe_Quad));   // the mono probe is plugged
            Screen.Touch(Main.TitleTemplate, 685, 20);                        // save
            // Touching save leaves B on the treatment menu, so no save screen opens.
            Assert.Equal(FormMain.MenuType.Treatment, Screen.Ui(() => B.Current_Menu));
        }

        [Fact]
        public void A_memory_sequence_runs_each_step_on_its_own_module()
        {
            Screen.Ui(() =>
            {
                XmlData.Clear_Complete_Memory();
                // Program 1501 holds two steps copied from the first steps of programs 1 and 40,
                // in that order.
                Programs.ProgramRow Row = XmlData.XMLCustomPrograms.Program.AddProgramRow(1501, "Sequential", "TENS and US", -1, 1, "", "", "", "");
                foreach (int ProgNr in new[] { 1, 40 })
                {
                    Programs.SequenceRow Step = XmlData.XMLCustomPrograms.Sequence.NewSequenceRow();
                    Step.ItemArray = XmlData.XMLPrograms.Program.FindByID(ProgNr).GetSequenceRows()[0].ItemArray;
                    Step.SetParentRow(Row);
                    XmlData.XMLCustomPrograms.Sequence.AddSequenceRow(Step);
                }
                // The TENS step is the first child row, since it was added first. Its P1 is
                // lowered to 2 after the copy.
                Row.GetSequenceRows()[0].P1 = 2;                                // two seconds of TENS
            });
            Pick(A, 1501);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            Screen.Knob("A +5");
            // The test waits up to 15 s for sequence number 1, the step after the two-second TENS
            // step.
            Assert.True(Screen.UntilUi(() => A.SelectedSequenceNumber == 1, 15000));
            Assert.Equal(Channel.TherapyTypes.US, Screen.Ui(() => A.SelectedTherapyType));
            // The US events are handled at once, so the intensity check sees the US step already
            // set up.
            Screen.Ui(() => A.Handle_US.Handle_US_Events());
            Assert.Equal(0, Screen.Ui(() => A.CurrentUSParameters.Set_Intensity));   // it waits for its knob
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && Main.USMod.CurrentUSInfo.State == 2));
            // While US runs, the electrotherapy state of channel A is 0.
            Assert.Equal(0, Screen.Ui(() => Main.ELTMod.CurrentELTInfo.State_CHA));
        }

        [Fact]
        public void A_combination_picked_on_channel_B_runs_on_channel_A()
        {
            Pick(B, 50);
            // Picking 50 on B moves the combination to channel A: A becomes selected, holds 50 and
            // shows the treatment, and B's form is hidden.
            Assert.True(Screen.Ui(() => Main.bCO_Selected && Main.SelectedChannel == A));
            Assert.Equal(50, Screen.Ui(() => A.SelectedProgramNumber));
            Assert.Equal(FormMain.MenuType.Treatment, Screen.Ui(() => A.Current_Menu));
            Assert.False(Screen.Ui(() => B.FormTreatment.Visible));
            // Its ultrasound waits for knob B.
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large && B.CurrentOutputData.Iset == "0.0" &&
                A.CurrentLevel_CO_US == 4 && Main.USMod.CurrentUSInfo.State != 2));
            Assert.Equal(0, Screen.Ui(() => A.CurrentUSParameters.Set_Intensity));
            // Knob B, not A, sets the US intensity of the combination that runs on A.
            Screen.Knob("B +3");
            Assert.True(Screen.UntilUi(() => A.CurrentUSParameters.Set_Intensity == 3 && Main.USMod.CurrentUSInfo.State == 2 && A.CurrentLevel_CO_US == 5));
            // Pulling the head out stops it and zeroes knob B, the one it turns with.
            try
            {
                MainScreen.Stub("attach", "head none");
                Assert.True(Screen.UntilUi(() => A.CurrentLevel_CO_US == 4 && A.CurrentUSParameters.Set_Intensity == 0));
                Assert.Equal(0, Screen.Ui(() => Main.EncoderCheck.RotaryValueB));
            }
            finally
            {
                MainScreen.Stub("attach", "head large");
            }
        }

        [Fact]
        public void A_combination_on_channel_A_shows_its_ultrasound_on_B_and_may_be_left_paused()
        {
            // B is set as after the start, with no program, before 50 is picked on A.
            Screen.Ui(() => B.SelectedProgramNumber = -1);              // as after the start
            Pick(A, 50);
            // Ready, once the modules report the end of the run before (ELT_CHA_Set_To_Zero
            // zeroes knob B when the electrotherapy drops from running to ready).
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large &&
                Main.ELTMod.CurrentELTInfo.State_CHA == 1 && !Main.ELTMod.ELT_CHA_Set_To_Zero &&
                A.CurrentLevel == 4 && A.CurrentLevel_CO_US == 4 && Main.USMod.CurrentUSInfo.State != 2));
            Screen.Knob("B +3");
            // Knob B +3 shows as 0.3 in both the Iset and Pkp fields of output B.
            Assert.True(Screen.UntilUi(() => B.CurrentOutputData.Iset == "0.3" && B.CurrentOutputData.Pkp == "0.3"));
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.State_CHA == 3 && A.CurrentLevel_CO_ELT == 5));
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // pause
            // The touch at (40, 20) is repeated on each poll until A's menu is Home, so a touch
            // that does not take at first is tried again.
            Assert.True(Screen.UntilUi(() => { TestData.Touch(Main.TitleTemplate, 40, 20); return A.Current_Menu == FormMain.MenuType.Home; }));
        }

        [Fact]
        public void Copied_channels_start_the_same_program_together()
        {
            // B runs its own pick first and then goes back to Home, before copying is switched on.
            Pick(B, 2);
            Screen.Home();                                              // B shows Home again
            Screen.Select(A);
            Screen.Ui(() => { XmlData.SoftwareParams.Par[0].Copy_Channels = true; XmlData.SoftwareParams.Par[0].Sync_Channels = true; });
            // These three touches go from Home through the therapy lists to TENS, the same program
            // 1 that B then receives.
            Screen.Touch(A.FormHome.GeneralTemplate, 70, 210);          // electrotherapy
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30);       // low frequency
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30);       // TENS
            Assert.Equal(1, Screen.Ui(() => B.SelectedProgramNumber));
            Assert.True(Screen.Ui(() => B.Current_Menu == FormMain.MenuType.Treatment && Main.ELTMod.bEnable_Synchronic && Main.SyncVisible));
            // The title strip is captured on A and compared after selecting B, so both channels
            // draw the same title.
            Rectangle Title = new Rectangle(155, 0, 295, 40);
            string TitleA = Pixels(Main.TitleTemplate.Image, Title);
            Screen.Select(B);
            Assert.Equal(TitleA, Pixels(Main.TitleTemplate.Image, Title));
        }

        [Fact]
        public void The_synchronous_button_couples_the_channels_on_the_board_and_parts_them()
        {
            Screen.Ui(() => XmlData.SoftwareParams.Par[0].Sync_Channels = true);
            Pick(A, 1);
            Pick(B, 1);
            Assert.True(Screen.Ui(() => Main.SyncVisible));
            // The touch at 545 on the title toggles synchronous mode. The first touch gives
            // Synchronic_Status 1, the second 0.
            Screen.Touch(Main.TitleTemplate, 545, 20);
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.Synchronic_Status == 1 && A.CurrentLevel == 4));
            // Only A's knob is turned, yet both channels reach level 5.
            Screen.Knob("A +5");                           // B starts with A, on A's time
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && B.CurrentLevel == 5));
            Screen.Knob("B +8");
            // Knob B still sets B's own intensity, 0.8, while the channels are coupled.
            Assert.True(Screen.UntilUi(() => B.CurrentOutputData.Intensity_Value == "0.8"));
            Screen.Touch(Main.TitleTemplate, 545, 20);
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.Synchronic_Status == 0));
        }

        [Fact]
        public void An_alternating_program_takes_both_outputs()
        {
            Pick(B, 1);
            Assert.True(Screen.UntilUi(() => B.CurrentLevel == 4));
            Screen.Knob("B +5");
            Assert.True(Screen.UntilUi(() => B.CurrentLevel == 5 && Main.StopVisible));
            // Picking alternating program 4 on A ends B's TENS: B loses its program, returns to
            // Home and the stop button hides.
            Pick(A, 4);
            Assert.True(Screen.Ui(() => Main.bALT_Sync_Selected && B.SelectedProgramNumber == -1 && B.Current_Menu == FormMain.MenuType.Home && !Main.StopVisible));
            // Output B shows A's CV, not the CC of its own TENS before.
            Rectangle CC_CV = new Rectangle(Globals.CC_CV_Pos, new Size(50, 20));
            // MainScreen.Until is used here, not UntilUi, because Pixels itself enters the UI for
            // each read.
            Assert.True(MainScreen.Until(() => Pixels(Main.OutputCHB.Image, CC_CV) == Pixels(Main.OutputCHA.Image, CC_CV)));
            // Output B runs with A's program, at the intensity of knob B.
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && B.CurrentLevel == 5));
            Screen.Knob("B +8");
            // B runs with A's program but takes its intensity, 0.8, from knob B.
            Assert.True(Screen.UntilUi(() => B.CurrentOutputData.Intensity_Value == "0.8"));
            Screen.Home();
            // Home clears the alternating flag and the stop button together.
            Assert.False(Screen.Ui(() => Main.bALT_Sync_Selected || Main.StopVisible));
        }

        [Fact]
        public void The_outputs_enlarge_over_the_menus()
        {
            Pick(A, 1);
            // The touch at 485 toggles the enlarged outputs and bLevel_6 together; the second
            // touch clears both.
            Screen.Touch(Main.TitleTemplate, 485, 20);
            Assert.True(Screen.Ui(() => Main.bLevel_6 && Main.FormOutputsMaximized.Visible));
            Screen.Touch(Main.TitleTemplate, 485, 20);
            Assert.False(Screen.Ui(() => Main.bLevel_6 || Main.FormOutputsMaximized.Visible));
        }

        [Fact]
        public void The_vacuum_pump_runs_with_electrotherapy_stops_for_water_and_with_the_treatment()
        {
            // The dashboard setting makes FormVaco show with the treatment, and it is switched off
            // again at the end.
            Screen.Ui(() => XmlData.SoftwareParams.Par[0].Vaco_Dashboard = true);
            Pick(A, 1);
            Assert.True(Screen.UntilUi(() => Main.FormVaco.Visible));
            Screen.Touch(Main.FormVaco.VacoTemplate, 190, 20);           // pump
            Screen.Touch(Main.FormVaco.VacoTemplate, 270, 20);           // channel A
            // The bitmap is taken once. The later pixel checks read this same object, so they see
            // what the dashboard draws into it.
            Bitmap Bar = (Bitmap)Main.FormVaco.VacoTemplate.Image;
            // The dashboard's pressure bar shows whole, all its 6 rows.
            Assert.Equal(6, Screen.Ui(() => Enumerable.Range(0, Bar.Height).Count(y => Bar.GetPixel(395, y).ToArgb() == Globals.Color_ET_Light.ToArgb())));
            Rectangle Pump = new Rectangle(150, 3, 90, 28);
            // The pump area is captured before the module reports the pump on, so any later
            // difference marks ON.
            string Off = Pixels(Bar, Pump);
            Assert.True(Screen.UntilUi(() => Main.VACMod.CurrentVacStatus.Pump));
            Assert.True(MainScreen.Until(() => Pixels(Bar, Pump) != Off));         // ON
            // Water stops the pump and starts the H2O sound. The pump area then returns to its OFF
            // pixels.
            MainScreen.Stub("water", "on");
            Assert.True(Screen.UntilUi(() => Sounds.Loop_Wav_4_H2O && !Main.VACMod.CurrentVacStatus.Pump));
            Assert.True(MainScreen.Until(() => Pixels(Bar, Pump) == Off));
            MainScreen.Stub("water", "off");
            Assert.True(Screen.UntilUi(() => !Sounds.Loop_Wav_4_H2O && Main.VACMod.CurrentVacStatus.Pump));
            Screen.Home();
            // Home ends the treatment, and the pump stops with it.
            Assert.True(Screen.UntilUi(() => !Main.VACMod.CurrentVacStatus.Pump));
            // One chained assignment sets the pump, channel A and the dashboard setting all to
            // false.
            Screen.Ui(() => Main.FormVaco.Pump_ON = Main.FormVaco.CHA_VAC = XmlData.SoftwareParams.Par[0].Vaco_Dashboard = false);
        }

        [Fact]
        public void The_vacuum_is_reduced_from_the_set_level_after_the_end_and_restored_at_the_next_start()
        {
            Pick(A, 1);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4 && Main.FormVaco.Visible));
            // Row 0 is set to 5 so the run ends within the 15 s wait below.
            Set_Parameter(A, 0, 5);
            Screen.Touch(Main.FormVaco.VacoTemplate, 190, 20);           // pump
            Screen.Touch(Main.FormVaco.VacoTemplate, 270, 20);           // channel A
            Screen.Touch(Main.FormVaco.VacoTemplate, 374, 17);           // 250 mbar
            Screen.Touch(Main.FormVaco.VacoTemplate, 374, 17);           // 200 mbar
            Bitmap Bar = (Bitmap)Main.FormVaco.VacoTemplate.Image;
            Rectangle Pressure = new Rectangle(394, 3, 44, 22);
            // The pressure field is captured at the 200 mbar setting, to compare after the end and
            // after the next start.
            string Set = Pixels(Bar, Pressure);
            Screen.Knob("A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4, 15000));            // the end
            // 200 / 3 is integer division in C#, so the wait is for 66. The 40 s allow the
            // reduction to arrive after the end.
            Assert.True(Screen.UntilUi(() => Main.VACMod.CurrentVacParameters.Pressure == 200 / 3, 40000));
            Assert.True(MainScreen.Until(() => Pixels(Bar, Pressure) != Set));
            // The time is set to 5 again before the second start.
            Set_Parameter(A, 0, 5);
            Screen.Knob("A +5");
            // The second start brings Pressure back to 200 at once, and the field shows the
            // captured pixels again.
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && Main.VACMod.CurrentVacParameters.Pressure == 200));
            Assert.True(MainScreen.Until(() => Pixels(Bar, Pressure) == Set));
            // Two touches at 458 raise the level through 250 to 300 mbar. The pump and channel
            // touches then switch both off again.
            Screen.Touch(Main.FormVaco.VacoTemplate, 458, 17);           // 250 mbar
            Screen.Touch(Main.FormVaco.VacoTemplate, 458, 17);           // 300 mbar
            Screen.Touch(Main.FormVaco.VacoTemplate, 190, 20);
            Screen.Touch(Main.FormVaco.VacoTemplate, 270, 20);
        }

        [Fact]
        public void A_greyed_program_asks_for_the_disabled_item_sound_and_an_enabled_one_does_not()
        {
            Pick(B, 1);
            Screen.Select(A);
            // Enable_Wav_1 is set to true first, so a touch that clears it shows.
            Screen.Ui(() => Sounds.Enable_Wav_1 = true);
            Screen.Touch(A.FormHome.GeneralTemplate, 70, 210);          // electrotherapy
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 70);       // medium frequency
            // The touch on medium frequency leaves the flag true.
            Assert.True(Screen.Ui(() => Sounds.Enable_Wav_1));
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30);       // 4-pole, on both outputs
            // With B busy, the 4-pole item on both outputs clears the flag and leaves A on the
            // therapies menu.
            Assert.False(Screen.Ui(() => Sounds.Enable_Wav_1));
            Assert.Equal(FormMain.MenuType.Therapies, Screen.Ui(() => A.Current_Menu));
        }
    }
}
