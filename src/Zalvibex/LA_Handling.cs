/*
 * Reacts, for one channel, to what the shared laser module reports. Handle_LA_Events uses the
 * module's state to move the channel between levels 4 and 5. It also feeds pending rotary encoder
 * values into the channel intensity and redraws the treatment views when the module flags changed
 * data. While the connection state is nonzero, it advances that state through
 * Handle_LasConnectionState. That method steps through states 1, 2 and 3. State 1 checks the
 * connected probe, state 2 derives Set_E from treatment time and average power, and state 3
 * redraws the title and returns to 0. Change flags on the module and the encoder are cleared after
 * use, so each change is handled once.
 */
using System;
using Zalvibex.Datafiles;


namespace Zalvibex
{
	public class LA_Handling
	{
		#region Class Members

		// Class Variables
		private Channel ThisChannel;
		private FormMain FormMain;

		/// <summary>
		/// Set on the channel's Handle_LA in state 1 when the probe type parameter wants one probe
		/// kind but another or none is connected; both flags are cleared once a matching probe is
		/// found.
		/// </summary>
		public bool WrongProbe_Mono;
		public bool WrongProbe_Quad;

		#endregion
        
		public LA_Handling(Channel ThisChannel, FormMain FormMain)
		{
			this.ThisChannel = ThisChannel;
			this.FormMain = FormMain;
		}

		public void Handle_LA_Events()
		{
			byte new_state = this.FormMain.LASMod.CurrentLasInfo.State;

			switch (new_state)
			{
				// State 2 promotes a channel from level 4 to 5 and refreshes the level drawing,
				// parameter template, list items and navigation buttons; other levels are left
				// unchanged.
				case 2:
					if (ThisChannel.CurrentLevel == 4)
					{
						ThisChannel.CurrentLevel = 5;							
						ThisChannel.FormTreatment.DrawLevel_1();
                        ThisChannel.FormTreatment.ParamsTemplate.Refresh();
						this.FormMain.EnableDisableListItems();	
						this.FormMain.Show_Hide_Navigation_Buttons();
					}
					break;

				case 0:
				case 1:
				case 3:
				case 4:
					
					// States 0, 1, 3 and 4 demote level 5 back to 4 with the same redraws; if the
					// module reports zero treatment time at that moment, the end-of-treatment
					// handler runs for this channel.
					if (ThisChannel.CurrentLevel == 5)
					{
						ThisChannel.CurrentLevel = 4;
						ThisChannel.FormTreatment.DrawLevel_1();
                        ThisChannel.FormTreatment.ParamsTemplate.Refresh();
						this.FormMain.EnableDisableListItems();	
						this.FormMain.Show_Hide_Navigation_Buttons();
                        
						if (this.FormMain.LASMod.CurrentLasInfo.TreatmentTime == 0)
						{
							this.FormMain.Handle_EOT(ThisChannel);
						}				
					}
					
					break;

				default:
					break;
			}

			// Channel A reads the A encoder pair and every other channel ID reads the B pair; the
			// changed flag is reset so one rotary move updates intensity once.
			if (ThisChannel.ID == FormMain.Channel_ID.CH_A)
			{
				if (this.FormMain.EncoderCheck.RotaryValueChangedA)
				{
					ThisChannel.Update_Intensity(this.FormMain.EncoderCheck.RotaryValueA);
					this.FormMain.EncoderCheck.RotaryValueChangedA = false;
				}
			}
			else
			{
				if (this.FormMain.EncoderCheck.RotaryValueChangedB)
				{
					ThisChannel.Update_Intensity(this.FormMain.EncoderCheck.RotaryValueB);
					this.FormMain.EncoderCheck.RotaryValueChangedB = false;
				}
			}

			// update OPData
			
			if (this.FormMain.LASMod.LasInfoChanged)
			{
				ThisChannel.FormTreatment.DrawLevel_1();
                ThisChannel.FormTreatment.ParamsTemplate.Refresh();
				this.FormMain.LASMod.LasInfoChanged = false;
			}
		

			// handle connection state	

			if (this.FormMain.LASMod.LasConnectionState != 0) Handle_LasConnectionState();

			// Find out if the laser is connected to an RF and has a Laser Probe.

			if (this.FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.None)
			{

                // With no probe connected, save availability is re-evaluated on every call.
                ThisChannel.FormTreatment.IsSaveEnable();

			}
			// regenerate TextboxData
			ThisChannel.FormTreatment.GenerateOutputWindowData();
		}

