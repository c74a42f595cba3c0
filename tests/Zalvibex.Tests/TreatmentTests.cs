using System;
using System.Linq;
using Xunit;

namespace Zalvibex.Tests
{
    /// <summary>
    /// Treatments on either channel, run by the simulated modules from their start to their end.
    /// </summary>
    [Collection("4 Main screen")]
    public class TreatmentTests
    {
        private readonly MainScreen Screen;
        private FormMain Main { get { return Screen.Main; } }
        private Channel A { get { return Main.Channel_A; } }
        private Channel B { get { return Main.Channel_B; } }

        public TreatmentTests(MainScreen Screen)
        {
            this.Screen = Screen;
            Screen.Select(Main.Channel_A);
            Screen.Home();
            Screen.Ui(() =>
            {
                XmlData.SoftwareParams.Par[0].Copy_Channels = false;
                Main.LaserKeyOK = false;
            });
        }

        /// <summary>
        /// A program picked from a channel's list.
        /// </summary>
        private void Pick(Channel CH, int ProgNr)
        {
            Screen.Select(CH);
            Screen.Ui(() =>
            {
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
            Screen.Touch(CH.FormTreatment.Controls.OfType<System.Windows.Forms.PictureBox>().Single(p => p.Location.Y == 302), Index * 80 + 30, 16);
        }

        /// <summary>
        /// Sets a parameter of the list on the parameter panel and OK.
        /// </summary>
        private void Set_Parameter(Channel CH, int Row, double Value)
        {
            Screen.Touch(CH.FormTreatment.ParamsTemplate, 100, 100 + Row * 40);
            Screen.Ui(() => CH.FormTreatment.FormParams.EditedValue = Value);
            Screen.Touch(CH.FormTreatment.FormParams.ParamTemplate, 240, 195);
        }

        [Fact]
        public void Electrotherapy_on_channel_B_counts_down_pauses_and_ends()
        {
            Pick(B, 1);
            Set_Parameter(B, 0, 10);
            Assert.True(Screen.UntilUi(() => B.CurrentLevel == 5));
            Assert.True(Screen.UntilUi(() => B.CurrentOutputData.TreatmentTime_Tot == "0:08"));
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // pause
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.State_CHB == 4));
            string Paused = Screen.Ui(() => B.CurrentOutputData.TreatmentTime_Tot);
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(Paused, Screen.Ui(() => B.CurrentOutputData.TreatmentTime_Tot));
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // on again
            Assert.True(Screen.UntilUi(() => Sounds.Loop_Wav_5 > 0, 15000));
            Assert.Equal(4, Screen.Ui(() => B.CurrentLevel));
        }

        [Fact]
        public void The_treatment_screen_shows_its_help_info_and_electrode_windows()
        {
            Pick(A, 1);
            Button(A, 0);
            Assert.True(Screen.Ui(() => A.FormTreatment.HelpWindow.Visible && A.FormTreatment.HelpWindow._Title == "TENS"));
            Button(A, 1);
            Assert.True(Screen.Ui(() => A.FormTreatment.InfoWindow.Visible && A.FormTreatment.InfoWindow._WindowContent[0].StartsWith("Treatment time: 20:00")));
            Button(A, 2);
            Assert.True(Screen.Ui(() => A.FormTreatment.ETPLWindow.Visible && A.ElektrodePlacements.Count == 3));
        }

        [Fact]
        public void NMES_shows_its_times_on_the_curve_and_animates_while_running()
        {
            Pick(A, 5);
            Assert.True(Screen.Ui(() => A.FormTreatment.NMESWindow.Visible && A.FormTreatment.NMESWindow._WindowType == NMESWindow.WindowType.ExpertTimes));
            Screen.Touch(A.FormTreatment.NMESWindow.SubWindowTemplate, 175, 55);   // the on time
            Assert.True(Screen.Ui(() => A.FormTreatment.FormParams.Visible));
            Screen.Touch(A.FormTreatment.FormParams.ParamTemplate, 240, 195);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            Assert.True(Screen.UntilUi(() => A.FormTreatment.NMESWindow._WindowType == NMESWindow.WindowType.Animation));
        }

        [Theory]
        [InlineData(2)]   // iontophoresis
        [InlineData(6)]   // diadynamic
        [InlineData(8)]   // rotating vector
        public void Electrotherapy_kinds_run_on_the_module(int ProgNr)
        {
            Pick(A, ProgNr);
            Assert.Equal(Channel.TherapyTypes.ET, Screen.Ui(() => A.SelectedTherapyType));
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            Assert.Equal(ProgNr == 8, Screen.Ui(() => A.FormTreatment.VectWindow.Visible));
        }

