/*
 * Drives a laser module over a serial Communication link by polling. Init_LASMod opens the link
 * and queues an ID read. Handle_LA_Communication then loops forever: on each 200 ms pass with no
 * acknowledgement pending, it turns the first raised public request flag into a command frame.
 * Replies come in through ValidMessageReceivedEvent to HandleReceivedMessage. That handler clears
 * the pending state and decodes the big-endian payload, chosen by the reply's first byte, into
 * CurrentLasInfo and private fields. Status replies are compared with PreviousLasInfo to raise
 * LasInfoChanged and LasConnectionState, and to queue End when the probe goes away. Init_LASMod
 * must run before the loop, because the loop uses LaserCommunication.
 */
using System;

namespace Zalvibex
{
    public class LASModule
    {
        //commands
        //PC to slave
        private const int LAS_MOD_ADDRESS = 3;    //laser module com
        private const int LAS_SET_PARAMETERS = 1;
        private const int LAS_START_WAITING = 2;
        private const int LAS_END = 3;
        private const int LAS_RESET_ENERGY = 4;
        private const int LAS_DISABLE_LASER_BUTTON = 5;
        private const int LAS_ENABLE_LASER_BUTTON = 6;
        private const int LAS_WRITE_0_A = 7;
        private const int LAS_WRITE_N_B = 8;
        private const int LAS_WRITE_CAL_DATE = 9;

        

        /// <summary>
        /// Each reply starts with the code of the read it answers, and HandleReceivedMessage
        /// switches on that byte; payload fields begin at byte 2. A reply whose first byte matches
        /// none of these codes still clears Wait_for_Ack but changes nothing else.
        /// </summary>
        private const int LAS_READ_ID = 0x80;
        private const int LAS_READ_PARAMETERS = 0x81;
        private const int LAS_READ_PROBE_FREQ = 0x82;
        private const int LAS_READ_0_A = 0x83;
        private const int LAS_READ_N_B = 0x84;
        private const int LAS_READ_CAL_DATE = 0x85;
        private const int LAS_READ_SOFT_VER = 0x86;
        private const int LAS_READ_STATUS = 0xA0;
        private const int LAS_READ_ERROR = 0xA1;


        /// <summary>
        /// Write_CAL_DATE takes the first eight characters of this string, so it must hold at least
        /// eight characters before that method runs.
        /// </summary>
        private string Set_Calibration_Date = "";
        
        /// <summary>
        /// Stays 0 until a version reply arrives; built from reply bytes 2 and 3 as high byte times
        /// 256 plus low byte, so bytes 1 and 4 give 260.
        /// </summary>
        public int LAS_SW_Version;

        public bool LAS_Detected;
        public byte LAS_ID;
        private FormMain FormMain;

        private Communication LaserCommunication;
        /// <summary>
        /// Selects which channel's parameters the loop sends next: 0 sends Channel_A, 1 sends
        /// Channel_B, and -1 means no request.
        /// </summary>
        public int bSet_Parameters = -1;
        /// <summary>
        /// The boolean b flags are request flags: set them elsewhere, and the polling loop clears
        /// each one as it sends the matching command.
        /// </summary>
        public bool bSet_100Hz_Output;
        public bool bStart_Waiting;
        public bool bEnd;
        public bool bReset_Energy;
        public bool bDisable_LaserButton;
        public bool bEnable_LaserButton;
        public bool bRead_ID;
        public bool bReadSWVersion;
        public bool bRead_Parameters;
        public bool bRead_Probe_Freq;
        public bool bWrite_0_A;
        public bool bWrite_n_B;
        public bool bRead_Status;

        /// <summary>
        /// Filled by a calibration-date reply with the eight bytes converted one by one to
        /// characters.
        /// </summary>
        private string Current_Calibration_Date = "";

        /// <summary>
        /// These fields are written only by HandleReceivedMessage from their matching read replies.
        /// </summary>
        private int Current_Voltage_A;
        private int Current_Voltage_B;
        private int Current_Joule_n;
        private int Current_Error;
        private int Last_received_command;

