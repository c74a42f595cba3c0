/*
 * Drives the US module over a serial link by sending one-byte command codes, sometimes with data
 * bytes, and parsing the replies into public fields. Init_USMod creates the Communication object,
 * hooks the reply handler and queues an ID read. Handle_US_Communication then runs forever. On
 * each pass it sends the highest-priority pending request taken from the public flag fields, or a
 * status poll if none is pending. HandleReceivedMessage picks a reply by its first byte, stores
 * the decoded values and clears Wait_for_Ack, which is shared with the loop so that only one
 * request is outstanding at a time.
 */
using System;

namespace Zalvibex
{
    public class USModule
    {
        //US Commands

        private const int US_MOD_ADDRESS = 2;

        /// <summary>
        /// Each code is sent as byte 0 of a request, and the reply carries the same code in byte 0
        /// of Comm_rx_buffer, which the switch in HandleReceivedMessage uses to pick the parser.
        /// </summary>
        private const int US_SET_PARAMETERS = 1;
        private const int US_SET_INTENSITY_DUTY = 10;
        private const int US_SET_TIME = 4;
        private const int US_START_WAITING = 5;
        private const int US_START = 6;
        private const int US_PAUSE = 7;
        private const int US_STOP = 8;
        private const int US_END = 9;

        private const int US_WRITE_HARDWARECODE = 67;

        /// <summary>
        /// Read codes; replies with these codes are the only ones HandleReceivedMessage decodes,
        /// and any other code falls to its empty default.
        /// </summary>
        private const int US_READ_ID = 128;
        private const int US_READ_SOFTWARE_VERSION = 97;
        private const int US_READ_PARAMETERS = 129;
        private const int US_READ_PCB_CODES = 130;
        private const int US_READ_USTH_MEMORY = 131;
        private const int US_READ_STATUS = 160;
        private const int US_READ_ERROR = 161;

        /// <summary>
        /// Channel ids; the bSet_* request fields use the same values, 0 for channel A and 1 for
        /// channel B.
        /// </summary>
        public const byte CHANNEL_A = 0;
        public const byte CHANNEL_B = 1;
 
        // Variables 
        // ---------------------------
        public bool US_Detected = false;

        /// <summary>
        /// Set by Init_USMod; the loop reads Channel_A or Channel_B CurrentUSParameters from it at
        /// the moment a set request is sent.
        /// </summary>
        FormMain FormMain = null;

        /// <summary>
        /// Built from the software version reply as two decimal parts joined by a dot.
        /// </summary>
        public string US_SW_Version;

        /// <summary>
        /// These three are filled from the PCB codes reply as 8, 4 and 8 characters. HW_Code keeps
        /// "XXXX" until then, and Write_PCB_Codes sends its first four characters, so it must hold
        /// at least four.
        /// </summary>
        public string SN_Number;
        public string HW_Code = "XXXX";
        public string MFG_Date;

        // US communication variables
        private Communication USCommunication = null;

        /// <summary>
        /// One-shot request flags: a caller sets one to true, and the loop clears it just before
        /// sending the matching command, so setting it twice before it is sent still sends it once.
        /// </summary>
        public bool bStart_Waiting = false;
        public bool bStart = false;
        public bool bPause = false;
        public bool bStop = false;
        public bool bEnd = false;


        /// <summary>
        /// bReadPCBCodes and bRead_PCB_Codes both lead to Read_PCB_Codes, but they sit at different
        /// priorities in the loop.
        /// </summary>
        public bool bRead_ID = false;
        public bool bReadSWVersion = false;
        public bool bReadPCBCodes = false;
        public bool bRead_Parameters = false;
        public bool bRead_PCB_Codes = false;
        public bool bRead_USTH_Mem = false;
        public bool bRead_Status = false;

        public bool bWritePCBCodes = false;

        /// <summary>
        /// Channel-targeted requests: -1 means nothing pending, 0 sends channel A parameters and 1
        /// sends channel B parameters. Any other value matches no branch and is left as it is.
        /// </summary>
        public int bSet_Parameters = -1;
        public int bSet_Intensity_Duty = -1;
        public int bSet_Time = -1;
        public int bSet_US_Timer_BC = -1;

        /// <summary>
        /// Values decoded from the USTH memory reply; each is a 16-bit big-endian value except the
        /// offsets, which are single bytes.
        /// </summary>
        int ERA_1MHz = 0;
        int US_Freq_1MHz = 0;
        int Contact_threshold_1MHz = 0;
        int Power_Constant_1MHz = 0;
        int Offset_1_MHz = 0;