        [Fact]
        public void The_S_D_curve_gives_its_results()
        {
            Pick(A, 30);
            Assert.True(Screen.Ui(() => A.FormTreatment.SDWindow.Visible));
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.Set_Intensity_CHA > 0));
            for (int i = 0; i < 18; i++)
                Button(A, 3);                                          // confirm
            Assert.True(Screen.Ui(() => A.FormTreatment.SDWindow.SD_RH > 0 && A.FormTreatment.SDWindow.SD_CHR == 10));
            Assert.True(Screen.Ui(() => A.FormTreatment.DiagResultWindow.Visible && A.FormTreatment.DiagResultWindow._WindowContent[0].StartsWith("RH: ")));
        }

        [Fact]
        public void Ultrasound_starts_with_the_knob_and_pauses_at_zero()
        {
            Screen.Ui(() => XmlData.SoftwareParams.Par[0].Stop_US_Timer = false);
            Pick(A, 40);
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large));
            MainScreen.Stub("knob", "A +5");
            Assert.True(Screen.UntilUi(() => A.CurrentUSParameters.Set_Intensity == 5 && A.CurrentLevel == 5));
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.TreatmentTimeHandling));
            MainScreen.Stub("knob", "A -5");
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 4));
            Screen.Ui(() => XmlData.SoftwareParams.Par[0].Stop_US_Timer = true);
        }

        [Fact]
        public void Ultrasound_programs_one_after_the_other_start_with_the_knob()
        {
            foreach (Channel CH in new[] { A, B })
            {
                Pick(CH, 40);
                // Ready, once the module has ended the run before.
                Assert.True(Screen.UntilUi(() => CH.CurrentLevel == 4 && Main.USMod.CurrentUSInfo.State != 2));
                MainScreen.Stub("knob", (CH == A ? "A" : "B") + " +5");
                Assert.True(Screen.UntilUi(() => CH.CurrentUSParameters.Set_Intensity == 5 && CH.CurrentLevel == 5));
                Screen.Home();
            }
        }

        [Fact]
        public void Laser_stays_locked_until_the_key_code_and_takes_its_energy_from_the_knob()
        {
            Pick(A, 32);
            LasKeyWindow Key = A.FormTreatment.LaserKeyWindow;
            Assert.True(Screen.UntilUi(() => Main.LASMod.CurrentLasInfo.Connected_LaserPobe == LASModule.LaserPobes.Mono && Key.CorrectLaserConnected));
            Assert.True(Screen.UntilUi(() => A.CurrentOutputData.Advice == XmlData.Get_String(6074)));
            Button(A, 0);                                                // help: the keypad stays
            Assert.True(Screen.Ui(() => Key.Visible));
            Screen.Touch(Key.SubWindowTemplate, 205, 62);                // 9
            Screen.Touch(Key.SubWindowTemplate, 207, 215);               // enter
            Assert.True(Screen.Ui(() => Key.WrongKeyCode && !Main.LaserKeyOK && Key.Visible));
            Screen.Touch(Key.SubWindowTemplate, 60, 212);                // backspace
            Enter_Laser_Key(Key);
            Assert.True(Screen.Ui(() => Main.LaserKeyOK && !Key.Visible));
            // The knob counts seconds of the laser's average power.
            Assert.True(Screen.UntilUi(() => Main.EncoderCheck.RotaryValueA == 60));
            MainScreen.Stub("knob", "A +3");
            Assert.True(Screen.UntilUi(() => A.CurrentLASParameters.Set_E == 63 * Main.LASMod.CurrentLasInfo.Average_Power));
        }

        /// <summary>
        /// Types the seed's key code 1234 on the keypad and enter.
        /// </summary>
        private void Enter_Laser_Key(LasKeyWindow Key)
        {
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
            Set_Parameter(A, 0, 30);                                     // 1:00 -> 0:30
            Assert.True(Screen.Ui(() => Key.Visible));
            Assert.True(Screen.UntilUi(() => A.CurrentOutputData.TreatmentTime_Tot == "0:30" && A.CurrentOutputData.Eset_Value == "3.0"));
            Enter_Laser_Key(Key);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5));
            Assert.True(Screen.Ui(() => Main.LASMod.CurrentLasInfo.TreatmentTime <= 30 && A.CurrentLASParameters.Set_E == 30 * Main.LASMod.CurrentLasInfo.Average_Power));
        }

        [Fact]
        public void The_quad_probe_program_turns_mono_with_the_mono_probe_and_runs_with_the_quad_probe()
        {
            Pick(A, 46);                                                 // the mono probe is attached
            Assert.True(Screen.UntilUi(() => A.SelectedProgramNumber == 32));
            MainScreen.Stub("attach", "probe quad");
            LasKeyWindow Key = A.FormTreatment.LaserKeyWindow;
            Assert.True(Screen.UntilUi(() => A.SelectedProgramNumber == 46 && Key.CorrectLaserConnected && Main.LASMod.CurrentLasInfo.State != 2, 70000));
            Enter_Laser_Key(Key);
            Assert.True(Screen.UntilUi(() => A.CurrentLevel == 5 && Main.LASMod.CurrentLasInfo.State == 2));
            Assert.Equal(46, Screen.Ui(() => A.SelectedProgramNumber));
            Screen.Home();
            MainScreen.Stub("attach", "probe mono");
        }

        [Fact]
        public void A_combination_picked_on_channel_B_runs_on_channel_A()
        {
            Pick(B, 50);
            Assert.True(Screen.Ui(() => Main.bCO_Selected && Main.SelectedChannel == A));
            Assert.Equal(50, Screen.Ui(() => A.SelectedProgramNumber));
            Assert.Equal(FormMain.MenuType.Treatment, Screen.Ui(() => A.Current_Menu));
            Assert.False(Screen.Ui(() => B.FormTreatment.Visible));
            // Its ultrasound waits for knob B.
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large && B.CurrentOutputData.Iset == "0.0" &&
                A.CurrentLevel_CO_US == 4 && Main.USMod.CurrentUSInfo.State != 2));
            Assert.Equal(0, Screen.Ui(() => A.CurrentUSParameters.Set_Intensity));
            MainScreen.Stub("knob", "B +3");
            Assert.True(Screen.UntilUi(() => A.CurrentUSParameters.Set_Intensity == 3 && Main.USMod.CurrentUSInfo.State == 2));
        }

        [Fact]
        public void A_combination_on_channel_A_shows_its_ultrasound_on_B_and_may_be_left_paused()
        {
            Screen.Ui(() => B.SelectedProgramNumber = -1);              // as after the start
            Pick(A, 50);
            // Ready, once the modules report the end of the run before (ELT_CHA_Set_To_Zero
            // zeroes knob B when the electrotherapy drops from running to ready).
            Assert.True(Screen.UntilUi(() => Main.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large &&
                Main.ELTMod.CurrentELTInfo.State_CHA == 1 && !Main.ELTMod.ELT_CHA_Set_To_Zero &&
                A.CurrentLevel == 4 && A.CurrentLevel_CO_US == 4 && Main.USMod.CurrentUSInfo.State != 2));
            MainScreen.Stub("knob", "B +3");
            Assert.True(Screen.UntilUi(() => B.CurrentOutputData.Iset == "0.3" && B.CurrentOutputData.Pkp == "0.3"));
            MainScreen.Stub("knob", "A +5");
            Assert.True(Screen.UntilUi(() => Main.ELTMod.CurrentELTInfo.State_CHA == 3 && A.CurrentLevel_CO_ELT == 5));
            Screen.Touch(Main.TitleTemplate, 610, 20);                  // pause
            Assert.True(Screen.UntilUi(() => { TestData.Touch(Main.TitleTemplate, 40, 20); return A.Current_Menu == FormMain.MenuType.Home; }));
        }

        [Fact]
        public void Copied_channels_start_the_same_program_together()
        {
            Screen.Ui(() => { XmlData.SoftwareParams.Par[0].Copy_Channels = true; XmlData.SoftwareParams.Par[0].Sync_Channels = true; });
            Screen.Touch(A.FormHome.GeneralTemplate, 70, 210);          // electrotherapy
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30);       // low frequency
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30);       // TENS
            Assert.Equal(1, Screen.Ui(() => B.SelectedProgramNumber));
            Assert.True(Screen.Ui(() => B.Current_Menu == FormMain.MenuType.Treatment && Main.ELTMod.bEnable_Synchronic && Main.SyncVisible));
        }

        [Fact]
        public void An_alternating_program_takes_both_outputs()
        {
            Pick(B, 1);
            Pick(A, 4);
            Assert.True(Screen.Ui(() => Main.bALT_Sync_Selected && B.SelectedProgramNumber == -1 && B.Current_Menu == FormMain.MenuType.Home));
            Screen.Home();
            Assert.False(Screen.Ui(() => Main.bALT_Sync_Selected));
        }

        [Fact]
        public void The_outputs_enlarge_over_the_menus()
        {
            Pick(A, 1);
            Screen.Touch(Main.TitleTemplate, 485, 20);
            Assert.True(Screen.Ui(() => Main.bLevel_6 && Main.FormOutputsMaximized.Visible));
            Screen.Touch(Main.TitleTemplate, 485, 20);
            Assert.False(Screen.Ui(() => Main.bLevel_6 || Main.FormOutputsMaximized.Visible));
        }

        [Fact]
        public void The_vacuum_pump_runs_with_electrotherapy_and_stops_for_water()
        {
            Pick(A, 1);
            Assert.True(Screen.UntilUi(() => Main.FormVaco.Visible));
            Screen.Touch(Main.FormVaco.VacoTemplate, 190, 20);           // pump
            Screen.Touch(Main.FormVaco.VacoTemplate, 270, 20);           // channel A
            Assert.True(Screen.UntilUi(() => Main.VACMod.CurrentVacStatus.Pump));
            MainScreen.Stub("water", "on");
            Assert.True(Screen.UntilUi(() => Sounds.Loop_Wav_4_H2O && !Main.VACMod.CurrentVacStatus.Pump));
            MainScreen.Stub("water", "off");
            Assert.True(Screen.UntilUi(() => !Sounds.Loop_Wav_4_H2O));
            Screen.Touch(Main.FormVaco.VacoTemplate, 190, 20);
        }
    }
}