        /// <summary>
        /// Updated in place by each parameter, probe-frequency and status reply; because LasInfo is
        /// a struct, these fields hold values, not shared references.
        /// </summary>
        public LasInfo CurrentLasInfo;
        /// <summary>
        /// Snapshot of CurrentLasInfo taken after each status reply, used to detect changes and
        /// probe connect or disconnect on the next one.
        /// </summary>
        public LasInfo PreviousLasInfo;
        /// <summary>
        /// Becomes true when a status reply differs from the previous one in any of six compared
        /// fields; this class never sets it back to false.
        /// </summary>
        public bool LasInfoChanged;
        /// <summary>
        /// Set to 1 both when a probe appears and when it disappears.
        /// </summary>
        public byte LasConnectionState;

        
        /// <summary>
        /// True from sending a command until a valid reply arrives or the timeout runs out; while
        /// true, the loop sends nothing.
        /// </summary>
        public bool Wait_for_Ack;
        /// <summary>
        /// Counts polling passes of 200 ms, so the starting value of 10 lets about two seconds pass
        /// before an unanswered command is abandoned.
        /// </summary>
        public byte Wait_for_Ack_TimeOut;


        /// <summary>
        /// Must be called once before Handle_LA_Communication, which uses the LaserCommunication
        /// object created here.
        /// </summary>
        public void Init_LASMod(FormMain FormMain)
        {
            this.FormMain = FormMain;
            // Both snapshots start at None because the enum's default value 0 is Mono; without
            // this, a first status reporting a probe would not count as a new connection.
            CurrentLasInfo.Connected_LaserProbe = LaserProbes.None;
            PreviousLasInfo.Connected_LaserProbe = LaserProbes.None;

            // The module's address is also its COM port number. The ID reply must return this
            // address in byte 2 before LAS_Detected is set.
            LaserCommunication = new Communication(LAS_MOD_ADDRESS, LAS_MOD_ADDRESS, 38400);
            LaserCommunication.ValidMessageReceivedEvent += new EventHandler<EventArgs>(HandleReceivedMessage);
            Wait_for_Ack =false;
            Wait_for_Ack_TimeOut = 0;
            // Queues the ID read as the first command, which starts the ID, version, then
            // normal-command sequence.
            bRead_ID = true;

            
        }
        /// <summary>
        /// Never returns, so the caller gives up its thread for good. Command order per pass: the
        /// ID and version reads first, then, once a version is known, the first raised flag in the
        /// else-if chain wins.
        /// </summary>
        public void Handle_LA_Communication()
        {

            // One pass every 200 ms: either send a command, or count down the acknowledgement
            // timeout.
            while (true)
            {
                // Sends only when no reply is pending and the link reports that its write routine
                // is ready.
                if (Wait_for_Ack == false && LaserCommunication.Write_Routine_Ready == true)
                {


                    // The request flag is cleared and Wait_for_Ack set before each send, so a flag
                    // raised again later queues a new request.
                    if (bRead_ID)
                    {
                        bRead_ID = false;
                        Wait_for_Ack = true;
                        Read_Id();
                    }
                    else if (bReadSWVersion == true)
                    {
                        bReadSWVersion = false;
                        Wait_for_Ack = true;
                        Read_SWVersion();
                    }

                    // Every command except the ID and version reads stays blocked until a version
                    // reply sets LAS_SW_Version above zero. If that reply never arrives, the loop
                    // sends nothing more, since bRead_ID is true only after Init_LASMod and
                    // bReadSWVersion is set only when the ID reply is received.
                    if (LAS_SW_Version > 0)
                    {

                        // End has the highest priority, so a disconnect seen in a status reply is
                        // handled on the next free pass, before any other request.
                        if (bEnd == true)
                        {
                            bEnd = false;
                            Wait_for_Ack = true;
                            End();

                        }
                        else if (bStart_Waiting == true)
                        {
                            bStart_Waiting = false;
                            Wait_for_Ack = true;
                            Start_Waiting();
                        }

                        else if (bSet_Parameters == 0)
                        {
                            // Reset to -1 before sending, so the chosen channel's parameters go
                            // out once per request.
                            bSet_Parameters = -1;
                            Wait_for_Ack = true;
                            Set_parameters(FormMain.Channel_A.CurrentLASParameters);
                        }
                        else if (bSet_Parameters == 1)
                        {
                            bSet_Parameters = -1;
                            Wait_for_Ack = true;
                            Set_parameters(FormMain.Channel_B.CurrentLASParameters);
                        }
                        else if (bSet_100Hz_Output == true)
                        {
                            bSet_100Hz_Output = false;
                            Wait_for_Ack = true;
                            Set_100Hz_Output();
                        }
                        else if (bReset_Energy == true)
                        {
                            bReset_Energy = false;
                            Wait_for_Ack = true;
                            Reset_Total_Energy();
                        }
                        else if (bDisable_LaserButton == true)
                        {
                            bDisable_LaserButton = false;
                            Wait_for_Ack = true;
                            DisableLaserButton();
                        }
                        else if (bEnable_LaserButton == true)
                        {
                            bEnable_LaserButton = false;
                            Wait_for_Ack = true;
                            EnableLaserButton();
                        }
                        else if (bWrite_0_A == true)
                        {
                            bWrite_0_A = false;
                            Wait_for_Ack = true;
                            Write_0_A();
                        }
                        else if (bWrite_n_B == true)
                        {
                            bWrite_n_B = false;
                            Wait_for_Ack = true;
                            Write_N_B();
                        }

                        else if (bRead_Parameters == true)
                        {
                            bRead_Parameters = false;
                            Wait_for_Ack = true;
                            Read_parameters();
                        }
                        else if (bRead_Probe_Freq == true)
                        {
                            bRead_Probe_Freq = false;
                            Wait_for_Ack = true;
                            Read_Probe_Freq();
                        }

                        else
                        {
                            // With no flag raised, the loop polls status, so status is read about
                            // every 200 ms whenever the link is idle and answering.
                            Wait_for_Ack = true;
                            Read_Status();
                        }
                    }

                    // Restarts the timeout after every pass that found the link free, even when no
                    // command was actually sent.
                    Wait_for_Ack_TimeOut = 10;


                }
                else if (Wait_for_Ack_TimeOut > 0)
                {
                    // Reached when a reply is pending or the write routine is busy. After ten such
                    // passes, the pending reply is abandoned so polling can resume.
                    Wait_for_Ack_TimeOut--;
                    if (Wait_for_Ack_TimeOut == 0)
                    {
                        Wait_for_Ack = false;
                    }
                }

                // Sets the polling rate and, with the timeout count, the time allowed for a reply.
                System.Threading.Thread.Sleep(200);
            }

        }
                