        int ERA_3MHZ = 0;
        int US_Freq_3MHZ = 0;
        int Contact_threshold_3MHz = 0;
        int Power_Constant_3MHz = 0;
        int Offset_3_MHz = 0;

        /// <summary>
        /// Taken from bytes 2 and 3 of an error reply.
        /// </summary>
        int Current_Error = 0;
        int Last_received_command = 0;

        /// <summary>
        /// Head codes from the two nibbles of status byte 3; 0, 1 and 2 map to the USHeads members
        /// in order.
        /// </summary>
        int USHead_Info_CHA = 0;
        int USHead_Info_CHB = 0;


        public enum USHeads
        {
            None,
            Small,
            Large
        }

        /// <summary>
        /// Snapshot of the decoded status. Only the status reply writes State, ContactLevel,
        /// TreatmentTimeHandling, TreatmentTime, US_Power and the two per-channel head fields.
        /// </summary>
        public struct USInfo
        {
            public byte State;
            public byte ContactLevel;
            public USHeads Connected_USHead_CHA;
            public USHeads Connected_USHead_CHB;
            public USHeads Connected_USHead_Active_CH;
            public bool TreatmentTimeHandling;
            public int TreatmentTime;
            public byte US_Power;
            public byte Frequency;
            public byte Duty_Cycle;
            public byte Intensity;
        }

        /// <summary>
        /// CurrentUSInfo is updated by each status reply, and PreviousUSInfo then receives a copy
        /// of it. Since USInfo is a struct, the assignment copies the values, and the next reply is
        /// compared against that copy.
        /// </summary>
        public USInfo CurrentUSInfo;
        public USInfo PreviousUSInfo;

        /// <summary>
        /// This class only ever sets this to true, so the code that reads it has to reset it.
        /// </summary>
        public bool USInfoChanged = false;

        // Functions

        public byte USConnectionState_CHA = 0;
        /// <summary>
        /// Set to 1 when a channel's head goes from None to present and to 2 when it goes from
        /// present to None. This class never resets them. Both start at None, so a head already
        /// fitted at the first valid status gives 1.
        /// </summary>
        public byte USConnectionState_CHB = 0;

        /// <summary>
        /// Must run before Handle_US_Communication, which uses USCommunication and FormMain without
        /// null checks. It passes the module address twice plus 19200 to Communication.
        /// </summary>
        public void Init_USMod(FormMain FormMain)
        {
            this.FormMain = FormMain;

            USCommunication = new Communication(US_MOD_ADDRESS, US_MOD_ADDRESS, 19200);

            // Each valid reply runs HandleReceivedMessage, which releases the loop by clearing
            // Wait_for_Ack.
            USCommunication.ValidMessageReceivedEvent += new EventHandler<EventArgs>(HandleReceivedMessage);

            Wait_for_Ack = false;

            // The ID read goes out first. A reply whose byte 2 is 2 then queues the version and
            // PCB code reads, so those follow only once the module has answered.
            bRead_ID = true;

        }


        /// <summary>
        /// Set just before each request is sent; cleared either by a reply or by the loop's else
        /// branch.
        /// </summary>
        private bool Wait_for_Ack = false;

