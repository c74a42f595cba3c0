/*
 * Decides, for one treatment channel, which warning number and which advice number the display
 * should show, with -1 meaning none. Each lookup walks a fixed priority chain: the timed display
 * counters first, then the live state of the VAC, ELT, US or laser module and the therapy number
 * passed in. A counter is set to a number of seconds and counted down by a thread-pool timer
 * started in the constructor, so its message stays until the counter reaches zero or ClearWarnings
 * zeroes it. GetWarningNr also remembers its last result so that a sound plays only when one
 * warning begins.
 */
using Zalvibex;
using System.Threading;

namespace Zalvibex
{
    public class Warnings
    {
        private Channel ThisChannel;
        private FormMain FormMain;
        private FormTreatment FormTreatment;
        /// <summary>
        /// Last active US channel seen by GetAdviceNr. It starts at 0, so a first active channel
        /// other than 0 counts as a change. Both the therapy-number path and the CO channel B path
        /// read and write it.
        /// </summary>
        private byte Previous_Active_Channel;

        /// <summary>
        /// Read by GetWarningNr only in HR therapy, in manual step mode, with a sequence number
        /// other than 0.
        /// </summary>
        public bool End_Of_Seq;
        public bool bVacoReduced;
        /// <summary>
        /// Seconds left for each timed message. While a counter is above zero, its warning or
        /// advice wins over all later checks, and as a byte it can hold at most 255 seconds.
        /// </summary>
        public byte Vac_Pars_Auto_Adapted_Display_Counter;
        public byte Pars_Seq_Not_Adjustable_Display_Counter;
        public byte Conn_Other_Head_First_Display_Counter;
        public byte New_US_Head_Selected_Display_Counter;
        public byte Treatment_Time_Limit_Reached_Display_Counter;

        /// <summary>
        /// Kept in a field so the timer stays referenced for as long as this object is.
        /// </summary>
        private Timer DisplayTimer;
        // Held while the counters are cleared or counted down, as the timer runs on another thread.
        private readonly object CounterLock = new object();
        private int PreviousWarningNr = -1;

        public Warnings(Channel ThisChannel, FormMain FormMain, FormTreatment FormTreatment)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
            this.FormTreatment = FormTreatment;
            // A due time of 0 and a period of 1000 ms run the first tick at once on a thread-pool
            // thread, then one tick each second.
            DisplayTimer = new Timer(new TimerCallback(DisplayTimer_Tick), null, 0, 1000);
        }

        /// <summary>
        /// Resets all warning flags and display counters.
        /// </summary>
        public void ClearWarnings()
        {
            // The two flags are written outside the lock, and only the counters are shared with
            // the timer's countdown.
            End_Of_Seq = false;
            bVacoReduced = false;
            lock (CounterLock)
            {
                Vac_Pars_Auto_Adapted_Display_Counter = 0;
                Pars_Seq_Not_Adjustable_Display_Counter = 0;
                Conn_Other_Head_First_Display_Counter = 0;
                New_US_Head_Selected_Display_Counter = 0;
                Treatment_Time_Limit_Reached_Display_Counter = 0;
            }
        }

        /// <summary>
        /// Counts the display counters down once a second.
        /// </summary>
        public void DisplayTimer_Tick(object stateInfo)
        {
            // Each counter stops at zero and is never taken below it, so a byte cannot wrap round
            // to 255; the lock keeps ClearWarnings from zeroing one between its check and step.
            lock (CounterLock)
            {
                if (Vac_Pars_Auto_Adapted_Display_Counter > 0) Vac_Pars_Auto_Adapted_Display_Counter--;
                if (Pars_Seq_Not_Adjustable_Display_Counter > 0) Pars_Seq_Not_Adjustable_Display_Counter--;
                if (Conn_Other_Head_First_Display_Counter > 0) Conn_Other_Head_First_Display_Counter--;
                if (New_US_Head_Selected_Display_Counter > 0) New_US_Head_Selected_Display_Counter--;
                if (Treatment_Time_Limit_Reached_Display_Counter > 0) Treatment_Time_Limit_Reached_Display_Counter--;
            }
        }

