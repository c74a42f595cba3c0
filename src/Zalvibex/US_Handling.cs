/*
 * Manages one channel's ultrasound module: it reads the module state and the rotary knobs, changes
 * the treatment level, and raises request flags on FormMain.USMod (bStart, bPause, bStop,
 * bSet_Parameters, bSet_Time, bStart_Waiting) for the module to act on. Handle_US_Events does most
 * of this work. Each call advances a byte counter, and start or pause requests are raised only on
 * every fifth call. Whenever USConnectionState_CHA or USConnectionState_CHB is nonzero,
 * Handle_US_Events passes that output to Handle_USConnectionState. That method moves a per-output
 * head state machine one step per call, so a lost-head stop and restore takes several calls to
 * complete. ScanForValidUSHead clears both state machines and picks the active head.
 * SelectHeadSize matches a chosen head-size parameter to a connected head. In combined operation
 * (FormMain.bCO_Selected) head parameters are written to Channel_A and the level goes to
 * CurrentLevel_CO_US.
 */
using System;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// One instance serves one Channel and reaches the shared module, encoder and both channels
    /// through FormMain; its only own state besides the two references is the refresh counter.
    /// </summary>
    public class US_Handling
    {
        /// <summary>
        /// The channel this handler serves; in combined operation several methods write parameters
        /// to FormMain.Channel_A instead of this one.
        /// </summary>
        private Channel ThisChannel;
        private FormMain FormMain;

        /// <summary>
        /// Counts calls of Handle_US_Events and is reset when it reaches 5, so between calls it
        /// stays in 0 to 4 and the byte never overflows.
        /// </summary>
        private byte Refresh_USModuleStatus_Timer;

        //*** Constructor *************************************************
        public US_Handling(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
        }

        //*** Handle States of US-Module **********************************
        public void Handle_US_Events()
        {
            // Knob and head-change results are gathered in one pass and acted on further down in
            // the same call.
            bool Encoder_Changed = false;
            bool Connected_US_Head_Changed = false;
            int Encoder_Value = 0;
            byte Level = 0;
            // The state byte is read once, so every test in this method uses the same snapshot,
            // while Handle_USConnectionState rereads CurrentUSInfo.State itself.
            byte Current_US_State = FormMain.USMod.CurrentUSInfo.State;
            // State 3: the treatment runs while the head has lost its contact.
            Sounds.Loop_Wav_4_US = Current_US_State == 3;

            // Get Level value according to the active channels:
            if (FormMain.bCO_Selected)
                Level = ThisChannel.CurrentLevel_CO_US;
            else
                Level = ThisChannel.CurrentLevel;

            // Picks the knob that drives this channel. On Pulson, Channel_A's Set_Active_Channel
            // picks knob A for 0 or knob B for 1, and any other value leaves Encoder_Changed
            // false. Otherwise channel A uses knob A, or knob B in combined operation, and channel
            // B always uses knob B.
            if (Globals.Current_Device_Type == Globals.DeviceType.Pulson)
            {
                if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 0)
                {
                    Encoder_Changed = FormMain.EncoderCheck.RotaryValueChangedA;
                    Encoder_Value = FormMain.EncoderCheck.RotaryValueA;
                }
                else if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 1)
                {
                    Encoder_Changed = FormMain.EncoderCheck.RotaryValueChangedB;
                    Encoder_Value = FormMain.EncoderCheck.RotaryValueB;
                }
            }
            else if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
            {
                if (FormMain.bCO_Selected)
                {
                    Encoder_Changed = FormMain.EncoderCheck.RotaryValueChangedB;
                    Encoder_Value = FormMain.EncoderCheck.RotaryValueB;
                }
                else
                {
                    Encoder_Changed = FormMain.EncoderCheck.RotaryValueChangedA;
                    Encoder_Value = FormMain.EncoderCheck.RotaryValueA;
                }
            }
            else
            {
                Encoder_Changed = FormMain.EncoderCheck.RotaryValueChangedB;
                Encoder_Value = FormMain.EncoderCheck.RotaryValueB;
            }

            // #1 change to level 5:
            if (((Current_US_State == 2) || (Current_US_State == 3)) && (Level == 4))
            {
                // In state 2 or 3 with the level still 4, the level goes to 5 and the form and
                // list items are redrawn. Both blocks test the same snapshot of Level, so #1 and
                // #2 can never both run in one call.
                Set_Level(ThisChannel, 5);
                ThisChannel.FormTreatment.DrawLevel_1();
                ThisChannel.FormTreatment.ParamsTemplate.Refresh();
                FormMain.EnableDisableListItems();
            }

            // #2 change to level 4:
            if (((Current_US_State == 0) || (Current_US_State == 1) || (Current_US_State == 4) || (Current_US_State == 5))
                                        && (Level == 5))
            {
                // Outside combined operation CurrentLevel is written before the navigation buttons
                // are refreshed. In combined operation only Set_Level changes it, and it keeps
                // CurrentLevel at 5 while the CO ELT level is 5.
                if (FormMain.bCO_Selected == false)
                    ThisChannel.CurrentLevel = 4;

                FormMain.Show_Hide_Navigation_Buttons();
                Set_Level(ThisChannel, 4);
                // Intensity is cleared so that the five-call check below does not request a new
                // start until the knob raises it again; bStart_Waiting is raised for the module.
                ThisChannel.CurrentUSParameters.Set_Intensity = 0;
                FormMain.USMod.bStart_Waiting = true;

                // Uses the same knob choice as at the top of the method, so the knob forced to 0
                // is the one that feeds this channel and its next change starts from zero.
                if (Globals.Current_Device_Type == Globals.DeviceType.Pulson)
                {
                    if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 0)
                        FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                    else if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 1)
                        FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                }
                else if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
                {
                    if (FormMain.bCO_Selected)
                        FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                    else
                        FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                }
                else
                    FormMain.EncoderCheck.Force_EncoderValue_CHB(0);

                ThisChannel.FormTreatment.DrawLevel_1();
                ThisChannel.FormTreatment.ParamsTemplate.Refresh();
                FormMain.EnableDisableListItems();

                // If the module reports a treatment time of 0, end-of-treatment handling runs for
                // this channel after the level has dropped to 4.
                if (FormMain.USMod.CurrentUSInfo.TreatmentTime == 0)
                    FormMain.Handle_EOT(ThisChannel);
            }

            // Encoder value changed:
            if (Encoder_Changed == true)
            {
                // Passes the new knob value into intensity and clears only the changed flag that
                // was read. On Pulson the value always goes to Channel_A. Otherwise it goes to
                // Channel_B for channel B or in combined operation, even when this handler serves
                // channel A.
                if (Globals.Current_Device_Type == Globals.DeviceType.Pulson)
                {
                    if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 0)
                    {
                        FormMain.Channel_A.Update_Intensity(FormMain.EncoderCheck.RotaryValueA);
                        FormMain.EncoderCheck.RotaryValueChangedA = false;
                    }
                    else if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 1)
                    {
                        FormMain.Channel_A.Update_Intensity(FormMain.EncoderCheck.RotaryValueB);
                        FormMain.EncoderCheck.RotaryValueChangedB = false;
                    }
                }
                else
                {
                    if (ThisChannel.ID == FormMain.Channel_ID.CH_B || FormMain.bCO_Selected)
                    {
                        // Channel B for msx32 + Combined operation:
                        FormMain.Channel_B.Update_Intensity(FormMain.EncoderCheck.RotaryValueB);
                        FormMain.EncoderCheck.RotaryValueChangedB = false;
                    }
                    else
                    {
                        // Channel A for msx32:
                        FormMain.Channel_A.Update_Intensity(FormMain.EncoderCheck.RotaryValueA);
                        FormMain.EncoderCheck.RotaryValueChangedA = false;
                    }
                }
            }
            
            // Mirror HW US values:
            if (FormMain.USMod.USInfoChanged == true)
            {
                // When USMod reports new hardware values, the form that shows them is redrawn
                // (Channel_B's in combined operation), and the flag is cleared so each change
                // triggers only one redraw.
                if (FormMain.bCO_Selected)
                {
                    FormMain.Channel_B.FormTreatment.DrawLevel_1();
                    FormMain.Channel_B.FormTreatment.ParamsTemplate.Refresh();
                }
                else
                {
                    ThisChannel.FormTreatment.DrawLevel_1();
                    ThisChannel.FormTreatment.ParamsTemplate.Refresh();
                }
                FormMain.USMod.USInfoChanged = false;
            }

            // US Head connected:
            if (FormMain.USMod.USConnectionState_CHA != 0)
            {
                // A nonzero connection state means a state-machine step is pending. Both outputs
                // are checked in the same pass, and each is advanced by exactly one step.
                ThisChannel.Handle_US.Handle_USConnectionState(FormMain.Channel_A.ID);
                Connected_US_Head_Changed = true;
                ThisChannel.FormTreatment.DrawLevel_1();
                ThisChannel.FormTreatment.ParamsTemplate.Refresh();
            }

            if (FormMain.USMod.USConnectionState_CHB != 0)
            {
                ThisChannel.Handle_US.Handle_USConnectionState(FormMain.Channel_B.ID);
                Connected_US_Head_Changed = true;
                ThisChannel.FormTreatment.DrawLevel_1();
                ThisChannel.FormTreatment.ParamsTemplate.Refresh();
            }

            // After any head step the head-size parameter is recalculated before the final redraw,
            // so the form shows the parameters of the newly active head.
            if (Connected_US_Head_Changed)
            {
                ThisChannel.FormTreatment.Change_HeadSize_Parameter();
                ThisChannel.FormTreatment.DrawLevel_1();
                ThisChannel.FormTreatment.ParamsTemplate.Refresh();
            }

            // Update variables of Output window:
            ThisChannel.FormTreatment.GenerateOutputWindowData();
            // In combined operation the output window data of Channel_B is regenerated as well as
            // this channel's.
            if (FormMain.bCO_Selected)
                FormMain.Channel_B.FormTreatment.GenerateOutputWindowData();

            // Cyclical Set_Intensity variabele check:
            Refresh_USModuleStatus_Timer++;
            // Start and pause are checked only on every fifth call. For example, a counter at 4
            // goes to 5 here, the checks run and it resets to 0, while calls that leave it at 1 to
            // 4 skip them.
            if (Refresh_USModuleStatus_Timer >= 5)
            {
                Refresh_USModuleStatus_Timer = 0;

                // This path also serves combined operation. An intensity above 0 in states 0, 1 or
                // 4 requests a start, and an intensity of 0 in states 2 or 3 requests a pause.
                // These flags are raised again on every fifth call for as long as the condition
                // holds.
                if ((ThisChannel.ID == FormMain.Channel_ID.CH_A) || FormMain.bCO_Selected)
                {
                    // *** Channel A ***:
                    // Start US therapy:
                    if ((FormMain.Channel_A.CurrentUSParameters.Set_Intensity > 0) &&
                        ((Current_US_State == 0) || (Current_US_State == 1) || (Current_US_State == 4)))
                    {
                        FormMain.USMod.bStart = true;

                        // For CO, also set the treatment time:
                        if (FormMain.bCO_Selected)
                        {
                            // In combined operation the treatment time is fixed at 3600, and
                            // bSet_Time receives Channel_A's ID converted to int.
                            FormMain.Channel_A.CurrentUSParameters.Set_TreatmentTime = 3600;
                            FormMain.USMod.bSet_Time = Convert.ToInt32(FormMain.Channel_A.ID);
                        }
                    }
                    
                    // Pause US therapy:
                    if ((FormMain.Channel_A.CurrentUSParameters.Set_Intensity == 0) &&
                        ((Current_US_State == 2) || (Current_US_State == 3)))
                        FormMain.USMod.bPause = true;
                }
                else if (ThisChannel.ID == FormMain.Channel_ID.CH_B)
                {
                    // *** Channel B ***:
                    // Start US therapy:
                    if ((FormMain.Channel_B.CurrentUSParameters.Set_Intensity > 0) &&
                       ((Current_US_State == 0) || (Current_US_State == 1) || (Current_US_State == 4)))
                    {
                        // Channel B is reached only outside combined operation, so no treatment
                        // time is set here.
                        FormMain.USMod.bStart = true;
                    }
                    
                    // Pause US therapy:
                    if ((FormMain.Channel_B.CurrentUSParameters.Set_Intensity == 0) &&
                        ((Current_US_State == 2) || (Current_US_State == 3)))
                        FormMain.USMod.bPause = true;
                }
            }
        }

        //*** Function that processes the detection of US-heads *****************
        public void ScanForValidUSHead()
        {
            // Clearing both connection states first drops any pending stop or restore step of
            // Handle_USConnectionState.
            FormMain.USMod.USConnectionState_CHA = 0;
            FormMain.USMod.USConnectionState_CHB = 0;

            // In combined operation the head selection is always written to Channel_A's
            // parameters.
            Channel ParameterChannel;
            if (FormMain.bCO_Selected)
                ParameterChannel = FormMain.Channel_A;
            else
                ParameterChannel = ThisChannel;

            // Select channel:
            if (Globals.Current_Device_Type == Globals.DeviceType.Pulson &&
                FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA != USModule.USHeads.None &&
                FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB != USModule.USHeads.None)
            {
                // Priority order: on Pulson with heads on both outputs, output A wins whatever its
                // size. Otherwise the order is Large on A, Large on B, Small on A, then Small on
                // B. Example, not Pulson: Small on A and Large on B gives an active Large head
                // with Set_Active_Channel 1. With no head, Set_Active_Channel keeps its previous
                // value.
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA;
                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 0;
            }
            else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA == USModule.USHeads.Large)
            {
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.Large;
                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 0;
            }
            else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB == USModule.USHeads.Large)
            {
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.Large;
                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 1;
            }
            else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA == USModule.USHeads.Small)
            {
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.Small;
                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 0;
            }
            else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB == USModule.USHeads.Small)
            {
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.Small;
                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 1;
            }
            else
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.None;

            // bSet_Parameters is raised with the parameter channel's ID as an int whether or not a
            // head was found.
            FormMain.USMod.bSet_Parameters = Convert.ToInt32(ParameterChannel.ID);

            // Change parameters accordingly:
            ParameterChannel.FormTreatment.Change_HeadSize_Parameter();
            // bStart_Waiting is raised after the head-size parameter has been recalculated, so it
            // is requested only once the new selection is in place.
            FormMain.USMod.bStart_Waiting = true;
        }

        //*** Function that highlights the correct option in the US parameter window *****
        public byte SelectHeadSize(FormParams.ParameterStructure[] ParameterList, int ParameterIndex)
        {
            // Returns 0 when no connected head matches, 1 for the head on output A and 2 for
            // output B. Parameter value 1 matches a Large head and value 4 a Small head. Output A
            // is checked first, so if both outputs match, A wins. ParameterIndex must lie inside
            // ParameterList, otherwise the array access throws.
            byte HeadStatus;
            HeadStatus = 0;

            Channel ParameterChannel;
            if (FormMain.bCO_Selected)
                ParameterChannel = FormMain.Channel_A;
            else
                ParameterChannel = ThisChannel;

            if ((FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA == USModule.USHeads.Large && ParameterList[ParameterIndex].Value == 1) || 
               (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA == USModule.USHeads.Small && ParameterList[ParameterIndex].Value == 4))
            {
                HeadStatus = 1;
                // The parameter number is passed with 0 for output A (1 for output B below) and
                // true, and the active head is copied from that output.
                ParameterChannel.Update_HW_Module_Parameter(ParameterList[ParameterIndex].ParNr, 0, true);
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA;
            }
            else if ((FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB == USModule.USHeads.Large && ParameterList[ParameterIndex].Value == 1) ||
                    (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB == USModule.USHeads.Small && ParameterList[ParameterIndex].Value == 4))
            {
                HeadStatus = 2;
                ParameterChannel.Update_HW_Module_Parameter(ParameterList[ParameterIndex].ParNr, 1, true);
                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB;
            }

            return HeadStatus;
        }

        //*** Function that handles the connection state of US-Module *****
        public void Handle_USConnectionState(FormMain.Channel_ID US_Channel)
        {
            // Set active parameter channel according to CO settings:
            Channel ParameterChannel;
            // In combined operation the level is the CO ultrasound level, otherwise the channel
            // level. It is read once, so Set_Level calls below do not change the value tested
            // later in the same call.
            byte Level;

            if (FormMain.bCO_Selected)
            {
                ParameterChannel = FormMain.Channel_A;
                Level = ParameterChannel.CurrentLevel_CO_US;
            }
            else
            {
                ParameterChannel = ThisChannel;
                Level = ParameterChannel.CurrentLevel;
            }

            // Channel A:
            if (US_Channel == FormMain.Channel_ID.CH_A)
            {
                // State machine for output A. 1: head detected, back to 0. 2: head lost, goes to
                // 3. 3: in module state 8 or 4 it requests a stop and goes to 4, in state 1 it
                // goes straight to 5. 4: waits for module state 5, then goes to 5. 5: waits for
                // state 1, then hands over to output B's head if present and returns to 0. Any
                // other module state leaves the step pending for a later call.
                switch (FormMain.USMod.USConnectionState_CHA)
                {
                    case 1: // USHead detected
                        // At level 5 a newly detected head does not take over the active channel;
                        // only the CO menu and the save buttons are updated.
                        if (Level != 5)
                        {
                            ParameterChannel.CurrentUSParameters.Set_Active_Channel = 0;
                            FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA;
                            FormMain.USMod.bSet_Parameters = Convert.ToInt32(ParameterChannel.ID);
                        }

                        if (FormMain.bCO_Selected)
                            FormMain.Channel_A.FormTreatment.ShowUSParMenu();

                        FormMain.USMod.USConnectionState_CHA = 0;
                        FormMain.Channel_A.FormTreatment.IsSaveEnable();
                        FormMain.Channel_B.FormTreatment.IsSaveEnable();
                        break;

                    case 2: // USHead not detected while Level == 5
                        // The treatment is stopped only when the lost head is the active one
                        // (Set_Active_Channel 0) at level 5. The machine moves to 3 in either
                        // case.
                        if ((Level == 5) &&
                           (ParameterChannel.CurrentUSParameters.Set_Active_Channel == 0))
                        {
                            // Stop US immediately:
                            Set_Level(ParameterChannel, 4);
                            FormMain.EnableDisableListItems();

                            // Clearing the intensity and the matching knob keeps the five-call
                            // check in Handle_US_Events from requesting a restart right away.
                            ParameterChannel.CurrentUSParameters.Set_Intensity = 0;

                            if (Globals.Current_Device_Type == Globals.DeviceType.Pulson)
                            {
                                if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 0)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                                else if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 1)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                            }
                            else
                            {
                                // Combined operation turns its ultrasound with knob B.
                                if ((ParameterChannel.ID == FormMain.Channel_ID.CH_A) && !FormMain.bCO_Selected)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                                else
                                    FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                            }

                            FormMain.ShowHideStopIcon();
                        }
                        if (FormMain.bCO_Selected)
                            FormMain.Channel_A.FormTreatment.ShowUSParMenu();
                        // Moving to 3 even when nothing was stopped means the stop and restore
                        // steps still run on later calls.
                        FormMain.USMod.USConnectionState_CHA = 3;

                        FormMain.Channel_A.FormTreatment.IsSaveEnable();
                        FormMain.Channel_B.FormTreatment.IsSaveEnable();
                        break;

                    case 3: // US_StopNow
                        // The stop is requested only once, because the machine then moves on to 4
                        // and waits there for module state 5.
                        if ((FormMain.USMod.CurrentUSInfo.State == 8) || (FormMain.USMod.CurrentUSInfo.State == 4))
                        {
                            FormMain.USMod.bStop = true;
                            FormMain.USMod.USConnectionState_CHA = 4;
                        }
                        else if (FormMain.USMod.CurrentUSInfo.State == 1) // Stopped
                            FormMain.USMod.USConnectionState_CHA = 5;

                        break;

                    case 4: // US_SetInitParameters
                        if (FormMain.USMod.CurrentUSInfo.State == 5)
                        {
                            FormMain.USMod.bStart_Waiting = true;
                            FormMain.USMod.USConnectionState_CHA = 5;
                        }
                        break;

                    case 5: // US_Restored
                        if (FormMain.USMod.CurrentUSInfo.State == 1) // Stopped
                        {
                            // After restore, the head on the other output becomes active if there
                            // is one. For example, A is lost while B holds a Small head:
                            // Set_Active_Channel becomes 1, the active head becomes Small and
                            // parameters are resent.
                            if (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB != USModule.USHeads.None)
                            {
                                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 1;
                                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB;
                                FormMain.USMod.bSet_Parameters = Convert.ToInt32(ParameterChannel.ID);
                            }
                            else
                                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.None;

                            FormMain.USMod.USConnectionState_CHA = 0;
                        }
                        break;
                }
            }

            // Channel B:
            if (US_Channel == FormMain.Channel_ID.CH_B)
            {
                // Same machine as for output A with the outputs swapped: the lost-head stop
                // requires Set_Active_Channel 1, and the restore hands over to a head on output A.
                switch (FormMain.USMod.USConnectionState_CHB)
                {
                    case 1: // USHead detected
                        if (Level != 5)
                        {
                            ParameterChannel.CurrentUSParameters.Set_Active_Channel = 1;
                            FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHB;
                            FormMain.USMod.bSet_Parameters = Convert.ToInt32(ParameterChannel.ID);
                        }

                        if (FormMain.bCO_Selected)
                            FormMain.Channel_A.FormTreatment.ShowUSParMenu();

                        FormMain.USMod.USConnectionState_CHB = 0;

                        FormMain.Channel_A.FormTreatment.IsSaveEnable();
                        FormMain.Channel_B.FormTreatment.IsSaveEnable();
                        break;

                    case 2: // USHead not detected while Level == 5
                        // Unlike output A, this test requires B to be the active output before
                        // stopping.
                        if ((Level == 5) &&
                           (ParameterChannel.CurrentUSParameters.Set_Active_Channel == 1))
                        {
                            // Stop US immediately:
                            Set_Level(ParameterChannel, 4);
                            FormMain.EnableDisableListItems();

                            ParameterChannel.CurrentUSParameters.Set_Intensity = 0;
                            if (Globals.Current_Device_Type == Globals.DeviceType.Pulson)
                            {
                                if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 0)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                                else if (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 1)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                            }
                            else
                            {
                                // Combined operation turns its ultrasound with knob B.
                                if ((ParameterChannel.ID == FormMain.Channel_ID.CH_A) && !FormMain.bCO_Selected)
                                    FormMain.EncoderCheck.Force_EncoderValue_CHA(0);
                                else
                                    FormMain.EncoderCheck.Force_EncoderValue_CHB(0);
                            }

                            FormMain.ShowHideStopIcon();
                        }
                        if (FormMain.bCO_Selected)
                            FormMain.Channel_A.FormTreatment.ShowUSParMenu();
                        FormMain.USMod.USConnectionState_CHB = 3;

                        FormMain.Channel_A.FormTreatment.IsSaveEnable();
                        FormMain.Channel_B.FormTreatment.IsSaveEnable();
                        break;

                    case 3: // US_StopNow
                        if ((FormMain.USMod.CurrentUSInfo.State == 8) || (FormMain.USMod.CurrentUSInfo.State == 4))
                        {
                            FormMain.USMod.bStop = true;
                            FormMain.USMod.USConnectionState_CHB = 4;
                        }
                        else if (FormMain.USMod.CurrentUSInfo.State == 1) // Stopped
                            FormMain.USMod.USConnectionState_CHB = 5;
                        break;

                    case 4: // US_SetInitParameters
                        if (FormMain.USMod.CurrentUSInfo.State == 5)
                        {
                            FormMain.USMod.bStart_Waiting = true;
                            FormMain.USMod.USConnectionState_CHB = 5;
                        }
                        break;

                    case 5: // US_Restored
                        if (FormMain.USMod.CurrentUSInfo.State == 1) // Stopped
                        {
                            // When no head remains on output A, the active head is set to None and
                            // Set_Active_Channel keeps its value.
                            if (FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA != USModule.USHeads.None)
                            {
                                ParameterChannel.CurrentUSParameters.Set_Active_Channel = 0;
                                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = FormMain.USMod.CurrentUSInfo.Connected_USHead_CHA;
                                FormMain.USMod.bSet_Parameters = Convert.ToInt32(ParameterChannel.ID);
                            }
                            else
                                FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH = USModule.USHeads.None;

                            FormMain.USMod.USConnectionState_CHB = 0;
                        }
                        break;
                }
            }


            // Runs on every call whatever the step, so Handle_US_Events redraws on its next pass;
            // the current info is then stored as the previous info.
            FormMain.USMod.USInfoChanged = true;
            FormMain.USMod.PreviousUSInfo = FormMain.USMod.CurrentUSInfo;
        }

        //*** Function that sets level of treatment ***************
        private void Set_Level(Channel CH, byte Level_Value)
        {
            // In combined operation the US level is stored on its own, and CurrentLevel becomes 5
            // if either the ELT or the US CO level is 5, otherwise 4. For example, ELT 5 with US
            // set to 4 leaves CurrentLevel at 5. Outside combined operation the value is written
            // directly.
            if (FormMain.bCO_Selected)
            {
                CH.CurrentLevel_CO_US = Level_Value;
                if ((CH.CurrentLevel_CO_ELT == 5) || (CH.CurrentLevel_CO_US == 5))
                    CH.CurrentLevel = 5;
                else
                    CH.CurrentLevel = 4;
            }
            else
                CH.CurrentLevel = Level_Value;

            // Navigation buttons are refreshed on both paths, after CurrentLevel has its new
            // value.
            FormMain.Show_Hide_Navigation_Buttons();
        }
    }
}