        /// <summary>
        /// Never returns and sleeps between passes, so it blocks whatever thread calls it. Each
        /// pass sends at most one request.
        /// </summary>
        public void Handle_US_Communication()
        {
            while (true)
            {
                if (!Wait_for_Ack && USCommunication.Write_Routine_Ready) // Send read/write request only if does not wait ack and serial is ready to send bytes.
                {
                    // The order of this chain sets the priority. For example, if bStart and bStop
                    // are both set, Start goes out on one pass and Stop on a later pass once the
                    // wait has been cleared.
                    if (bRead_ID)
                    {
                        bRead_ID = false;
                        Wait_for_Ack = true;
                        Read_Id();
                    }
                    else if (bReadSWVersion)
                    {
                        bReadSWVersion = false;
                        Wait_for_Ack = true;
                        Read_Software_Version();
                    }
                    else if (bReadPCBCodes)
                    {
                        bReadPCBCodes = false;
                        Wait_for_Ack = true;
                        Read_PCB_Codes();
                    }
                    else if (bSet_Parameters == 0)
                    {
                        bSet_Parameters = -1;
                        Wait_for_Ack = true;
                        Set_Parameters(FormMain.Channel_A.CurrentUSParameters);
                    }
                    else if (bSet_Parameters == 1)
                    {
                        bSet_Parameters = -1;
                        Wait_for_Ack = true;
                        Set_Parameters(FormMain.Channel_B.CurrentUSParameters);
                    }
                    else if (bSet_Time == 0)
                    {
                        bSet_Time = -1;
                        Wait_for_Ack = true;
                        Set_Time(FormMain.Channel_A.CurrentUSParameters);
                    }
                    else if (bSet_Time == 1)
                    {
                        bSet_Time = -1;
                        Wait_for_Ack = true;
                        Set_Time(FormMain.Channel_B.CurrentUSParameters);
                    }
                    else if (bSet_US_Timer_BC == 0)
                    {
                        bSet_US_Timer_BC = -1;
                        Wait_for_Ack = true;
                        Set_US_Timer_BC(FormMain.Channel_A.CurrentUSParameters);
                    }
                    else if (bSet_US_Timer_BC == 1)
                    {
                        bSet_US_Timer_BC = -1;
                        Wait_for_Ack = true;
                        Set_US_Timer_BC(FormMain.Channel_B.CurrentUSParameters);
                    }
                    else if (bSet_Intensity_Duty == 0)
                    {
                        bSet_Intensity_Duty = -1;
                        Wait_for_Ack = true;
                        Set_Intensity_DutyCycle(FormMain.Channel_A.CurrentUSParameters);
                    }
                    else if (bSet_Intensity_Duty == 1)
                    {
                        bSet_Intensity_Duty = -1;
                        Wait_for_Ack = true;
                        Set_Intensity_DutyCycle(FormMain.Channel_B.CurrentUSParameters);
                    }
                    else if (bStart)
                    {
                        bStart = false;
                        Wait_for_Ack = true;
                        Start();
                    }
                    else if (bPause)
                    {
                        bPause = false;
                        Wait_for_Ack = true;
                        Pause();
                    }
                    else if (bStop)
                    {
                        bStop = false;
                        Wait_for_Ack = true;
                        Stop();
                    }
                    else if (bEnd)
                    {
                        bEnd = false;
                        Wait_for_Ack = true;
                        End();

                    }
                    else if (bStart_Waiting)
                    {
                        bStart_Waiting = false;
                        Wait_for_Ack = true;
                        Start_Waiting();
                    }
                    else if (bRead_Parameters)
                    {
                        bRead_Parameters = false;
                        Wait_for_Ack = true;
                        Read_Parameters();
                    }
                    else if (bRead_PCB_Codes)
                    {
                        bRead_PCB_Codes = false;
                        Wait_for_Ack = true;
                        Read_PCB_Codes();

                    }
                    else if (bWritePCBCodes)
                    {
                        bWritePCBCodes = false;

                        Wait_for_Ack = true;
                        Write_PCB_Codes();
                    }
                    else if (bRead_USTH_Mem)
                    {
                        bRead_USTH_Mem = false;
                        Wait_for_Ack = true;
                        Read_USTH_Memory();
                    }
                    else
                    {
                        Wait_for_Ack = true;
                        Read_Status();

                    }

                }
                else
                {
                    // Also runs when the writer is busy. A wait that gets no reply is dropped on
                    // the next pass, so a missing reply holds off new requests for only one sleep.
                    Wait_for_Ack = false;
                }

                // Caps the loop at about ten passes a second. Together with the else branch, this
                // sets the effective reply timeout.
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Byte 0 of Comm_rx_buffer is the reply's command code, and payload fields start at byte
        /// 2. Byte 1 is not read in any case.
        /// </summary>
        public void HandleReceivedMessage(object sender, EventArgs e)
        {
            Wait_for_Ack = false;

            byte Received_command = USCommunication.Comm_rx_buffer[0];


            switch (Received_command)
            {
                case US_READ_ID:
                    {
                        // Check module type
                        if (USCommunication.Comm_rx_buffer[2] == 2)
                        {
                            US_Detected = true;
                            bReadPCBCodes = true;
                            bReadSWVersion = true;
                        }
                        // else message not valid.
                    } break;
                case US_READ_SOFTWARE_VERSION:
                    {
                        // Each byte is written as a decimal number, and byte 4 is skipped. For
                        // example, bytes 1, 2, x, 3, 4 give "12.34", and a byte of 10 adds two
                        // digits.
                        US_SW_Version = USCommunication.Comm_rx_buffer[2].ToString()
                        + USCommunication.Comm_rx_buffer[3].ToString()
                        + "." + USCommunication.Comm_rx_buffer[5].ToString()
                        + USCommunication.Comm_rx_buffer[6].ToString();


                    } break;

                case US_READ_PARAMETERS:
                    {
                        // This reply is not parsed. It only copies the current status snapshot
                        // into PreviousUSInfo.
                        PreviousUSInfo = CurrentUSInfo;
                    } break;

                case US_READ_PCB_CODES:
                    {
                        // Each byte becomes the character with the same code. Bytes 2–9 form
                        // SN_Number, 11–14 form HW_Code and 16–23 form MFG_Date, while bytes 10
                        // and 15 are skipped.
                        SN_Number = (Convert.ToChar(USCommunication.Comm_rx_buffer[2]).ToString()
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[3]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[4]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[5]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[6]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[7]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[8]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[9]).ToString());

                        HW_Code = ( Convert.ToChar(USCommunication.Comm_rx_buffer[11]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[12]).ToString() 
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[13]).ToString()
                                + Convert.ToChar(USCommunication.Comm_rx_buffer[14]).ToString());
                        MFG_Date = (Convert.ToChar(USCommunication.Comm_rx_buffer[16]).ToString() 
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[17]).ToString()
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[18]).ToString() 
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[19]).ToString()
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[20]).ToString() 
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[21]).ToString()
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[22]).ToString() 
                                  + Convert.ToChar(USCommunication.Comm_rx_buffer[23]).ToString());


                    } break;

                case US_READ_USTH_MEMORY:
                    {
                        // High byte first: for example, bytes 0x01 and 0x2C give 1*256+44 = 300.
                        // The 1 MHz fields occupy bytes 2–10 and the 3 MHz fields occupy bytes
                        // 11–19.
                        ERA_1MHz = (USCommunication.Comm_rx_buffer[2] * 256 + USCommunication.Comm_rx_buffer[3]);
                        US_Freq_1MHz = (USCommunication.Comm_rx_buffer[4] * 256 + USCommunication.Comm_rx_buffer[5]);
                        Contact_threshold_1MHz = (USCommunication.Comm_rx_buffer[6] * 256 + USCommunication.Comm_rx_buffer[7]);
                        Power_Constant_1MHz = (USCommunication.Comm_rx_buffer[8] * 256 + USCommunication.Comm_rx_buffer[9]);
                        Offset_1_MHz = (USCommunication.Comm_rx_buffer[10]);

                        ERA_3MHZ = (USCommunication.Comm_rx_buffer[11] * 256 + USCommunication.Comm_rx_buffer[12]);
                        US_Freq_3MHZ = (USCommunication.Comm_rx_buffer[13] * 256 + USCommunication.Comm_rx_buffer[14]);
                        Contact_threshold_3MHz = (USCommunication.Comm_rx_buffer[15] * 256 + USCommunication.Comm_rx_buffer[16]);
                        Power_Constant_3MHz = (USCommunication.Comm_rx_buffer[17] * 256 + USCommunication.Comm_rx_buffer[18]);
                        Offset_3_MHz = (USCommunication.Comm_rx_buffer[19]);

                    } break;

                case US_READ_STATUS:
                    {
                        // State is stored before the head check below, so it is kept even when the
                        // rest of the reply is rejected. For example, byte 3 = 0x21 gives channel
                        // A code 2 (Large) and channel B code 1 (Small).
                        CurrentUSInfo.State = USCommunication.Comm_rx_buffer[2];
                        USHead_Info_CHA = (USCommunication.Comm_rx_buffer[3] >>4) &0x0F; //1111 0000
                        USHead_Info_CHB = USCommunication.Comm_rx_buffer[3] & 0x0F; // 0000 1111

                        // If either nibble is above 2, the reply is treated as invalid: contact,
                        // time, power and head fields stay as they were, but the snapshot copy at
                        // the end still runs.
                        if(USHead_Info_CHA <= 2 && USHead_Info_CHB <= 2) // Check command data.
                        {
                            // ContactLevel counts consecutive valid replies in state 2 and stops
                            // at 4; any other state resets it to 0. For example, three such
                            // replies in a row give 3.
                            if (CurrentUSInfo.State == 2)
                            {
                                if (CurrentUSInfo.ContactLevel < 4) { CurrentUSInfo.ContactLevel++; }
                            }
                            else
                            {
                                CurrentUSInfo.ContactLevel = 0;
                            }
                            // Byte 4 is true when nonzero, bytes 5–6 hold the big-endian time and
                            // byte 8 holds the power; byte 7 is not read.
                            CurrentUSInfo.TreatmentTimeHandling = Convert.ToBoolean(USCommunication.Comm_rx_buffer[4]);
                            CurrentUSInfo.TreatmentTime = USCommunication.Comm_rx_buffer[5] * 256 + USCommunication.Comm_rx_buffer[6];
                            CurrentUSInfo.US_Power = USCommunication.Comm_rx_buffer[8];

                            // Update information variable, if some information changed.
                            if (PreviousUSInfo.TreatmentTime != CurrentUSInfo.TreatmentTime ||
                            PreviousUSInfo.State != CurrentUSInfo.State ||
                            PreviousUSInfo.ContactLevel != CurrentUSInfo.ContactLevel ||
                            PreviousUSInfo.US_Power != CurrentUSInfo.US_Power)
                            {
                                USInfoChanged = true;
                            }


                            if (USHead_Info_CHA == 0)
                            {
                                CurrentUSInfo.Connected_USHead_CHA = USHeads.None;
                            }
                            else if (USHead_Info_CHA == 1)
                            {
                                CurrentUSInfo.Connected_USHead_CHA = USHeads.Small;
                            }
                            else if (USHead_Info_CHA == 2)
                            {
                                CurrentUSInfo.Connected_USHead_CHA = USHeads.Large;
                            }

                            if (USHead_Info_CHB == 0)
                            {
                                CurrentUSInfo.Connected_USHead_CHB = USHeads.None;
                            }
                            else if (USHead_Info_CHB == 1)
                            {
                                CurrentUSInfo.Connected_USHead_CHB = USHeads.Small;
                            }
                            else if (USHead_Info_CHB == 2)
                            {
                                CurrentUSInfo.Connected_USHead_CHB = USHeads.Large;
                            }

                            // These transitions depend on PreviousUSInfo still holding the
                            // previous status, which the copy below guarantees.
                            if ((PreviousUSInfo.Connected_USHead_CHA == USHeads.None) && (CurrentUSInfo.Connected_USHead_CHA != USHeads.None))
                            {
                                USConnectionState_CHA = 1;

                            }
                            if ((PreviousUSInfo.Connected_USHead_CHB == USHeads.None) && (CurrentUSInfo.Connected_USHead_CHB != USHeads.None))
                            {
                                USConnectionState_CHB = 1;

                            }

                            if ((PreviousUSInfo.Connected_USHead_CHA != USHeads.None) && (CurrentUSInfo.Connected_USHead_CHA == USHeads.None))
                            {
                                USConnectionState_CHA = 2;

                            }
                            if ((PreviousUSInfo.Connected_USHead_CHB != USHeads.None) && (CurrentUSInfo.Connected_USHead_CHB == USHeads.None))
                            {
                                USConnectionState_CHB = 2;
                            }
                        }

                        // Runs for every status reply, including rejected ones, so the next
                        // comparison is against this reply.
                        PreviousUSInfo = CurrentUSInfo;
                    } break;

                case US_READ_ERROR:
                    {
                        Current_Error = 	USCommunication.Comm_rx_buffer[2];
                        Last_received_command = 	USCommunication.Comm_rx_buffer[3];
                    } break;
                default:
                    {
                    } break;
            }
        }


        /// <summary>
        /// Frame: code, active channel, frequency, duty cycle. The second argument to WriteCommand
        /// is the number of bytes after the code, which is 3 here and 0 for the one-byte commands.
        /// </summary>
        private void Set_Parameters(Channel.USParameters SendUSParameters)
        {
            byte[] command = new byte[4];

            command[0] = US_SET_PARAMETERS;
            command[1] = SendUSParameters.Set_Active_Channel;
            command[2] = SendUSParameters.Set_Frequency;
            command[3] = SendUSParameters.Set_Duty_Cycle;

            USCommunication.WriteCommand(command, (command.Length - 1));

        }

        /// <summary>
        /// Frame: code, intensity, duty cycle.
        /// </summary>
        private void Set_Intensity_DutyCycle(Channel.USParameters SendUSParameters)
        {
            byte[] command = new byte[3];

            command[0] = US_SET_INTENSITY_DUTY;
            command[1] = SendUSParameters.Set_Intensity;
            command[2] = SendUSParameters.Set_Duty_Cycle;

            USCommunication.WriteCommand(command, (command.Length - 1));

        }

        /// <summary>
        /// Byte 1 is the inverse of the Stop_US_Timer setting of the first parameter set. The time
        /// is sent high byte then low, so only its low 16 bits travel; for example, 300 becomes
        /// 0x01, 0x2C.
        /// </summary>
        private void Set_Time(Channel.USParameters SendUSParameters)
        {
            byte[] command = new byte[4];

            command[0] = US_SET_TIME;
            command[1] = Convert.ToByte(!XmlData.SoftwareParams.Par[0].Stop_US_Timer); // True if timer is stopped, else US module timer counts down.

            command[2] = (byte)(SendUSParameters.Set_TreatmentTime >> 8);
            command[3] = (byte)SendUSParameters.Set_TreatmentTime;

            USCommunication.WriteCommand(command, (command.Length - 1));
        }

        /// <summary>
        /// Uses the same code as Set_Time, but it sends back the treatment time from the last
        /// status reply rather than the channel's set value. Its parameter is not read.
        /// </summary>
        private void Set_US_Timer_BC(Channel.USParameters SendUSParameters)
        {
            byte[] command = new byte[4];

            command[0] = US_SET_TIME;
            command[1] = Convert.ToByte(!XmlData.SoftwareParams.Par[0].Stop_US_Timer); // True if timer is stopped, else US module timer counts down.

            command[2] = (byte)(CurrentUSInfo.TreatmentTime >> 8);
            command[3] = (byte)CurrentUSInfo.TreatmentTime;

            USCommunication.WriteCommand(command, (command.Length - 1));
        }

        /// <summary>
        /// Start_Waiting, Start, Pause, Stop and End each send only their code byte.
        /// </summary>
        private void Start_Waiting()
        {
            byte[] command = new byte[1];
            command[0] = US_START_WAITING;

            USCommunication.WriteCommand(command, 0);
        }

        private void Start()
        {
            byte[] command = new byte[1];
            command[0] = US_START;

            USCommunication.WriteCommand(command, 0);
        }

        private void Pause()
        {
            byte[] command = new byte[1];
            command[0] = US_PAUSE;

            USCommunication.WriteCommand(command, 0);
        }

        private void Stop()
        {
            byte[] command = new byte[1];
            command[0] = US_STOP;

            USCommunication.WriteCommand(command, 0);
        }

        private void End()
        {
            byte[] command = new byte[1];
            command[0] = US_END;

            USCommunication.WriteCommand(command, 0);

        }

        // Read---------------

        public void Read_Id()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_ID;

            USCommunication.WriteCommand(command, 0);
        }

        private void Read_Software_Version()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_SOFTWARE_VERSION;

            USCommunication.WriteCommand(command, 0);
        }

        private void Read_PCB_Codes()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_PCB_CODES;

            USCommunication.WriteCommand(command, 0);
        }

        /// <summary>
        /// Sends the first four HW_Code characters followed by a zero byte. A shorter HW_Code
        /// throws IndexOutOfRangeException, and a character above 255 makes Convert.ToByte throw
        /// OverflowException.
        /// </summary>
        private void Write_PCB_Codes()
        {
            byte[] command = new byte[6];
            command[0] = US_WRITE_HARDWARECODE;
            command[1] = Convert.ToByte(HW_Code[0]);
            command[2] = Convert.ToByte(HW_Code[1]);
            command[3] = Convert.ToByte(HW_Code[2]);
            command[4] = Convert.ToByte(HW_Code[3]);
            command[5] = 0;

            USCommunication.WriteCommand(command, (command.Length - 1));
        }

        /// <summary>
        /// Its reply only refreshes PreviousUSInfo.
        /// </summary>
        private void Read_Parameters()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_PARAMETERS;

            USCommunication.WriteCommand(command, 0);
        }
        
        /// <summary>
        /// Its reply fills the 1 MHz and 3 MHz calibration fields.
        /// </summary>
        private void Read_USTH_Memory()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_USTH_MEMORY;

            USCommunication.WriteCommand(command, 0);
        }

        /// <summary>
        /// Sent whenever no other request is pending; its reply drives CurrentUSInfo, USInfoChanged
        /// and the connection states.
        /// </summary>
        private void Read_Status()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_STATUS;

            USCommunication.WriteCommand(command, 0);
        }

        /// <summary>
        /// Its reply sets Current_Error and Last_received_command.
        /// </summary>
        private void Read_Error()
        {
            byte[] command = new byte[1];
            command[0] = US_READ_ERROR;

            USCommunication.WriteCommand(command, 0);
        }
        
    }
}