        /// <summary>
        /// Called for each valid message from LaserCommunication and reads its receive buffer
        /// directly.
        /// </summary>
        public void HandleReceivedMessage(object sender, EventArgs e)
        {
            // Any valid reply, including an acknowledgement of a write command, frees the loop to
            // send the next command.
            Wait_for_Ack = false;
           
            switch (LaserCommunication.Comm_rx_buffer[0])
            {
                case LAS_READ_ID:
                    // The ID is stored whatever it is, but the module counts as detected, and the
                    // version read is queued, only if byte 2 equals the module address 3.
                    LAS_ID = LaserCommunication.Comm_rx_buffer[2];
                    if (LaserCommunication.Comm_rx_buffer[2]==LAS_MOD_ADDRESS)
                    {
                        LAS_Detected = true;
                        bReadSWVersion = true;
                    }

                    break;

                case LAS_READ_PARAMETERS:
                    // Bytes 2 to 5 form a big-endian 32-bit count in tenths: bytes 0, 0, 3, 232
                    // give 1000, stored as 100.0.
                    CurrentLasInfo.Pulse_freq = (((double)LaserCommunication.Comm_rx_buffer[2]) * 256 * 256 * 256 + ((double)LaserCommunication.Comm_rx_buffer[3]) * 256 * 256 + ((double)LaserCommunication.Comm_rx_buffer[4]) * 256 + LaserCommunication.Comm_rx_buffer[5]) / 10;
                    // Bytes 6 to 9 form a big-endian 32-bit count in thousandths: 0, 15, 66, 64
                    // give 1000000, stored as 1000.0.
                    CurrentLasInfo.Total_treatment_energy = (((double)LaserCommunication.Comm_rx_buffer[6]) * 256 * 256 * 256 + ((double)LaserCommunication.Comm_rx_buffer[7]) * 256 * 256 + ((double)LaserCommunication.Comm_rx_buffer[8]) * 256 + LaserCommunication.Comm_rx_buffer[9]) / 1000;
                    // Any non-zero byte reads as true.
                    CurrentLasInfo.Repeat_mode = Convert.ToBoolean(LaserCommunication.Comm_rx_buffer[10]);
                    CurrentLasInfo.Type_allowed = LaserCommunication.Comm_rx_buffer[11];
                    CurrentLasInfo.Owner_allowed = LaserCommunication.Comm_rx_buffer[12];
                    break;

                case LAS_READ_PROBE_FREQ:
                    CurrentLasInfo.Max_Probe_Freq = LaserCommunication.Comm_rx_buffer[2];
                    break;

                case LAS_READ_0_A:
                    // Big-endian 16-bit value from bytes 2 and 3.
                    Current_Voltage_A = LaserCommunication.Comm_rx_buffer[2] * 256 + LaserCommunication.Comm_rx_buffer[3];
                    break;
                case LAS_READ_N_B:
                    // The reply holds two 16-bit big-endian values: bytes 2 and 3, then bytes 4
                    // and 5.
                    Current_Joule_n = LaserCommunication.Comm_rx_buffer[2] * 256 + LaserCommunication.Comm_rx_buffer[3];
                    Current_Voltage_B = LaserCommunication.Comm_rx_buffer[4] * 256 + LaserCommunication.Comm_rx_buffer[5];
                    break;
                case LAS_READ_CAL_DATE:
                    // Bytes 2 to 9 each become one character, giving an eight-character string.
                    Current_Calibration_Date = "" + Convert.ToChar(LaserCommunication.Comm_rx_buffer[2]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[3]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[4]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[5]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[6]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[7]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[8]) + Convert.ToChar(LaserCommunication.Comm_rx_buffer[9]);
                    break;

                case LAS_READ_SOFT_VER:
                    // Once this is above zero, the loop's normal command chain is unblocked.
                    LAS_SW_Version = LaserCommunication.Comm_rx_buffer[2] * 256 + LaserCommunication.Comm_rx_buffer[3];
                    break;


                case LAS_READ_STATUS:
                    {
                        CurrentLasInfo.State = LaserCommunication.Comm_rx_buffer[2];
                        // Fields in the status reply are big-endian and packed in order from byte
                        // 3; for example, bytes 3 and 4 of 1 and 44 give a TreatmentTime of 300.
                        CurrentLasInfo.TreatmentTime = (LaserCommunication.Comm_rx_buffer[3] << 8) + LaserCommunication.Comm_rx_buffer[4];
                        // Average_Power and Tot_E are 32-bit values from four bytes each, built
                        // with shifts into int.
                        CurrentLasInfo.Average_Power = (LaserCommunication.Comm_rx_buffer[5] << 24) + (LaserCommunication.Comm_rx_buffer[6] << 16) + (LaserCommunication.Comm_rx_buffer[7] << 8) + LaserCommunication.Comm_rx_buffer[8];
                        CurrentLasInfo.Tot_E = (LaserCommunication.Comm_rx_buffer[9] << 24) + (LaserCommunication.Comm_rx_buffer[10] << 16) + (LaserCommunication.Comm_rx_buffer[11] << 8) + LaserCommunication.Comm_rx_buffer[12];
                        CurrentLasInfo.Sensor_Value = (LaserCommunication.Comm_rx_buffer[13] << 8) + LaserCommunication.Comm_rx_buffer[14];
                        // Codes other than 5, 6 and 10 leave Connected_LaserProbe at its previous
                        // value, so an unknown code never counts as a connect or disconnect.
                        switch (LaserCommunication.Comm_rx_buffer[15])
                        {
                            case 5:
                                CurrentLasInfo.Connected_LaserProbe = LaserProbes.Mono;
                                break;
                            case 6:
                                CurrentLasInfo.Connected_LaserProbe = LaserProbes.Quad;
                                break;
                            case 10:
                                CurrentLasInfo.Connected_LaserProbe = LaserProbes.None;
                                break;
                        }

                        // Bytes 16 to 19 hold the owner, then three flags that read true for any
                        // non-zero byte; bytes 20 and 21 hold Epulse, which Write_N_B later sends
                        // back.
                        CurrentLasInfo.Connected_Probe_Owner = LaserCommunication.Comm_rx_buffer[16];
                        CurrentLasInfo.Laser_Button_Status = Convert.ToBoolean(LaserCommunication.Comm_rx_buffer[17]);
                        CurrentLasInfo.Delay_Status = Convert.ToBoolean(LaserCommunication.Comm_rx_buffer[18]);
                        CurrentLasInfo.Laser_Button_Enable = Convert.ToBoolean(LaserCommunication.Comm_rx_buffer[19]);
                        CurrentLasInfo.Epulse = (LaserCommunication.Comm_rx_buffer[20] << 8) + LaserCommunication.Comm_rx_buffer[21];


                        // Only these six fields count as a change; a change in only State, Epulse,
                        // the probe, its owner or Laser_Button_Enable leaves LasInfoChanged alone.
                        if ((PreviousLasInfo.TreatmentTime != CurrentLasInfo.TreatmentTime) ||
                            (PreviousLasInfo.Tot_E != CurrentLasInfo.Tot_E) ||
                            (PreviousLasInfo.Average_Power != CurrentLasInfo.Average_Power) ||
                            (PreviousLasInfo.Sensor_Value != CurrentLasInfo.Sensor_Value) ||
                            (PreviousLasInfo.Delay_Status != CurrentLasInfo.Delay_Status) ||
                            (PreviousLasInfo.Laser_Button_Status != CurrentLasInfo.Laser_Button_Status))
                        {
                            LasInfoChanged = true;
                        }

                        // Probe goes from None to Mono or Quad: a connection.
                        if ((PreviousLasInfo.Connected_LaserProbe == LaserProbes.None) &&
                           (CurrentLasInfo.Connected_LaserProbe != LaserProbes.None))
                        {
                            LasConnectionState = 1;
                        }
                        // Probe goes from Mono or Quad to None: a disconnection, which also queues
                        // the End command for the loop.
                        if ((PreviousLasInfo.Connected_LaserProbe != LaserProbes.None) &&
                           (CurrentLasInfo.Connected_LaserProbe == LaserProbes.None))
                        {
                            LasConnectionState = 1;
                            bEnd = true;
                        }


                        // Copies the whole struct by value, so the next status reply compares
                        // against this one.
                        PreviousLasInfo = CurrentLasInfo;


                        break;
                    }

                case LAS_READ_ERROR:
                    // Stores byte 2 as the error code and byte 3 as Last_received_command.
                    Current_Error = LaserCommunication.Comm_rx_buffer[2];
                    Last_received_command= LaserCommunication.Comm_rx_buffer[3];
                    break;
            }

        }