        /// <summary>
        /// Returns the number of the alert that has to be displayed.
        /// -1 indicates no alert needs to be displayed.
        /// </summary>
        /// <returns>The alert number.</returns>
        public int GetWarningNr(int TherNr)
        {
            // The checks below run in priority order and the first matching branch decides. If
            // none matches, the result stays -1.
            int WarningNr = -1;       
            int WatchParValue = 0;

            if (bVacoReduced)
            {
                WarningNr = 6079;
            }
            else if (Vac_Pars_Auto_Adapted_Display_Counter > 0)
            {
                WarningNr = 6078;
            }
            else if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.HR)  // HR special therapy?
            {
                // Within HR, the VAC H2O status outranks the end-of-sequence check, which outranks
                // the therapy-number table.
                if (FormMain.VACMod.CurrentVacStatus.H2O == true)
                {
                    WarningNr = 6013;
                }
                else
                {
                    if (ThisChannel.FormTreatment.IsManualStep == true && ThisChannel.SelectedSequenceNumber != 0 && End_Of_Seq == true)
                    {
                        // Warning 6047 'End Of Sequence': shown when a sequence has ended in manual step mode.
                        WarningNr = 6047;
                    }
                    else
                    {
                        // TherNr values that are not listed, and those grouped with default, leave
                        // the result at -1.
                        switch (TherNr)
                        {
                            case 1:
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
                            case 32:
                                WarningNr = 6070;
                                break;
                            case 59:
                            case 36:
                            case 37:
                            case 48:
                                 WarningNr = 6505;
                                break;
                            case 60:
                            case 38:
                            case 39:
                                // Warning 6071 only above level 4.
                                if (ThisChannel.CurrentLevel > 4) WarningNr = 6071;
                                break;
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                            case 17:
                            case 34:
                            case 35:
                            default:
                                break;
                            case 2:
                                // TherNr = 2: Load Frequency sweep in direct treatment
                                if (ThisChannel.ID == FormMain.Channel_ID.CH_A) WatchParValue = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHA;
                                else if (ThisChannel.ID == FormMain.Channel_ID.CH_B) WatchParValue = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHB;

                                // The limit is 2.5 times the ELT intensity level parameter, so
                                // with a level of 20 the channel's set intensity must exceed 50 to
                                // give 6039. A channel that is neither A nor B keeps WatchParValue
                                // at 0.
                                if (WatchParValue > (FormTreatment.NormalParameterList[FormTreatment.FindParIndexByParNr(
                                        FormTreatment.NormalParameterList, Param_ID.Nr_59_Intensity_Level_ELT)].Value * 2.5))
                                    WarningNr = 6039;
                                else
                                    WarningNr = -1;
                                break;
                            case 33:
                                // TherNr = 33: Load sequence in direct treatment
                                if (ThisChannel.ID == FormMain.Channel_ID.CH_A) WatchParValue = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHA;
                                else if (ThisChannel.ID == FormMain.Channel_ID.CH_B) WatchParValue = FormMain.ELTMod.CurrentELTInfo.Set_Intensity_CHB;

                                // The same check uses a factor of 2.0 here. With a level of 20 the
                                // limit is 40, so an intensity of 41 yields 6039 and 40 yields -1.
                                if (WatchParValue > (FormTreatment.NormalParameterList[FormTreatment.FindParIndexByParNr(
                                        FormTreatment.NormalParameterList, Param_ID.Nr_59_Intensity_Level_ELT)].Value * 2.0))
                                    WarningNr = 6039;
                                else
                                    WarningNr = -1;
                                break;
                        }
                    }
                }
            }
            else if (FormMain.bCO_Selected == true) // CO special therapy?
            {
                // Only channel A gets the CO warning, and only for TherNr 49 to 57. Channel B
                // always gets -1 here.
                if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
                {
                    switch (TherNr)
                    {
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                        case 56:
                        case 57:
                            WarningNr = 6070;  
                            break;
                    }
                }
                else WarningNr = -1;
            }
            else if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA) // LA special therapy?
            {
                // Laser checks run in this order: a wrong key code, then delay with the laser
                // button pressed, and otherwise 6069, so the LA branch never returns -1.
                if (FormTreatment.LaserKeyWindow.WrongKeyCode)
                {
                    WarningNr = 6073;
                }
                else if (FormMain.LASMod.CurrentLasInfo.Delay_Status && FormMain.LASMod.CurrentLasInfo.Laser_Button_Status)
                {
                    // PreviousWarningNr is written on every call, so consecutive calls returning
                    // 6062 play the sound once. Any call that returns another number in between
                    // rearms it.
                    if (PreviousWarningNr != 6062)
					    Sounds.Wav_1.Play();
                    WarningNr = 6062;
                }
                else
                {
                    WarningNr = 6069;
                }
            }

            // Remember this warning nr, so the sound is played only when the warning first appears.
            PreviousWarningNr = WarningNr;
            return WarningNr;
        }

        /// <summary>
        /// Returns the number of the advice that has to be displayed.
        /// -1 indicates no advice needs to be displayed.
        /// </summary>
        /// <returns>The advice number.</returns>
        public int GetAdviceNr(int TherNr)
        {
            // As in GetWarningNr, the first matching branch wins. The CO block at the end then
            // overrides whatever result was reached.
            int AdviceNr = -1;

            // The order of these counter checks fixes which advice shows when several counters are
            // running at once.
            if (Pars_Seq_Not_Adjustable_Display_Counter > 0)
            {
                AdviceNr = 6059;
            }
            else if (Conn_Other_Head_First_Display_Counter > 0)
            {
                AdviceNr = 6063;
            }
            else if (New_US_Head_Selected_Display_Counter > 0)
            {
                AdviceNr = 6044;
            }
            else if (Treatment_Time_Limit_Reached_Display_Counter > 0)
            {
                AdviceNr = 30007;
            }
            else if (FormMain.bALT_Sync_Selected == true)
            {
                // synchro therapy is selected
                if ((ThisChannel.ID == FormMain.Channel_ID.CH_A) && ((FormMain.ELTMod.CurrentELTInfo.Data_CHA & 1) == 1))
                {
                    // Bit 0 of the channel's ELT data gives 6009 for channel A or 6010 for channel
                    // B. When that bit is clear, the advice comes from the hidden parameter list.
                    AdviceNr = 6009;
                }
                else if ((ThisChannel.ID == FormMain.Channel_ID.CH_B) && ((FormMain.ELTMod.CurrentELTInfo.Data_CHB & 1) == 1))
                {
                    AdviceNr = 6010;
                }
                else
                    AdviceNr = GetNrFromParList(ThisChannel);
            }
            else if (TherNr != -1)
            {
                // HR, CO and US share the same ELT bit 0 check as the sync branch before falling
                // back to the therapy-number table.
                if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.HR ||
                    ThisChannel.SelectedTherapyType == Channel.TherapyTypes.CO ||
                    ThisChannel.SelectedTherapyType == Channel.TherapyTypes.US)
                {
                    if ((ThisChannel.ID == FormMain.Channel_ID.CH_A) && ((FormMain.ELTMod.CurrentELTInfo.Data_CHA & 1) == 1))
                    {
                        AdviceNr = 6009;
                    }
                    else if ((ThisChannel.ID == FormMain.Channel_ID.CH_B) && ((FormMain.ELTMod.CurrentELTInfo.Data_CHB & 1) == 1))
                    {
                        AdviceNr = 6010;
                    }
                    else
                    {
                        switch (TherNr)
                        {
                            case 40:
                            case 41:
                            case 42:
                            case 43:
                            case 44:
                            case 45:
                            case 46:
                                // A change of active US channel shows no advice at once. It loads
                                // the display counter, this call returns -1, and later calls show
                                // 6044 from the counter check at the top until the timer runs the
                                // counter down.
                                if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.None)
                                    AdviceNr = 6002;
                                else if (Previous_Active_Channel != ThisChannel.CurrentUSParameters.Set_Active_Channel)
                                    New_US_Head_Selected_Display_Counter = Globals.Warning_Duration;
                                else
                                    AdviceNr = GetNrFromParList(ThisChannel);
                                
                                // Stored after the comparison, so each change of active channel is
                                // detected only once.
                                Previous_Active_Channel = ThisChannel.CurrentUSParameters.Set_Active_Channel;
                                break;
                            default:
                                AdviceNr = GetNrFromParList(ThisChannel);
                                break;
                        }
                    }
                }
                else if (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.LA)
                {
                    // Laser advice runs in this order: wrong mono probe, wrong quad probe, probe
                    // connected without a valid key, no probe, then state 4 with the laser button
                    // pressed. Anything else gives -1.
                    if (ThisChannel.Handle_LA.WrongProbe_Mono)
                    {
                        AdviceNr = 6033;
                    }
                    else if (ThisChannel.Handle_LA.WrongProbe_Quad)
                    {
                        AdviceNr = 6034;
                    }
                    else if ((FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe != LASModule.LaserProbes.None) && (!FormMain.LaserKeyOK))
                    {
                        AdviceNr = 6074;
                    }
                    else if (FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.None)
                    {
                        AdviceNr = 6005;
                    }
                    else if (FormMain.LASMod.CurrentLasInfo.State == 4 && FormMain.LASMod.CurrentLasInfo.Laser_Button_Status)
                    {
                        AdviceNr = 6014;
                    }
                    else
                    {
                        AdviceNr = -1;
                    }
                }
            }

            // With CO selected, channel A always shows the probe advice and channel B follows the US head of channel A.
            if (FormMain.bCO_Selected == true)
            {
                // Channel A overwrites every earlier result with 6054.
                if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
                {
                    AdviceNr = 6054;
                }
                if (ThisChannel.ID == FormMain.Channel_ID.CH_B)
                {
                    // Channel B uses channel A's US parameters. A missing head forces 6002, and a
                    // change of channel A's active channel starts the 6044 counter and keeps the
                    // earlier result. Otherwise 6063 and 6044 from the counters are kept, and any
                    // other result is replaced by channel A's parameter-list advice.
                    if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.None)
                        AdviceNr = 6002;
                    else if (Previous_Active_Channel != FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel)
                        New_US_Head_Selected_Display_Counter = Globals.Warning_Duration;
                    else if (AdviceNr != 6063 && AdviceNr != 6044)
                        AdviceNr = GetNrFromParList(FormMain.Channel_A);
                    Previous_Active_Channel = FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel;
                }
            }

            return AdviceNr;
        }

        /// <summary>
        /// Maps a hidden parameter value into the advice range as value + 6099, trying parameter 87
        /// first and 90 only if 87 is absent, so a value of 3 gives 6102. Returns -1 when the
        /// hidden list is null or holds neither parameter.
        /// </summary>
        private int GetNrFromParList(Channel CH)
        {
            int AdviceNr = -1;

            if (CH.FormTreatment.HiddenParameterList != null)
            {
                int ParIndex = CH.FormTreatment.FindParIndexByParNr(CH.FormTreatment.HiddenParameterList, Param_ID.Nr_87_DRhythm);
                if (ParIndex != -1)
                {
                    AdviceNr = (int)CH.FormTreatment.HiddenParameterList[ParIndex].Value + 6100 - 1;
                }
                else
                {
                    ParIndex = CH.FormTreatment.FindParIndexByParNr(CH.FormTreatment.HiddenParameterList, Param_ID.Nr_90_Skintemperature);
                    if (ParIndex != -1)
                    {
                        AdviceNr = (int)CH.FormTreatment.HiddenParameterList[ParIndex].Value + 6100 - 1;
                    }
                }
            }

            return AdviceNr;
        }

    }
}
