/*
 * Turns the latest ELT module status into changes on one channel's treatment screen.
 * Handle_ELT_Events reads FormMain.ELTMod.CurrentELTInfo and the one-shot flags ELTMod raises
 * (treatment end, info changed, sequence changed, set to zero), and clears each flag once it has
 * acted on it. It first picks a state for the channel. It then moves the channel's CurrentLevel
 * between 3, 4 and 5, redraws the form to match, and finally handles intensity, beeps and
 * sequences. In combination mode (bCO_Selected) channel A's ELT data drives the channel, and the
 * US module state can force the run state.
 */
using System;
using System.Linq;

namespace Zalvibex
{
    public class ELT_Handling
    {
        private Channel ThisChannel;
        private FormMain FormMain;
        /// <summary>
        /// Last seen value of bit 3 of each channel's ELT data. A beep is considered only when the
        /// new bit differs, so both start false and are overwritten on every info change.
        /// </summary>
        private Boolean Stim_Beep_Toggle_Bit_CHA;
        private Boolean Stim_Beep_Toggle_Bit_CHB;

        public ELT_Handling(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
        }

        public void Handle_ELT_Events()
        {
            // Stays 3 when the channel is neither CH_A nor CH_B and combination mode is off.
            Byte State = 3;

            if ((ThisChannel.ID == FormMain.Channel_ID.CH_A) || (FormMain.bCO_Selected))
            {
                if (FormMain.bCO_Selected)
                {
                    // In combination mode a US state of 2 or 3 counts as run whatever the ELT
                    // reports, so the US side alone can hold the channel at the run level.
                    if ((FormMain.USMod.CurrentUSInfo.State == 2) || (FormMain.USMod.CurrentUSInfo.State == 3))
                    {
                        State = 3;
                    }
                    else
                    {
                        State = FormMain.ELTMod.CurrentELTInfo.State_CHA;
                    }
                }
                else
                {
                    State = FormMain.ELTMod.CurrentELTInfo.State_CHA;
                }
            }
            else if (ThisChannel.ID == FormMain.Channel_ID.CH_B)
            {
                State = FormMain.ELTMod.CurrentELTInfo.State_CHB;
            }

            // The end flags of both channels are checked whichever channel this handler serves, so
            // the first call after the module sets a flag handles and clears it. Diagnostic
            // therapies clear the flag without calling Handle_EOT.
            if ((FormMain.Channel_A.SelectedTherapyType == Channel.TherapyTypes.ET) || (FormMain.bCO_Selected)) 
            {
                if (FormMain.ELTMod.ELT_CHA_Treatment_End == true)
                {
                    if (!XmlData.IsDiagnostic(FormMain.Channel_A.SelectedTherapyNumber))
                    {
                        FormMain.Handle_EOT(FormMain.Channel_A);
                    }
                    FormMain.ELTMod.ELT_CHA_Treatment_End = false;
                }
            }
            if (FormMain.Channel_B.SelectedTherapyType == Channel.TherapyTypes.ET)
            {
                if (FormMain.ELTMod.ELT_CHB_Treatment_End == true)
                {
                    if (!XmlData.IsDiagnostic(FormMain.Channel_B.SelectedTherapyNumber))
                    {
                        FormMain.Handle_EOT(FormMain.Channel_B);
                    }
                    FormMain.ELTMod.ELT_CHB_Treatment_End = false;
                }
            }

            // The level follows the reported state: 3 to 4 on ready, 4 to 5 on run, pause or ramp,
            // and 5 back to 4 on init, ready or next phase. State 1 at any level other than 3
            // fails this test and can still reach the 5-to-4 branch below.
            if ((State == 1) && (ThisChannel.CurrentLevel == 3)) // STATE_READY && LEVEL_PREPARING_FOR_TREATMENT
            {
                ThisChannel.CurrentLevel = 4; // Channel now on Level 4
                ThisChannel.FormTreatment.Handle_ELT_Init_Finished();
            }
            else if ((State == 3) || (State == 4) || (State == 5))   // STATE_RUN || STATE_PAUSE || STATE_RAMP
            {
                if (ThisChannel.CurrentLevel == 4) // LEVEL_READY_TO_START
                {
                    if (FormMain.bCO_Selected)
                    {
                        // In combination mode the ELT part records its own level in
                        // CurrentLevel_CO_ELT before the shared CurrentLevel is raised.
                        ThisChannel.CurrentLevel_CO_ELT = 5;
                        if ((ThisChannel.CurrentLevel_CO_ELT == 5) || (ThisChannel.CurrentLevel_CO_US == 5))
                        {
                            ThisChannel.CurrentLevel = 5; // Red
                        }
                    }
                    else
                    {
                        ThisChannel.CurrentLevel = 5; // Red
                    }
                    ThisChannel.FormTreatment.DrawLevel_1();
                    ThisChannel.FormTreatment.ParamsTemplate.Refresh();
                    FormMain.EnableDisableListItems();
                    if (FormMain.bCO_Selected)
                    {
                        ThisChannel.FormTreatment.CombinationTherapyState = 1;
                    }
                    ThisChannel.FormTreatment.Handle_Warnings.End_Of_Seq = false;
                    FormMain.Show_Hide_Navigation_Buttons();
                    FormMain.FormVaco.Disable_VacoReduce_Delay(ThisChannel.ID);
                }
            }
            else if ((State == 0) || (State == 1) || (State == 6)) // STATE_INIT || STATE_READY || STATE_NEXT_PHASE
            {
                if (ThisChannel.CurrentLevel == 5) // LEVEL_ON
                {
                    if (FormMain.bCO_Selected)
                    {
                        ThisChannel.CurrentLevel_CO_ELT = 4;
                        if ((ThisChannel.CurrentLevel_CO_ELT == 4) || (ThisChannel.CurrentLevel_CO_US == 4))
                        {
                            ThisChannel.CurrentLevel = 4;
                        }
                    }
                    else
                    {
                        ThisChannel.CurrentLevel = 4;
                    }
                    ThisChannel.FormTreatment.DrawLevel_1();
                    ThisChannel.FormTreatment.ParamsTemplate.Refresh();
                    FormMain.EnableDisableListItems();
                    if (FormMain.bCO_Selected)
                    {
                        ThisChannel.FormTreatment.CombinationTherapyState = 0;
                    }
                    FormMain.Show_Hide_Navigation_Buttons();
                    FormMain.FormVaco.Handle_Pump_At_Level4(ThisChannel.ID);
                }
            }

            if ((ThisChannel.ID == FormMain.Channel_ID.CH_A) || (FormMain.bCO_Selected))
            {
                if (FormMain.ELTMod.ELT_CHA_InfoChanged)
                {
                    ThisChannel.Update_Intensity(-1);
                    // Bit 3 of Data_CHA is the beep toggle, so 0x0C gives true and 0x04 gives
                    // false. A flip plays sound 3 only when the matching sound setting is on for
                    // the therapy (NMES also counts under ALT sync) and the channel is above level
                    // 4.
                    Boolean Stim_Beep_Toggle_Bit = (Convert.ToBoolean((FormMain.ELTMod.CurrentELTInfo.Data_CHA >> 3) & 0x01));
                    if (Stim_Beep_Toggle_Bit != Stim_Beep_Toggle_Bit_CHA)
                    {
                        if ((XmlData.SoftwareParams.Par[0].Sound_NMES == true && (XmlData.IsNMES(FormMain.Channel_A.SelectedTherapyNumber) || FormMain.bALT_Sync_Selected)) ||
                            (XmlData.SoftwareParams.Par[0].Sound_Diag == true && XmlData.IsDiagnostic(FormMain.Channel_A.SelectedTherapyNumber)) ||
                            (XmlData.SoftwareParams.Par[0].Sound_Diadyn == true && XmlData.IsDiadynamic(FormMain.Channel_A.SelectedTherapyNumber)))
                        {
                            if (ThisChannel.CurrentLevel > 4)
                            {
                                Sounds.PlaySound(3);
                            }
                        }
                    }
                    // Stored even when no sound played, so a flip that happened below level 5 does
                    // not beep later.
                    Stim_Beep_Toggle_Bit_CHA = Stim_Beep_Toggle_Bit;
                    FormMain.ELTMod.ELT_CHA_InfoChanged = false;
                }
                if ((FormMain.ELTMod.ELT_CHA_SeqChanged == true) && (!ThisChannel.FormTreatment.bIsCustom))
                {
                    if (ThisChannel.SelectedTherapyNumber != 30) // TOUCH sequences handling extra in FormTreatment.cs because sequence number is given not from ELT-module
                    {
                        // Actual_Sequence_CHA counts from 1 and SelectedSequenceNumber from 0:
                        // module sequence 3 selects index 2, and a reported 0 is held at index 0.
                        if (FormMain.ELTMod.CurrentELTInfo.Actual_Sequence_CHA > 0)
                        {
                            ThisChannel.SelectedSequenceNumber = FormMain.ELTMod.CurrentELTInfo.Actual_Sequence_CHA - 1;
                        }
                        else
                        {
                            ThisChannel.SelectedSequenceNumber = 0;
                        }
                        ThisChannel.FormTreatment.Handle_ETModule_Sequence_Change();
                    }
                    FormMain.ELTMod.ELT_CHA_SeqChanged = false;
                }
                if (FormMain.ELTMod.ELT_CHA_Set_To_Zero == true)
                {
                    // Besides zeroing channel A's US intensity, this passes channel A's ID to
                    // USMod.bSet_Intensity_Duty as an int and forces the channel B encoder value
                    // to 0.
                    if (FormMain.bCO_Selected == true) // Set also US intensity to zero
                    {
                        FormMain.Channel_A.CurrentUSParameters.Set_Intensity = 0;
                        FormMain.USMod.bSet_Intensity_Duty = Convert.ToInt32(FormMain.Channel_A.ID);
                        FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                    }
                    FormMain.ELTMod.ELT_CHA_Set_To_Zero = false;
                }
            }
            else if ((ThisChannel.ID == FormMain.Channel_ID.CH_B) && (FormMain.bCO_Selected == false))
            {
                // Mirrors the channel A handling above, with Data_CHB, Actual_Sequence_CHB and the
                // CHB flags, and runs only outside combination mode.
                if (FormMain.ELTMod.ELT_CHB_InfoChanged)
                {
                    ThisChannel.Update_Intensity(-1);
                    Boolean Stim_Beep_Toggle_Bit = (Convert.ToBoolean((FormMain.ELTMod.CurrentELTInfo.Data_CHB >> 3) & 0x01));
                    if (Stim_Beep_Toggle_Bit != Stim_Beep_Toggle_Bit_CHB)
                    {
                        if ((XmlData.SoftwareParams.Par[0].Sound_NMES == true && (XmlData.IsNMES(FormMain.Channel_B.SelectedTherapyNumber) || FormMain.bALT_Sync_Selected)) ||
                            (XmlData.SoftwareParams.Par[0].Sound_Diag == true && XmlData.IsDiagnostic(FormMain.Channel_B.SelectedTherapyNumber)) ||
                            (XmlData.SoftwareParams.Par[0].Sound_Diadyn == true && XmlData.IsDiadynamic(FormMain.Channel_B.SelectedTherapyNumber)))
                        {
                            if (ThisChannel.CurrentLevel > 4)
                            {
                                Sounds.PlaySound(3);
                            }
                        }
                    }
                    Stim_Beep_Toggle_Bit_CHB = Stim_Beep_Toggle_Bit;
                    FormMain.ELTMod.ELT_CHB_InfoChanged = false;
                }
                if ((FormMain.ELTMod.ELT_CHB_SeqChanged == true) && (!ThisChannel.FormTreatment.bIsCustom))
                {
                    if (ThisChannel.SelectedTherapyNumber != 30) // TOUCH sequences handling extra in FormTreatment.cs because sequence number is given not from ELT-module   
                    {
                        if (FormMain.ELTMod.CurrentELTInfo.Actual_Sequence_CHB > 0)
                        {
                            ThisChannel.SelectedSequenceNumber = FormMain.ELTMod.CurrentELTInfo.Actual_Sequence_CHB - 1;
                        }
                        else
                        {
                            ThisChannel.SelectedSequenceNumber = 0;
                        }
                        ThisChannel.FormTreatment.Handle_ETModule_Sequence_Change();
                    }
                    FormMain.ELTMod.ELT_CHB_SeqChanged = false;
                }
            }

            // For therapy 30 the state is handed to FormTreatment on every call, since its
            // sequence number does not come from the module.
            if (ThisChannel.SelectedTherapyNumber == 30)  // Special handling for TOUCH
            {
                ThisChannel.FormTreatment.Handle_SD_State();
            }

            // The ET sound loops while bit 0 of either channel's data is set; for example Data_CHA
            // 0x01 with Data_CHB 0x00 gives true.
            Sounds.Loop_Wav_4_ET = ((FormMain.ELTMod.CurrentELTInfo.Data_CHA & 1) == 1) || ((FormMain.ELTMod.CurrentELTInfo.Data_CHB & 1) == 1);
            if (FormMain.bALT_Sync_Selected == true && (ThisChannel.SelectedTherapyType == Channel.TherapyTypes.None)) // only update intensity for ALT sync
            {
                ThisChannel.Update_Intensity(-1);
            }
        }
    }
}