        /// <summary>
        /// Builds a 12-byte frame: the command code, pulse frequency and energy as big-endian
        /// 32-bit values, then repeat mode, allowed type and allowed owner as single bytes.
        /// </summary>
        public void Set_parameters(Channel.LASParameters SendLASParameters)
        {

            byte[] Tx_message = new byte[12];

            Tx_message[0] = LAS_SET_PARAMETERS;
            // Each double is cast to int before shifting, so any fractional part is dropped; the
            // mask keeps every byte within 0 to 255, so Convert.ToByte accepts it.
            Tx_message[1] = Convert.ToByte(((int)SendLASParameters.Set_Pulse_freq >> 24) & 0xFF);
            Tx_message[2] = Convert.ToByte(((int)SendLASParameters.Set_Pulse_freq >> 16) & 0xFF);
            Tx_message[3] = Convert.ToByte(((int)SendLASParameters.Set_Pulse_freq >> 8) & 0xFF);
            Tx_message[4] = Convert.ToByte((int)SendLASParameters.Set_Pulse_freq & 0xFF);
            Tx_message[5] = Convert.ToByte(((int)SendLASParameters.Set_E >> 24) & 0xFF);
            Tx_message[6] = Convert.ToByte(((int)SendLASParameters.Set_E >> 16) & 0xFF);
            Tx_message[7] = Convert.ToByte(((int)SendLASParameters.Set_E >> 8) & 0xFF);
            Tx_message[8] = Convert.ToByte(((int)SendLASParameters.Set_E) & 0xFF);
            // Convert.ToByte throws OverflowException if any of these last three values is outside
            // 0 to 255.
            Tx_message[9] = Convert.ToByte(SendLASParameters.Set_Repeat_mode);
            Tx_message[10] = Convert.ToByte(SendLASParameters.Set_Type_allowed);
            Tx_message[11] = Convert.ToByte(SendLASParameters.Set_Owner_allowed);


            // The second argument is the number of bytes after the command byte: 11 here, and 0
            // for frames that hold only the command code.
            LaserCommunication.WriteCommand(Tx_message, Tx_message.Length - 1);
        }