		public void Handle_LasConnectionState() 
		{
			byte newConnectionState= this.FormMain.LASMod.LasConnectionState;
			LASModule.LaserProbes probe = this.FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe;
			switch (newConnectionState)
			{
				case 1:

					#region STATE_CNST_ProbeChanged

					// Programs 32 and 46 are swapped for each other to suit the probe: 32 becomes
					// 46 for a Quad and 46 becomes 32 for a Mono, reloading the parameter list.
					// Either way the sequence moves on to state 2 and the hardware module is
					// initialised.
					if (ThisChannel.SelectedProgramNumber == 32)
					{
							if (probe == LASModule.LaserProbes.Quad)
							{
								ThisChannel.SelectedProgramNumber = 46;
								ThisChannel.FormTreatment.GetParameterList();								
							}

						this.FormMain.LASMod.LasConnectionState = 2;
						ThisChannel.FormTreatment.LaserProbeEnabled = true;
						ThisChannel.FormTreatment.LaserKeyWindow.CorrectLaserConnected = !(this.FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.None);
						ThisChannel.Init_HW_Module();
					}
					else 
						if (ThisChannel.SelectedProgramNumber == 46)
					{
						if (probe == LASModule.LaserProbes.Mono)
						{
							ThisChannel.SelectedProgramNumber = 32;
							ThisChannel.FormTreatment.GetParameterList();								
						}

						this.FormMain.LASMod.LasConnectionState = 2;
						ThisChannel.FormTreatment.LaserProbeEnabled = true;		
						ThisChannel.FormTreatment.LaserKeyWindow.CorrectLaserConnected = !(this.FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.None);
						ThisChannel.Init_HW_Module();
					}
					else 
					{
						// For other programs the ProbeType parameter decides: value 5 expects a
						// Mono probe, 6 a Quad.
						if (probe == LASModule.LaserProbes.None|| //if probe is disconnected or a wrong probe is connected for this integral
							(ThisChannel.FormTreatment.NormalParameterList [GetProbeTypeIndex()].Value == 5 && probe == LASModule.LaserProbes.Quad) || 
							(ThisChannel.FormTreatment.NormalParameterList [GetProbeTypeIndex()].Value == 6 && probe == LASModule.LaserProbes.Mono) )
						{
							//if probe type is 5 and the ProbeType param ID is 115
							if (ThisChannel.FormTreatment.NormalParameterList [GetProbeTypeIndex()].Value == 5)
							{
								if (probe == LASModule.LaserProbes.Quad ||probe == LASModule.LaserProbes.None)
								{
									ThisChannel.Handle_LA.WrongProbe_Mono = true;								
								}
							}
							if (ThisChannel.FormTreatment.NormalParameterList [GetProbeTypeIndex()].Value == 6)
							{
								if (probe == LASModule.LaserProbes.Mono ||probe == LASModule.LaserProbes.None)
								{
									ThisChannel.Handle_LA.WrongProbe_Quad = true;
								}
							}

							// A mismatch ends the sequence at state 0, zeroes Set_E, records this
							// channel's numeric ID in bSet_Parameters and disables the probe in
							// the treatment form.
							this.FormMain.LASMod.LasConnectionState = 0;
							ThisChannel.CurrentLASParameters.Set_E = 0;
							this.FormMain.LASMod.bSet_Parameters = System.Convert.ToInt32(ThisChannel.ID);
							ThisChannel.FormTreatment.LaserProbeEnabled = false;
							ThisChannel.FormTreatment.LaserKeyWindow.CorrectLaserConnected = false;
						}
						else
						{
							// A matching probe continues to state 2 just like the paired programs.
							ThisChannel.Handle_LA.WrongProbe_Mono = false;
							ThisChannel.Handle_LA.WrongProbe_Quad = false;
							this.FormMain.LASMod.LasConnectionState = 2;
							ThisChannel.FormTreatment.LaserProbeEnabled = true;
							ThisChannel.FormTreatment.LaserKeyWindow.CorrectLaserConnected = true;
							ThisChannel.Init_HW_Module();
						}
               
						ThisChannel.FormTreatment.IsSaveEnable();  
					}

					// Save availability is re-checked on both channels, not only this one, after
					// any probe check.
					ThisChannel.FormTreatment.LaserKeyWindow.DrawFormElements();
					this.FormMain.Channel_A.FormTreatment.IsSaveEnable();
					this.FormMain.Channel_B.FormTreatment.IsSaveEnable();

					#endregion STATE_CNST_ProbeChanged

					break;

				case 2:
					// Waits for nonzero average power, which also keeps the division below from
					// dividing by zero. Example: treatment time 10 and power 3 give Set_E 30, and
					// 30 / 3 forces the rotary value to 10.
					if (this.FormMain.LASMod.CurrentLasInfo.Average_Power != 0)
					{
						ThisChannel.CurrentLASParameters.Set_E = 
							ThisChannel.FormTreatment.NormalParameterList[ThisChannel.FormTreatment.GetTreatmentTimeIndex()].Value * 
							this.FormMain.LASMod.CurrentLasInfo.Average_Power;

						this.FormMain.Force_RotaryValue((int)(ThisChannel.CurrentLASParameters.Set_E / this.FormMain.LASMod.CurrentLasInfo.Average_Power), ThisChannel.ID);
						this.FormMain.LASMod.bSet_Parameters = System.Convert.ToInt32(ThisChannel.ID);

						this.FormMain.LASMod.LasConnectionState = 3;
					}
					break;

				// State 3 completes only while the channels menu shows with this channel selected;
				// otherwise it stays pending and is retried on later calls.
				case 3:
					if ((FormMain.Current_ChannelIndependent_Menu == FormMain.Channel_Independent_Menu.Channels) &&
						(FormMain.SelectedChannel.ID == ThisChannel.ID))
					{
                        // The program is looked up in the standard, then the custom, then the
                        // shared tables; the title comes from the Ther value of the selected
                        // sequence.
                        Programs.ProgramRow _dr = XmlData.XMLPrograms.Program.FindByID(ThisChannel.SelectedProgramNumber);

                        if (null == _dr)
                            _dr = XmlData.XMLCustomPrograms.Program.FindByID(ThisChannel.SelectedProgramNumber);
                        if (null == _dr)
                            _dr = XmlData.XMLSharedPrograms.Program.FindByID(ThisChannel.SelectedProgramNumber);

                        this.FormMain.DrawTitle(XmlData.Get_Ther_String(_dr.GetSequenceRows()[ThisChannel.SelectedSequenceNumber].Ther));
						this.FormMain.LASMod.LasConnectionState = 0;
					}
					break;
			}
		}

        /// <summary>
        /// Scans for the entry with ParNr 115, bounded by the count stored on entry 0; if several
        /// match, the last one wins, and -1 means none was found.
        /// </summary>
        private int GetProbeTypeIndex()
        {
            int index = -1;
            for (int i = 0; i < ThisChannel.FormTreatment.NormalParameterList[0].NrOfPars; i++)
            {
                if (ThisChannel.FormTreatment.NormalParameterList[i].ParNr == 115)
                {
                    index = i;
                }
            }
            return index;
        }
    }
}