        /// <summary>
        /// Command-only frames like this one carry no payload.
        /// </summary>
        public void Start_Waiting()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_START_WAITING;

            LaserCommunication.WriteCommand(Tx_message, 0);

        }

        /// <summary>
        /// Sent by the loop when bEnd is set, including after a status reply shows the probe was
        /// removed.
        /// </summary>
        public void End()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_END;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        /// <summary>
        /// Private: other classes request this through the bReset_Energy flag.
        /// </summary>
        private void Reset_Total_Energy()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_RESET_ENERGY;

            LaserCommunication.WriteCommand(Tx_message, 0);

        }

        /// <summary>
        /// Reached through bDisable_LaserButton; EnableLaserButton below does the reverse.
        /// </summary>
        public void DisableLaserButton()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_DISABLE_LASER_BUTTON;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        public void EnableLaserButton()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_ENABLE_LASER_BUTTON;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        public void Set_100Hz_Output()
        {
            // Fixed values in the same frame layout as Set_parameters. 1000 is encoded as 0, 0, 3,
            // 232, which a parameter read would report as 100.0. 1000000 is encoded as 0, 15, 66,
            // 64.
            int Pulse_Freq = 1000;
            int Energy = 1000000;
            byte[] Tx_message = new byte[12];

            Tx_message[0] = LAS_SET_PARAMETERS;
            Tx_message[1] = Convert.ToByte((Pulse_Freq >> 24) & 0xFF);
            Tx_message[2] = Convert.ToByte((Pulse_Freq >> 16) & 0xFF);
            Tx_message[3] = Convert.ToByte((Pulse_Freq >> 8) & 0xFF);
            Tx_message[4] = Convert.ToByte(Pulse_Freq & 0xFF);
            Tx_message[5] = Convert.ToByte((Energy >> 24) & 0xFF);
            Tx_message[6] = Convert.ToByte((Energy >> 16) & 0xFF);
            Tx_message[7] = Convert.ToByte((Energy >> 8) & 0xFF);
            Tx_message[8] = Convert.ToByte((Energy) & 0xFF);
            // Repeat mode off, with allowed type and owner both 10.
            Tx_message[9] = 0;
            Tx_message[10] = 10;
            Tx_message[11] = 10;

            // Sent as an 11-byte payload after the command code, the same as Set_parameters.
            LaserCommunication.WriteCommand(Tx_message, Tx_message.Length - 1);
        }

        public void Write_0_A()
        {
            byte[] Tx_message = new byte[1];


            Tx_message[0] = LAS_WRITE_0_A;


            LaserCommunication.WriteCommand(Tx_message, 0);

        }

        public void Write_N_B()
        {
            // Sends the Epulse value taken from the latest status reply as a 16-bit big-endian
            // payload.
            byte[] Tx_message = new byte[3];

            Tx_message[0] = LAS_WRITE_N_B;

            // Division gives the high byte and the byte cast keeps the low 8 bits: 300 becomes 1
            // and 44.
            Tx_message[1] = (byte)(CurrentLasInfo.Epulse / 256);
            Tx_message[2] = (byte)CurrentLasInfo.Epulse;



            LaserCommunication.WriteCommand(Tx_message, Tx_message.Length - 1);
        }

        public void Write_CAL_DATE()
        {
            // The eight characters are sent one byte each; each cast keeps only the low 8 bits of
            // the character.
            byte[] Tx_message = new byte[9];

            Tx_message[0] = LAS_WRITE_CAL_DATE;

            Tx_message[1] = (byte)Set_Calibration_Date[0];
            Tx_message[2] = (byte)Set_Calibration_Date[1];
            Tx_message[3] = (byte)Set_Calibration_Date[2];
            Tx_message[4] = (byte)Set_Calibration_Date[3];
            Tx_message[5] = (byte)Set_Calibration_Date[4];
            Tx_message[6] = (byte)Set_Calibration_Date[5];
            Tx_message[7] = (byte)Set_Calibration_Date[6];
            Tx_message[8] = (byte)Set_Calibration_Date[7];

            LaserCommunication.WriteCommand(Tx_message, Tx_message.Length - 1);
        }



        /// <summary>
        /// Sent first after Init_LASMod; its reply decides LAS_Detected and queues the version
        /// read.
        /// </summary>
        public void Read_Id()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_ID;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        public void Read_parameters()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_PARAMETERS;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        public void Read_Probe_Freq()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_PROBE_FREQ;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        /// <summary>
        /// The loop's default command when no request flag is raised; its reply drives change and
        /// connection detection.
        /// </summary>
        public void Read_Status()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_STATUS;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        /// <summary>
        /// The reply fills Current_Error and Last_received_command.
        /// </summary>
        public void Read_Error()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_ERROR;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        /// <summary>
        /// The reply's 16-bit value goes to Current_Voltage_A.
        /// </summary>
        public void Read_0_A()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_0_A;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        public void Read_N_B()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_N_B;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        /// <summary>
        /// The reply is decoded into Current_Calibration_Date.
        /// </summary>
        public void Read_CAL_DATE()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_CAL_DATE;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }

        /// <summary>
        /// Queued only by a matching ID reply; its reply unblocks every other command.
        /// </summary>
        public void Read_SWVersion()
        {
            byte[] Tx_message = new byte[1];

            Tx_message[0] = LAS_READ_SOFT_VER;

            LaserCommunication.WriteCommand(Tx_message, 0);
        }


        /// <summary>
        /// Declared in this order, so Mono is 0, Quad is 1 and None is 2; a default LasInfo
        /// therefore reports Mono until it is set.
        /// </summary>
        public enum LaserProbes
        {
            Mono, Quad, None
        }


       /// <summary>
       /// Current state of the module as decoded from replies. Status replies fill the first eleven
       /// fields, while parameter and probe-frequency replies fill the rest.
       /// </summary>
       public struct LasInfo
        {
            public byte State;
            public int TreatmentTime;
            public int Average_Power;
            public int Tot_E;
            public int Sensor_Value;
            public LaserProbes Connected_LaserProbe;
            public int Connected_Probe_Owner;
            public bool Laser_Button_Status;
            public bool Delay_Status;
            public bool Laser_Button_Enable;
            public int Epulse;
            public int Max_Probe_Freq;
            public double Pulse_freq;
            public double Total_treatment_energy;
            public bool Repeat_mode;
            public int Type_allowed;
            public int Owner_allowed;

        }






    }
}
