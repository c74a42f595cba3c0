/*
 * Drives the command and reply exchange with the ELT board through a Communication object. Callers
 * raise public request flags. Handle_ET_Communication is a blocking loop that wakes every 100 ms
 * and turns the highest-priority raised flag into one command frame, then waits for a reply or a
 * timeout before sending again. When no flag is raised and the board has been detected, the loop
 * polls status and puts an error read in place of every twenty-first poll. HandleReceivedMessage
 * clears the wait, decodes each reply by its first byte into public fields, and raises change
 * flags by comparing each status with the previous one. Init_ELTMod must run first.
 */
using System;
using System.Threading;

namespace Zalvibex
{
    /// <summary>
    /// Classe che gestisce la comunicazione con l'elettrostimolatore
    /// </summary>
    public class ELTModule
    {
        /// <summary>
        /// One decoded status reply. HandleReceivedMessage fills CurrentELTInfo from an 0xA0 reply
        /// and then assigns it to PreviousELTInfo, so the next reply can be compared field by
        /// field. Because this is a struct, that assignment copies the values rather than sharing
        /// them.
        /// </summary>
        public struct ETInfo
        {
            /// <summary>
            /// State_CHA and State_CHB each hold a 4-bit value from 0 to 15, taken from the two
            /// halves of one shared reply byte.
            /// </summary>
            public byte State_CHA;
            public byte State_CHB;
            /// <summary>
            /// Treatment times, intensities, temperature and rotation angle are each built from two
            /// reply bytes, so they range from 0 to 65535.
            /// </summary>
            public int TreatmentTime_CHA;
            public int TreatmentTime_CHB;
            public int Set_Intensity_CHA;
            public int Set_Intensity_CHB;
            public int Actual_Intensity_CHA;
            public int Actual_Intensity_CHB;
            public int Temperature_End_Stage;
            /// <summary>
            /// Data_CHA and Data_CHB are nibbles, so they range from 0 to 15.
            /// </summary>
            public byte Data_CHA;
            public byte Data_CHB;
            public int Rotation_Angle;
            public byte NMES_State_CHA;
            public byte NMES_State_CHB;
            public bool Actual_Polarity_State_CHA;
            public bool Actual_Polarity_State_CHB;
            public byte Actual_Sequence_CHA;
            public byte Actual_Sequence_CHB;
            public byte Synchronic_Status;
        }

        /// <summary>
        /// Decoded contents of an 0xA1 error reply. Only Error_Type 0x03 together with a nonzero
        /// Error_Nr is acted on, and it stops the communication loop. The other fields are only
        /// stored.
        /// </summary>
        public struct ETError
        {
            /// <summary>
            /// Error_Type is a single byte. Error_Nr and both values are 16-bit, from 0 to 65535.
            /// </summary>
            public byte Error_Type;
            public int Error_Nr;
            public int Error_Value_1;
            public int Error_Value_2;
            public byte Last_CMD_CHA;
            public byte Last_CMD_CHB;
        }

        #region CMD_TX
        /// <summary>
        /// Passed to the Communication constructor in Init_ELTMod as the module address and never
        /// written into a command frame. It shares the value 0x01 with ELT_SET_PARAMETERS, but the
        /// two are used in different places.
        /// </summary>
        private const int ELT_MOD_ADDRESS = 0x01;
        /// <summary>
        /// Command codes written as the first byte of each outgoing frame. Each sender method below
        /// builds a byte array that starts with one of these, followed by channel and payload
        /// bytes.
        /// </summary>
        private const int ELT_SET_PARAMETERS = 0x01;
        private const int ELT_SET_ROTATION_PARAMETERS = 0x02;
        private const int ELT_UPDATE_SINGLE_PARAMETER = 0x03;
        private const int ELT_SET_TIME = 0x04;
        private const int ELT_STOP = 0x07;
        private const int ELT_PAUSE = 0x08;
        private const int ELT_END = 0x0A;
        private const int ELT_SELECT_PROGRAM = 0x0B;
        private const int ELT_WRITE_MAIN_PCB_CODES = 0x0C;
        private const int ELT_SET_COMBINATION = 0x0E;
        private const int ELT_SET_VACUUM = 0x0F;
        private const int ELT_ROTARY = 0x10;
        private const int ELT_CONFIRM_AMPLITUDE_OR_PULSETIME = 0x11;
        private const int ELT_START_MANUAL_STIMULATION = 0x12;
        /// <summary>
        /// StartTT and StopTT both send this code and differ only in the third byte: 0x00 from
        /// StartTT, 0x01 from StopTT.
        /// </summary>
        private const int ELT_STOP_TREATMENT_TIME = 0x13;
        private const int ELT_SYNCHRONIC_CHANNELS = 0x15;
        #endregion

        #region CMD_RX
        /// <summary>
        /// Read request codes. The board's reply carries the same code in byte 0, and
        /// HandleReceivedMessage switches on it. Replies coded 0x80, 0x84, 0x86, 0xA0, 0xA1 and
        /// 0xA2 are decoded, while 0x81 and 0x83 have no case and only clear the ack wait.
        /// </summary>
        private const int ELT_READ_ID = 0x80;
        private const int ELT_READ_PARAMETERS = 0x81;
        private const int ELT_READ_ROTATION_PARAMETERS = 0x83;
        private const int ELT_READ_MAIN_PCB_CODES = 0x84;
        private const int ELT_READ_SOFTWARE_VERSIONS = 0x86;
        private const int ELT_READ_STATUS = 0xA0;
        private const int ELT_READ_ERROR = 0xA1;
        private const int ELT_READ_PULSETIME = 0xA2;


        #endregion

        /// <summary>
        /// Values placed in the channel byte of per-channel frames. Senders that take a ChannelID
        /// get one of these from Handle_ET_Communication, while the rotary and end senders read the
        /// id from FormMain's channel objects instead.
        /// </summary>
        public const byte CHANNEL_A = 0x00;
        public const byte CHANNEL_B = 0x01;
        /// <summary>
        /// Each version is built from two reply bytes, high byte first; for example 0x01 and 0x05
        /// give 0x0105, which is 261. Zero means no software versions reply has been decoded yet.
        /// </summary>
        public int ELT_SW_Version = 0;
        public int SAF_SW_Version = 0;

        /// <summary>
        /// HW_Code, SN_Number and MFG_Date start as placeholder text and are overwritten by a main
        /// PCB codes reply. Write_Main_PCB_Codes sends whatever they hold and needs at least 4, 8
        /// and 8 characters respectively.
        /// </summary>
        public string HW_Code = "XXXX";

        public string SN_Number = "----------";
        public string MFG_Date = "--------";
        /// <summary>
        /// Set true only by an ID reply whose byte 2 is 0x01, and nothing here sets it back to
        /// false. Status and error polling in Handle_ET_Communication happens only while it is
        /// true.
        /// </summary>
        public bool ELT_Detected;
        FormMain FormMain;
        /// <summary>
        /// Counts status polls between error reads. Starting from 20, the loop sends twenty status
        /// reads, then one error read that reloads 20, so one poll in twenty-one is an error read.
        /// </summary>
        byte Read_Error_Timer = 20;

        /// <summary>
        /// Sent by Set_SynchronicChannels as 0 or 1. It must be set before bSynchronic is raised,
        /// because the sender reads it only when the frame is built.
        /// </summary>
        public bool bEnable_Synchronic;
        /// <summary>
        /// Becomes true when an error reply reports type 0x03 with a nonzero number. It is the exit
        /// condition of the loop in Handle_ET_Communication and nothing here clears it, so once it
        /// is set no further commands or polls go out.
        /// </summary>
        public bool bELT_Error;
        /// <summary>
        /// Created in Init_ELTMod. Every sender and the reply decoder go through it, so
        /// Handle_ET_Communication must not run before Init_ELTMod.
        /// </summary>
        public Communication ELTCommunication;
        /// <summary>
        /// Request flags. Setting one to true asks Handle_ET_Communication to send the matching
        /// command on a later pass, and the loop clears the flag as it sends, so one raise gives
        /// one send. Flags raised together go out one per exchange in the loop's fixed priority
        /// order, not in the order they were raised.
        /// </summary>
        public bool bSelect_Program_CHA;
        public bool bSelect_Program_CHB;
        public bool bSet_Parameters_CHA;
        public bool bSet_Parameters_CHB;
        public bool bSet_Time_CHA;
        public bool bSet_Time_CHB;
        public bool bSet_Combination;
        public bool bSet_Vacuum_CHA;
        public bool bSet_Vacuum_CHB;
        public bool bStart;
        public bool bEnable_Rotary_CHA;
        public bool bDisable_Rotary_CHA;
        public bool bEnable_Rotary_CHB;
        public bool bDisable_Rotary_CHB;
        public bool bStop_CHA;
        public bool bStop_CHB;
        public bool bEnd_CHA;
        public bool bEnd_CHB;
        public bool bConfirm_CHA;
        public bool bConfirm_CHB;
        public bool bSynchronic;
        public bool bStartTT_CHA;
        public bool bStartTT_CHB;
        public bool bStopTT_CHA;
        public bool bStopTT_CHB;
        public bool bStartManStim_CHA;
        public bool bStartManStim_CHB;
        public bool bRead_ID;
        /// <summary>
        /// Also raised by the decoder after a successful ID reply, together with bReadSWVersions,
        /// so the board codes and versions are read before any status polling starts.
        /// </summary>
        public bool bReadPCBCodes = false;
        public bool bReadSWVersions = false;
        public bool bWritePCBCodes = false;
        public bool bSet_Single_Parameter_CHA;
        public bool bSet_Single_Parameter_CHB;
        /// <summary>
        /// A channel selector rather than a flag: -1 means nothing is pending, 0 sends channel A's
        /// rotation parameters and 1 sends channel B's. Any other value matches no branch and stays
        /// pending without being sent. bPause uses the same convention.
        /// </summary>
        public int bSet_Rotation_Parameters = -1;
        public bool bRead_Pulse_Time_CHA;
        public bool bRead_Pulse_Time_CHB;
        public int bPause = -1;
        /// <summary>
        /// CurrentELTInfo holds the latest status reply and PreviousELTInfo the one before it.
        /// PreviousELTInfo starts all zero, so on the first reply every nonzero compared field
        /// counts as a change.
        /// </summary>
        public ETInfo CurrentELTInfo = new ETInfo();
        public ETInfo PreviousELTInfo = new ETInfo();
        /// <summary>
        /// Latest decoded error reply, overwritten by each 0xA1 reply.
        /// </summary>
        public ETError CurrentETError = new ETError();

        /// <summary>
        /// Change flags raised by the status decoder. The code here only ever sets them to true and
        /// none of it resets them.
        /// </summary>
        public bool ELT_CHA_InfoChanged;
        public bool ELT_CHB_InfoChanged;
        public bool ELT_CHA_Set_To_Zero = false;
        public bool ELT_CHA_SeqChanged = false;
        public bool ELT_CHB_SeqChanged = false;
        public bool ELT_CHA_Treatment_End = false;
        public bool ELT_CHB_Treatment_End = false;

        public short RotationAngleTEMP;
        public bool UpdateRotationPars = false;

        /// <summary>
        /// Last value from a pulse time reply, built from four bytes with the most significant byte
        /// first.
        /// </summary>
        public int Current_SD_PulseTime = 0;

        /// <summary>
        /// While Wait_for_Ack is true no new command is sent. The reply decoder clears it, or
        /// Handle_ET_Communication clears it when Wait_for_Ack_TimeOut counts down to zero.
        /// </summary>
        public bool Wait_for_Ack = false;
        public byte Wait_for_Ack_TimeOut = 0;


        /// <summary>
        /// Inizializzazione del modulo di gestione dell'elt
        /// </summary>
        /// <param name="FormMain">Istanza dell'oggetto FormMain chiamante</param>
        public void Init_ELTMod(FormMain FormMain)
        {
            //Inizializzazione variabili
            this.FormMain = FormMain;
            //Inizializzazione della comunicazione
            ELTCommunication = new Communication(1, ELT_MOD_ADDRESS, 38400);
            // Subscribes the decoder to replies on the new link. Calling Init_ELTMod again builds
            // a new Communication and subscribes to that one, while the old object keeps its own
            // subscription.
            ELTCommunication.ValidMessageReceivedEvent += new EventHandler<EventArgs>(HandleReceivedMessage);
            // Clears any pending wait so the first pass of the loop can send at once. The ID read
            // queued next is the first frame sent. Init_ELTMod is the only method here that sets
            // bRead_ID, so if no ID reply with byte 2 equal to 0x01 arrives, detection is not
            // retried.
            Wait_for_Ack = false;
            Wait_for_Ack_TimeOut = 0;
            //Primo comando da inviare
            bRead_ID = true;
        }

        /// <summary>
        /// Gestione della comunicazione con la scheda elt
        /// </summary>
        public void Handle_ET_Communication()
        {
            // Blocks the calling thread until bELT_Error turns true. Each pass ends with a 100 ms
            // sleep, so at most one command goes out per pass.
            while (!bELT_Error)
            {
                // A command may go out only when no reply is awaited and Write_Routine_Ready is
                // true. The else-if chain then sends only the first raised request in its order,
                // so requests near the top hold back those further down for as long as they keep
                // being raised.
                if (!Wait_for_Ack && ELTCommunication.Write_Routine_Ready)
                {
                    //Priorita (Dall'alto in basso) (PROVA)
                    if (bRead_ID)
                    {
                        // Each branch clears its flag before marking the wait and building the
                        // frame. The request is therefore used up even if no reply ever comes, and
                        // a caller that wants a retry must raise the flag again.
                        bRead_ID = false;
                        Wait_for_Ack = true;
                        Read_Id();
                    }
                    else if (bReadPCBCodes)
                    {
                        bReadPCBCodes = false;
                        Wait_for_Ack = true;
                        Read_Main_PCB_Codes();
                    }
                    else if (bWritePCBCodes)
                    {
                        bWritePCBCodes = false;
                        Wait_for_Ack = true;
                        Write_Main_PCB_Codes();
                    }
                    else if (bReadSWVersions)
                    {
                        bReadSWVersions = false;
                        Wait_for_Ack = true;
                        Read_Software_Versions();
                    }
                    else if (bPause == 0)
                    {
                        // Resetting to -1 uses up the pause request. Because the single value
                        // chose the channel, only one pending pause, for one channel, can be held
                        // at a time.
                        bPause = -1;
                        Wait_for_Ack = true;
                        Pause(CHANNEL_A);
                    }
                    else if (bPause == 1)
                    {
                        bPause = -1;
                        Wait_for_Ack = true;
                        Pause(CHANNEL_B);
                    }
                    else if (bEnable_Rotary_CHA)
                    {
                        // Rotary requests come before stop and end in the chain. Raising
                        // bEnable_Rotary_CHA and bStop_CHA together sends the rotary frame first
                        // and the stop only after its reply or timeout.
                        bEnable_Rotary_CHA = false;
                        Wait_for_Ack = true;
                        Enable_Rotary_CHA();
                    }
                    else if (bDisable_Rotary_CHA)
                    {
                        bDisable_Rotary_CHA = false;
                        Wait_for_Ack = true;
                        Disable_Rotary_CHA();
                    }
                    else if (bEnable_Rotary_CHB)
                    {
                        bEnable_Rotary_CHB = false;
                        Wait_for_Ack = true;
                        Enable_Rotary_CHB();
                    }
                    else if (bDisable_Rotary_CHB)
                    {
                        bDisable_Rotary_CHB = false;
                        Wait_for_Ack = true;
                        Disable_Rotary_CHB();
                    }
                    else if (bStop_CHA)
                    {
                        bStop_CHA = false;
                        Wait_for_Ack = true;
                        Stop_CHA();
                    }

                    else if (bStop_CHB)
                    {
                        bStop_CHB = false;
                        Wait_for_Ack = true;
                        Stop_CHB();
                    }

                    else if (bEnd_CHA)
                    {
                        bEnd_CHA = false;
                        Wait_for_Ack = true;
                        End_CHA();
                    }
                    else if (bEnd_CHB)
                    {
                        bEnd_CHB = false;
                        Wait_for_Ack = true;
                        End_CHB();
                    }

                    else if (bStartTT_CHA)
                    {
                        bStartTT_CHA = false;
                        Wait_for_Ack = true;
                        StartTT(CHANNEL_A);
                    }
                    else if (bStartTT_CHB)
                    {
                        bStartTT_CHB = false;
                        Wait_for_Ack = true;
                        StartTT(CHANNEL_B);
                    }
                    else if (bStopTT_CHA)
                    {
                        bStopTT_CHA = false;
                        Wait_for_Ack = true;
                        StopTT(CHANNEL_A);
                    }
                    else if (bStopTT_CHB)
                    {
                        bStopTT_CHB = false;
                        Wait_for_Ack = true;
                        StopTT(CHANNEL_B);
                    }

                    else if (bStartManStim_CHA)
                    {
                        bStartManStim_CHA = false;
                        Wait_for_Ack = true;
                        StartManStim(CHANNEL_A);
                    }
                    else if (bStartManStim_CHB)
                    {
                        bStartManStim_CHB = false;
                        Wait_for_Ack = true;
                        StartManStim(CHANNEL_B);
                    }

                    else if (bSynchronic)
                    {
                        bSynchronic = false;
                        Wait_for_Ack = true;
                        Set_SynchronicChannels();
                    }

                    else if (bConfirm_CHA)
                    {
                        bConfirm_CHA = false;
                        Wait_for_Ack = true;
                        Confirm(CHANNEL_A);
                    }
                    else if (bConfirm_CHB)
                    {
                        bConfirm_CHB = false;
                        Wait_for_Ack = true;
                        Confirm(CHANNEL_B);
                    }

                    else if (bSet_Combination)
                    {
                        bSet_Combination = false;
                        Wait_for_Ack = true;
                        // The combination frame always takes its value from channel A's
                        // parameters.
                        Set_Combination(FormMain.Channel_A.CurrentELTParameters);
                    }
                    else if (bSet_Vacuum_CHA)
                    {
                        bSet_Vacuum_CHA = false;
                        Wait_for_Ack = true;
                        Set_Vacuum(FormMain.Channel_A.CurrentELTParameters, CHANNEL_A);
                    }
                    else if (bSet_Vacuum_CHB)
                    {
                        bSet_Vacuum_CHB = false;
                        Wait_for_Ack = true;
                        Set_Vacuum(FormMain.Channel_B.CurrentELTParameters, CHANNEL_B);
                    }

                    else if (bSelect_Program_CHA)
                    {
                        bSelect_Program_CHA = false;
                        Wait_for_Ack = true;
                        // Parameter-carrying requests read FormMain's current parameters when the
                        // frame is built, not when the flag was raised, so edits made between the
                        // two are what goes out.
                        Select_Program(FormMain.Channel_A.CurrentELTParameters, CHANNEL_A);
                    }
                    else if (bSelect_Program_CHB)
                    {
                        bSelect_Program_CHB = false;
                        Wait_for_Ack = true;
                        Select_Program(FormMain.Channel_B.CurrentELTParameters, CHANNEL_B);
                    }

                    else if (bSet_Parameters_CHA)
                    {
                        bSet_Parameters_CHA = false;
                        Wait_for_Ack = true;
                        Set_Parameters(FormMain.Channel_A.CurrentELTParameters, CHANNEL_A);
                    }
                    else if (bSet_Parameters_CHB)
                    {
                        bSet_Parameters_CHB = false;
                        Wait_for_Ack = true;
                        Set_Parameters(FormMain.Channel_B.CurrentELTParameters, CHANNEL_B);
                    }

                    else if (bSet_Time_CHA)
                    {
                        bSet_Time_CHA = false;
                        Wait_for_Ack = true;
                        Set_Time(FormMain.Channel_A.CurrentELTParameters, CHANNEL_A);
                    }
                    else if (bSet_Time_CHB)
                    {
                        bSet_Time_CHB = false;
                        Wait_for_Ack = true;
                        Set_Time(FormMain.Channel_B.CurrentELTParameters, CHANNEL_B);
                    }

                    else if (bSet_Single_Parameter_CHA)
                    {
                        bSet_Single_Parameter_CHA = false;
                        Wait_for_Ack = true;
                        Set_Single_Parameter(FormMain.Channel_A.CurrentELTParameters, CHANNEL_A);
                    }
                    else if (bSet_Single_Parameter_CHB)
                    {
                        bSet_Single_Parameter_CHB = false;
                        Wait_for_Ack = true;
                        Set_Single_Parameter(FormMain.Channel_B.CurrentELTParameters, CHANNEL_B);
                    }

                    else if (bSet_Rotation_Parameters == 0)
                    {
                        // Value 0 selects channel A, so channel A's parameters and the CHANNEL_A
                        // id go into the frame.
                        bSet_Rotation_Parameters = -1;
                        Wait_for_Ack = true;
                        Set_Rotation_Parameters(FormMain.Channel_A.CurrentELTParameters, CHANNEL_A);
                    }
                    else if (bSet_Rotation_Parameters == 1)
                    {
                        bSet_Rotation_Parameters = -1;
                        Wait_for_Ack = true;
                        Set_Rotation_Parameters(FormMain.Channel_B.CurrentELTParameters, CHANNEL_B);
                    }

                    else if (bRead_Pulse_Time_CHA)
                    {
                        bRead_Pulse_Time_CHA = false;
                        Wait_for_Ack = true;
                        Read_PulseTime(CHANNEL_A);
                    }
                    else if (bRead_Pulse_Time_CHB)
                    {
                        bRead_Pulse_Time_CHB = false;
                        Wait_for_Ack = true;
                        Read_PulseTime(CHANNEL_B);
                    }

                    else if (ELT_Detected)
                    {
                        // Polling is reached only when every request above is clear and the board
                        // has been detected. Starting from 20, the passes that see 20 down to 1
                        // decrement the timer and send a status read. The pass that sees 0 sends
                        // an error read and reloads 20.
                        Wait_for_Ack = true;
                        if (Read_Error_Timer <= 0)
                        {
                            Read_Error_Timer = 20;
                            Read_Error();
                        }
                        else
                        {
                            Read_Error_Timer--;
                            Read_Status();
                        }
                    }
                    // The ack timeout count: ten 100 ms loop passes, so about one second before a
                    // missing reply is given up on and the next command
                    // may go out. This assignment runs on every pass where a send was allowed,
                    // even when no flag was set and ELT_Detected is false.
                    Wait_for_Ack_TimeOut = 10;
                }
                else
                {
                    // This branch also runs when no reply is awaited but Write_Routine_Ready is
                    // false, so the count can run down then too. It clears Wait_for_Ack only on
                    // the step that reaches zero, and a count already at zero does nothing.
                    if (Wait_for_Ack_TimeOut > 0)
                    {
                        Wait_for_Ack_TimeOut--;
                        if (Wait_for_Ack_TimeOut == 0)
                            Wait_for_Ack = false;
                    }
                }
                // The sleep sets the pace of both sending and the timeout count, so changing it
                // changes the effective timeout as well.
                Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Interpretazione dei messaggi letti dalla scheda elt
        /// </summary>
        public void HandleReceivedMessage(object sender, EventArgs e)
        {
            //Avendo ricevuto un messaggio posso settare a FALSO l'attesa dell'acknowledgement
            Wait_for_Ack = false;

            // Any reply clears the wait, whatever its code, so a late reply to an earlier request
            // also frees the loop to send. Byte 0 echoes the request code, payload fields are read
            // from byte 2 onward, and no case reads byte 1. A code with no case changes no field.
            byte CommandCode = ELTCommunication.Comm_rx_buffer[0];

            switch (CommandCode)
            {
                //Controllo del comando sulle info sull'elettrostimolatore
                case ELT_READ_ID:

                    // Only byte 2 equal to 0x01 marks detection and queues the PCB codes and
                    // software versions reads. Any other value leaves ELT_Detected as it was and
                    // queues nothing.
                    if (ELTCommunication.Comm_rx_buffer[2] == 0x01)//Rilevata correttamente
                    {
                        ELT_Detected = true;
                        //Al rilevamento avvenuto leggiamo i codici della scheda principale
                        bReadPCBCodes = true;
                        bReadSWVersions=true;
                    }

                    break;

                case ELT_READ_MAIN_PCB_CODES:
                    // Layout: bytes 2-5 hold the four hardware code characters, bytes 7-14 the
                    // eight serial number characters and bytes 16-23 the eight date characters;
                    // bytes 6 and 15 lie between the groups and are skipped. Convert.ToChar maps
                    // each byte to the character with the same code, so 0x41 becomes 'A'.
                    HW_Code = Convert.ToChar(ELTCommunication.Comm_rx_buffer[2]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[3]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[4]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[5]).ToString();

                    SN_Number = Convert.ToChar(ELTCommunication.Comm_rx_buffer[7]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[8]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[9]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[10]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[11]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[12]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[13]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[14]).ToString();

                    MFG_Date = Convert.ToChar(ELTCommunication.Comm_rx_buffer[16]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[17]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[18]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[19]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[20]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[21]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[22]).ToString() +
                        Convert.ToChar(ELTCommunication.Comm_rx_buffer[23]).ToString();
                    break;

                case ELT_READ_SOFTWARE_VERSIONS:
                    // Two 16-bit values, high byte first: bytes 2 and 3 give ELT_SW_Version, and
                    // bytes 4 and 5 give SAF_SW_Version.
                    ELT_SW_Version = ELTCommunication.Comm_rx_buffer[2] * 0x100 + ELTCommunication.Comm_rx_buffer[3];
                    SAF_SW_Version = ELTCommunication.Comm_rx_buffer[4] * 0x100 + ELTCommunication.Comm_rx_buffer[5];
                    break;

                case ELT_READ_STATUS:

                    // Byte 2 packs both channel states, with channel A in the high nibble. For
                    // example, 0x31 gives State_CHA 3 and State_CHB 1.
                    CurrentELTInfo.State_CHA = (byte)((ELTCommunication.Comm_rx_buffer[2] >> 4) & 0x0F);
                    CurrentELTInfo.State_CHB = (byte)((ELTCommunication.Comm_rx_buffer[2]) & 0x0F);
                    // Each 16-bit field is high byte first. For example, bytes 3 and 4 equal to
                    // 0x01 and 0x2C give TreatmentTime_CHA = 300.
                    CurrentELTInfo.TreatmentTime_CHA = (ELTCommunication.Comm_rx_buffer[3] * 0x100) + ELTCommunication.Comm_rx_buffer[4];
                    CurrentELTInfo.TreatmentTime_CHB = (ELTCommunication.Comm_rx_buffer[5] * 0x100) + ELTCommunication.Comm_rx_buffer[6];
                    CurrentELTInfo.Set_Intensity_CHA = (ELTCommunication.Comm_rx_buffer[7] * 0x100) + ELTCommunication.Comm_rx_buffer[8];
                    CurrentELTInfo.Set_Intensity_CHB = (ELTCommunication.Comm_rx_buffer[9] * 0x100) + ELTCommunication.Comm_rx_buffer[10];
                    CurrentELTInfo.Actual_Intensity_CHA = (ELTCommunication.Comm_rx_buffer[11] * 0x100) + ELTCommunication.Comm_rx_buffer[12];
                    CurrentELTInfo.Actual_Intensity_CHB = (ELTCommunication.Comm_rx_buffer[13] * 0x100) + ELTCommunication.Comm_rx_buffer[14];
                    CurrentELTInfo.Temperature_End_Stage = (ELTCommunication.Comm_rx_buffer[15] * 0x100) + ELTCommunication.Comm_rx_buffer[16];
                    // The high nibble of byte 17 holds the channel A data and its low nibble the
                    // channel B data.
                    CurrentELTInfo.Data_CHA = (byte)((ELTCommunication.Comm_rx_buffer[17] >> 4) & 0x0F);
                    CurrentELTInfo.Data_CHB = (byte)((ELTCommunication.Comm_rx_buffer[17]) & 0x0F);
                    CurrentELTInfo.Rotation_Angle = (ELTCommunication.Comm_rx_buffer[18] * 0x100) + ELTCommunication.Comm_rx_buffer[19];
                    CurrentELTInfo.NMES_State_CHA = ELTCommunication.Comm_rx_buffer[20];
                    CurrentELTInfo.NMES_State_CHB = ELTCommunication.Comm_rx_buffer[21];
                    // The polarity flags come from byte 22: bit 7 for channel A and bit 3 for
                    // channel B. For example, 0x88 sets both true, and 0x08 sets only channel B.
                    CurrentELTInfo.Actual_Polarity_State_CHA = (Convert.ToBoolean((ELTCommunication.Comm_rx_buffer[22] >> 7) & 0x01));
                    CurrentELTInfo.Actual_Polarity_State_CHB = (Convert.ToBoolean((ELTCommunication.Comm_rx_buffer[22] >> 3) & 0x01));
                    CurrentELTInfo.Actual_Sequence_CHA = ELTCommunication.Comm_rx_buffer[23];
                    CurrentELTInfo.Actual_Sequence_CHB = ELTCommunication.Comm_rx_buffer[24];
                    CurrentELTInfo.Synchronic_Status = ELTCommunication.Comm_rx_buffer[25];

                    // A channel counts as changed when its treatment time, set or actual
                    // intensity, data nibble or polarity differs from the previous reply. Its
                    // state, NMES state, sequence and the rotation angle do not raise this flag.
                    if ((PreviousELTInfo.TreatmentTime_CHA != CurrentELTInfo.TreatmentTime_CHA)
                        || (PreviousELTInfo.Set_Intensity_CHA != CurrentELTInfo.Set_Intensity_CHA)
                        || (PreviousELTInfo.Actual_Intensity_CHA != CurrentELTInfo.Actual_Intensity_CHA)
                        || (PreviousELTInfo.Data_CHA != CurrentELTInfo.Data_CHA)
                        || (PreviousELTInfo.Actual_Polarity_State_CHA != CurrentELTInfo.Actual_Polarity_State_CHA))
                    {
                        ELT_CHA_InfoChanged = true;
                    }
                    if ((PreviousELTInfo.TreatmentTime_CHB != CurrentELTInfo.TreatmentTime_CHB)
                        || (PreviousELTInfo.Set_Intensity_CHB != CurrentELTInfo.Set_Intensity_CHB)
                        || (PreviousELTInfo.Actual_Intensity_CHB != CurrentELTInfo.Actual_Intensity_CHB)
                        || (PreviousELTInfo.Data_CHB != CurrentELTInfo.Data_CHB)
                        || (PreviousELTInfo.Actual_Polarity_State_CHB != CurrentELTInfo.Actual_Polarity_State_CHB))
                    {
                        ELT_CHB_InfoChanged = true;
                    }

                    // Sequence changes are tracked with their own flags, separate from the general
                    // info flags.
                    if (CurrentELTInfo.Actual_Sequence_CHA != PreviousELTInfo.Actual_Sequence_CHA)
                    {
                        ELT_CHA_SeqChanged = true;
                    }
                    if (CurrentELTInfo.Actual_Sequence_CHB != PreviousELTInfo.Actual_Sequence_CHB)
                    {
                        ELT_CHB_SeqChanged = true;
                    }
                    // For channel A, a move from a previous state between 3 and 6 inclusive to
                    // state 1 raises ELT_CHA_Set_To_Zero. The first reply cannot raise it, because
                    // the previous state starts at 0.
                    if ((PreviousELTInfo.State_CHA >= 0x03 && PreviousELTInfo.State_CHA <= 06)
                       && (CurrentELTInfo.State_CHA == 0x01))
                    {
                        ELT_CHA_Set_To_Zero = true;
                    }

                    // Treatment end needs previous state 3, current state 1 or 6, and a current
                    // treatment time of 0. For example, 3 to 6 with time 0 raises the flag, while
                    // 3 to 6 with time 5, or 4 to 1 with time 0, does not.
                    if ((CurrentELTInfo.State_CHA == 0x01) || (CurrentELTInfo.State_CHA == 0x06))        //Change of state
                    {
                        if (PreviousELTInfo.State_CHA == 03)             // and TreatmentTime_CHA == zero
                        {
                            if (CurrentELTInfo.TreatmentTime_CHA == 0)
                            {
                                ELT_CHA_Treatment_End = true;
                            }
                        }
                    }

                    // Same three conditions for channel B.
                    if ((CurrentELTInfo.State_CHB == 0x01) || (CurrentELTInfo.State_CHB == 0x06))        //Change of state
                    {
                        if ((PreviousELTInfo.State_CHB == 03))             // and TreatmentTime_CHB == zero
                        {
                            if (CurrentELTInfo.TreatmentTime_CHB == 0)
                            {
                                ELT_CHB_Treatment_End = true;
                            }
                        }
                    }
                    // Stores this reply as the baseline for the next comparison. It must stay
                    // after every check above, or they would compare the reply with itself and
                    // never raise a flag.
                    PreviousELTInfo = CurrentELTInfo;
                    break;
                case ELT_READ_ERROR:

                    // Error frame layout: byte 2 is the type; bytes 3-4, 5-6 and 7-8 are three
                    // 16-bit values, high byte first; bytes 9 and 10 are one byte each.
                    CurrentETError.Error_Type = ELTCommunication.Comm_rx_buffer[2];
                    CurrentETError.Error_Nr = (ELTCommunication.Comm_rx_buffer[3] * 0x100) + ELTCommunication.Comm_rx_buffer[4];
                    CurrentETError.Error_Value_1 = (ELTCommunication.Comm_rx_buffer[5] * 0x100) + ELTCommunication.Comm_rx_buffer[6];
                    CurrentETError.Error_Value_2 = (ELTCommunication.Comm_rx_buffer[7] * 0x100) + ELTCommunication.Comm_rx_buffer[8];
                    CurrentETError.Last_CMD_CHA = ELTCommunication.Comm_rx_buffer[9];
                    CurrentETError.Last_CMD_CHB = ELTCommunication.Comm_rx_buffer[10];


                    // Only type 0x03 with a nonzero number is acted on: setting bELT_Error ends
                    // the loop in Handle_ET_Communication after its current pass. Other types, or
                    // number 0, are only stored.
                    if ((CurrentETError.Error_Type == 0x03) && (CurrentETError.Error_Nr != 0x00))
                    {
                        bELT_Error = true;
                    }
                    break;
                case ELT_READ_PULSETIME:
                    // Four bytes, most significant first: 0x00, 0x01, 0x86 and 0xA0 give
                    // 0x000186A0, which is 100000.
                    Current_SD_PulseTime = ELTCommunication.Comm_rx_buffer[2] * 0x1000000 + ELTCommunication.Comm_rx_buffer[3] * 0x10000 + ELTCommunication.Comm_rx_buffer[4] * 0x100 + ELTCommunication.Comm_rx_buffer[5];
                    break;
            }

        }

        #region MessaggiCodici

        /// <summary>
        /// Seleziona il programma
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare</param>
        /// <param name="ChannelID">ID del canale</param>
        private void Select_Program(Channel.ELTParameters SendELTParameters, byte ChannelID)
        {
            // Frame: code, channel, program number high then low byte, step number. Dividing by
            // 0x100 gives the high byte and the byte cast keeps the low one, so 300 gives 0x01
            // then 0x2C.
            int iSend = 0;
            byte[] Buffer_Tx = new byte[5];
            Buffer_Tx[iSend++] = ELT_SELECT_PROGRAM;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Program_number / 0x100);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Program_number);
            Buffer_Tx[iSend++] = SendELTParameters.Sequence_Step_number;
            // Every sender passes Buffer_Tx.Length - 1 as the second argument. The one-byte reads
            // that pass a literal 0 give the same value.
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Imposta la combinazione
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare</param>
        private void Set_Combination(Channel.ELTParameters SendELTParameters)
        {
            int iSend = 0;
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_SET_COMBINATION;
            // Convert.ToByte turns the on/off value into the single payload byte; a bool gives 0
            // or 1.
            Buffer_Tx[iSend++] = Convert.ToByte(SendELTParameters.Combi_On_Off);
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Imposta la pressione
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare</param>
        /// <param name="ChannelID">ID del canale</param>
        private void Set_Vacuum(Channel.ELTParameters SendELTParameters, byte ChannelID)
        {
            int iSend = 0;
            // Three bytes: code, channel and the vacuum on/off value converted to one byte.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_SET_VACUUM;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = Convert.ToByte(SendELTParameters.Vacuum_On_Off);
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Imposta i parametri ricevuti
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare</param>
        /// <param name="ChannelID">ID del canale</param>
        private void Set_Parameters(Channel.ELTParameters SendELTParameters, byte ChannelID)
        {
            int iSend = 0;
            // The 53 bytes are filled exactly by what follows: code, channel, program number and
            // step; two 32-bit pulse times and a 32-bit pause among the 16-bit fields; two
            // reduction bytes; a flags byte; and three mode bytes. Adding a field needs a larger
            // array, or writing past the end throws IndexOutOfRangeException.
            byte[] Buffer_Tx = new byte[53];
            Buffer_Tx[iSend++] = ELT_SET_PARAMETERS;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Program_number >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Program_number);
            Buffer_Tx[iSend++] = SendELTParameters.Sequence_Step_number;
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Carrier_Wave_Freq >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Carrier_Wave_Freq);
            // Each 32-bit field goes out as four bytes, highest first, using shifts of 24, 16, 8
            // and 0 and keeping the low byte through the cast. For example, 1000 (0x000003E8)
            // gives 0x00, 0x00, 0x03, 0xE8.
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time >> 24);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time >> 16);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time_2 >> 24);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time_2 >> 16);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time_2 >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Time_2);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Pause >> 24);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Pause >> 16);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Pause >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Pulse_Pause);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Burst_Freq >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Burst_Freq);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Base_Pulse_DF_MF_AM_Freq >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Base_Pulse_DF_MF_AM_Freq);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Top_Freq2 >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Top_Freq2);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Increase_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Increase_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Decrease_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Decrease_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Hold_Low_Time_MF_Pause_RS_MF_Time_CP >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Hold_Low_Time_MF_Pause_RS_MF_Time_CP);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Hold_High_Time_MF_Time_RS_DF_Time_CP >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Frequency_Hold_High_Time_MF_Time_RS_DF_Time_CP);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Surge_In_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Surge_In_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Surge_out_Shrink_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Surge_out_Shrink_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.On_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.On_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Off_Active_Rest_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Off_Active_Rest_Time);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Rest_Freq >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Rest_Freq);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.On2_Freq >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.On2_Freq);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.On_On2_Time >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.On_On2_Time);
            Buffer_Tx[iSend++] = SendELTParameters.On2_Intensity_Reduction;
            Buffer_Tx[iSend++] = SendELTParameters.Rest_Intensity_Reduction;
            // Six settings are packed into one byte, from Synchronised_Channels in bit 5 down to
            // CC_CV in bit 0. With each converted value 0 or 1, Synchronised_Channels and CC_CV
            // set and the rest clear give 0x21. A converted value above 1 would reach into the
            // neighbouring bits.
            Buffer_Tx[iSend++] = (byte)((Convert.ToByte(SendELTParameters.Synchronised_Channels) << 5) | (Convert.ToByte(SendELTParameters.Electrode_Type) << 4) | (Convert.ToByte(SendELTParameters.Alternating_Channels) << 3) | (Convert.ToByte(SendELTParameters.ISO_Setting) << 2) | (Convert.ToByte(SendELTParameters.Pulse_Shape) << 1) | (Convert.ToByte(SendELTParameters.CC_CV)));
            Buffer_Tx[iSend++] = SendELTParameters.Polarity;
            Buffer_Tx[iSend++] = SendELTParameters.Special_Mode;
            Buffer_Tx[iSend++] = SendELTParameters.Sweep_Mode;

            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Imposta i parametri della rotazione.
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare.</param>
        /// <param name="ChannelID">ID del canale.</param>
        private void Set_Rotation_Parameters(Channel.ELTParameters SendELTParameters, byte ChannelID)
        {
            int iSend = 0;
            // Nine bytes: code and channel; rotation time and segment time as one byte each;
            // rotation and segment angles as 16-bit values, high byte first; then the mode as one
            // byte.
            byte[] Buffer_Tx = new byte[9];
            Buffer_Tx[iSend++] = ELT_SET_ROTATION_PARAMETERS;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = SendELTParameters.Rotation_time;
            Buffer_Tx[iSend++] = SendELTParameters.Segment_time;
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Rotation_Angle >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Rotation_Angle);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Segment_Angle >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.Segment_Angle);
            Buffer_Tx[iSend++] = Convert.ToByte(SendELTParameters.Rotation_mode);

            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Imposta un singolo parametro.
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare.</param>
        /// <param name="ChannelID">ID del canale.</param>
        public void Set_Single_Parameter(Channel.ELTParameters SendELTParameters, byte ChannelID)
        {
            int iSend = 0;
            // The frame length follows the payload size: four header bytes (code, channel, index,
            // byte count) plus Single_Parameter_NrOfBytes value bytes. A count of 0 sends only the
            // header.
            byte[] Buffer_Tx = new byte[SendELTParameters.Single_Parameter_NrOfBytes + 4];
            Buffer_Tx[iSend++] = ELT_UPDATE_SINGLE_PARAMETER;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = SendELTParameters.Single_Parameter_Index;
            Buffer_Tx[iSend++] = SendELTParameters.Single_Parameter_NrOfBytes;
            // Writes the value's lowest NrOfBytes bytes, most significant first. With 2 bytes and
            // value 0x1234, i = 0 shifts by 8 to give 0x12, and i = 1 shifts by 0 to give 0x34.
            for (int i = 0; i < SendELTParameters.Single_Parameter_NrOfBytes; i++)
                Buffer_Tx[iSend++] = (byte)(SendELTParameters.Single_Parameter_Value >> (SendELTParameters.Single_Parameter_NrOfBytes - i - 1) * 8);

            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Imposta il tempo di trattamento.
        /// </summary>
        /// <param name="SendELTParameters">Parametri da inviare.</param>
        /// <param name="ChannelID">ID del canale.</param>
        private void Set_Time(Channel.ELTParameters SendELTParameters, byte ChannelID)
        {
            int iSend = 0;
            // Treatment time goes out as one 16-bit value, high byte first; for example, 600 gives
            // 0x02 then 0x58.
            byte[] Buffer_Tx = new byte[4];
            Buffer_Tx[iSend++] = ELT_SET_TIME;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.SetTreatmentTime >> 8);
            Buffer_Tx[iSend++] = (byte)(SendELTParameters.SetTreatmentTime);
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Invia il comando di stop per il canale A.
        /// </summary>
        private void Stop_CHA()
        {
            int iSend = 0;
            // Stop frames use the CHANNEL_A or CHANNEL_B constant directly, whereas the rotary and
            // end frames take the id from FormMain's channel objects.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_STOP;
            Buffer_Tx[iSend++] = CHANNEL_A;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Invia il comando di stop per il canale B.
        /// </summary>
        private void Stop_CHB()
        {
            int iSend = 0;
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_STOP;
            Buffer_Tx[iSend++] = CHANNEL_B;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Invia il comando di pausa per il canale scelto.
        /// </summary>
        /// <param name="ChannelID">ID del Canale</param>
        private void Pause(byte ChannelID)
        {
            int iSend = 0;
            // Two-byte frame: code and the channel chosen by the value of bPause.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_PAUSE;
            Buffer_Tx[iSend++] = ChannelID;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Abilita il movimento rotatorio.
        /// </summary>
        private void Enable_Rotary_CHA()
        {
            int iSend = 0;
            // The third byte is the switch: 0x01 here, 0x00 from the disable senders, with the
            // same code and channel byte. The channel byte is FormMain.Channel_A.ID cast through
            // int to byte, so Init_ELTMod must have been given FormMain first.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_ROTARY;
            Buffer_Tx[iSend++] = (byte)((int)FormMain.Channel_A.ID);
            Buffer_Tx[iSend++] = 0x01;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Disabilita il movimento rotatorio.
        /// </summary>
        private void Disable_Rotary_CHA()
        {
            int iSend = 0;
            // Same frame as Enable_Rotary_CHA with 0x00 as the switch byte.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_ROTARY;
            Buffer_Tx[iSend++] = (byte)((int)FormMain.Channel_A.ID);
            Buffer_Tx[iSend++] = 0x00;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Abilita il movimento rotatorio.
        /// </summary>
        private void Enable_Rotary_CHB()
        {
            int iSend = 0;
            // Same frame as Enable_Rotary_CHA with channel B's id.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_ROTARY;
            Buffer_Tx[iSend++] = (byte)((int)FormMain.Channel_B.ID);
            Buffer_Tx[iSend++] = 0x01;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Disabilita il movimento rotatorio.
        /// </summary>
        private void Disable_Rotary_CHB()
        {
            int iSend = 0;
            // Channel B's id with 0x00 as the switch byte.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_ROTARY;
            Buffer_Tx[iSend++] = (byte)((int)FormMain.Channel_B.ID);
            Buffer_Tx[iSend++] = 0x00;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Invia il comando di fine trattamento per il canale A.
        /// </summary>
        private void End_CHA()
        {

            int iSend = 0;
            // Two bytes: the end code and the id read from FormMain.Channel_A.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_END;
            Buffer_Tx[iSend++] = (byte)((int)FormMain.Channel_A.ID);
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);

        }

        /// <summary>
        /// Invia il comando di fine trattamento per il canale B.
        /// </summary>
        private void End_CHB()
        {

            int iSend = 0;
            // Same frame as End_CHA with channel B's id.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_END;
            Buffer_Tx[iSend++] = (byte)((int)FormMain.Channel_B.ID);
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);

        }

        /// <summary>
        /// Conferma il modo di programmazione.
        /// </summary>
        private void Confirm(byte ChannelID)
        {

            int iSend = 0;
            // Two bytes: code and the channel the loop chose from bConfirm_CHA or bConfirm_CHB.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_CONFIRM_AMPLITUDE_OR_PULSETIME;
            Buffer_Tx[iSend++] = ChannelID;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);

        }

        /// <summary>
        /// Esegue l'avvio del tempo di trattamento.
        /// </summary>
        /// <param name="ChannelID">ID del canale</param>
        private void StartTT(byte ChannelID)
        {
            int iSend = 0;
            // Sends the same command code as StopTT but with 0x00 in the third byte, where StopTT
            // sends 0x01.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_STOP_TREATMENT_TIME;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = 0x00;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Esegue il blocco del tempo di trattamento.
        /// </summary>
        /// <param name="ChannelID">ID del canale</param>
        private void StopTT(byte ChannelID)
        {
            int iSend = 0;
            // Third byte 0x01, where StartTT sends 0x00 with the same code.
            byte[] Buffer_Tx = new byte[3];
            Buffer_Tx[iSend++] = ELT_STOP_TREATMENT_TIME;
            Buffer_Tx[iSend++] = ChannelID;
            Buffer_Tx[iSend++] = 0x01;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Invia il comando di avvio della stimolazione manuale.
        /// </summary>
        /// <param name="ChannelID">ID del canale</param>
        private void StartManStim(byte ChannelID)
        {
            int iSend = 0;
            // Two-byte frame; the channel comes from whichever manual stimulation flag the loop
            // found raised.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_START_MANUAL_STIMULATION;
            Buffer_Tx[iSend++] = ChannelID;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Esegue la gestione del parametro di attività sincrona.
        /// </summary>
        private void Set_SynchronicChannels()
        {
            int iSend = 0;
            // Convert.ToByte(bool) gives 1 for true and 0 for false, so the frame carries
            // bEnable_Synchronic as it stands when the frame is built.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_SYNCHRONIC_CHANNELS;
            Buffer_Tx[iSend++] = Convert.ToByte(bEnable_Synchronic);
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }
        #endregion

        /// <summary>
        /// Legge l'ID dell'ET.
        /// </summary>
        public void Read_Id()
        {
            int iSend = 0;
            // One-byte request. Its decoded reply decides ELT_Detected and starts the codes and
            // version reads.
            byte[] Buffer_Tx = new byte[1];
            Buffer_Tx[iSend++] = ELT_READ_ID;
            ELTCommunication.WriteCommand(Buffer_Tx, 0);
        }

        /// <summary>
        /// Esegue la lettura dei parametri della rotazione.
        /// </summary>
        /// <param name="ChannelID">ID del canale</param>
        private void Read_Rotation_Parameters(byte ChannelID)
        {
            int iSend = 0;
            // Two bytes: read code 0x83 and the channel.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_READ_ROTATION_PARAMETERS;
            Buffer_Tx[iSend++] = ChannelID;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Esegue la lettura dei codici delle schede principali.
        /// </summary>
        private void Read_Main_PCB_Codes()
        {
            int iSend = 0;
            // One-byte request. The reply overwrites HW_Code, SN_Number and MFG_Date.
            byte[] Buffer_Tx = new byte[1];
            Buffer_Tx[iSend++] = ELT_READ_MAIN_PCB_CODES;
            ELTCommunication.WriteCommand(Buffer_Tx, 0);
        }

        /// <summary>
        /// Esegue la scrittura dei codici delle schede principali.
        /// </summary>
        private void Write_Main_PCB_Codes()
        {
            int iSend = 0;
            // 24 bytes: code, then three ASCII groups of 4, 8 and 8 characters, each followed by
            // 0x00. The codes read reply holds the same groups one position later, at bytes 2, 7
            // and 16, with the 0x00 separators skipped.
            byte[] Buffer_Tx = new byte[24];

            Buffer_Tx[iSend++] = ELT_WRITE_MAIN_PCB_CODES;
            byte[] Codes_Bytes;
            // ASCII encoding turns characters outside ASCII into '?'. Only the first four bytes
            // are sent, so a longer code is cut short and a code shorter than four characters
            // throws IndexOutOfRangeException.
            Codes_Bytes = System.Text.Encoding.ASCII.GetBytes(HW_Code);
            Buffer_Tx[iSend++] = Codes_Bytes[0];
            Buffer_Tx[iSend++] = Codes_Bytes[1];
            Buffer_Tx[iSend++] = Codes_Bytes[2];
            Buffer_Tx[iSend++] = Codes_Bytes[3];
            Buffer_Tx[iSend++] = 0x00;

            // Serial number: only the first eight bytes are sent. The default text has ten
            // characters, so only its first eight would go out.
            Codes_Bytes = System.Text.Encoding.ASCII.GetBytes(SN_Number);
            Buffer_Tx[iSend++] = Codes_Bytes[0];
            Buffer_Tx[iSend++] = Codes_Bytes[1];
            Buffer_Tx[iSend++] = Codes_Bytes[2];
            Buffer_Tx[iSend++] = Codes_Bytes[3];
            Buffer_Tx[iSend++] = Codes_Bytes[4];
            Buffer_Tx[iSend++] = Codes_Bytes[5];
            Buffer_Tx[iSend++] = Codes_Bytes[6];
            Buffer_Tx[iSend++] = Codes_Bytes[7];
            Buffer_Tx[iSend++] = 0x00;

            // Date: the first eight bytes, with the same length rule as the serial number.
            Codes_Bytes = System.Text.Encoding.ASCII.GetBytes(MFG_Date);
            Buffer_Tx[iSend++] = Codes_Bytes[0];
            Buffer_Tx[iSend++] = Codes_Bytes[1];
            Buffer_Tx[iSend++] = Codes_Bytes[2];
            Buffer_Tx[iSend++] = Codes_Bytes[3];
            Buffer_Tx[iSend++] = Codes_Bytes[4];
            Buffer_Tx[iSend++] = Codes_Bytes[5];
            Buffer_Tx[iSend++] = Codes_Bytes[6];
            Buffer_Tx[iSend++] = Codes_Bytes[7];
            Buffer_Tx[iSend++] = 0x00;

            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Esegue la lettura delle versioni software.
        /// </summary>
        private void Read_Software_Versions()
        {
            int iSend = 0;
            // One-byte read; Length - 1 is 0 here, the same value the other one-byte reads pass as
            // a literal.
            byte[] Buffer_Tx = new byte[1];
            Buffer_Tx[iSend++] = ELT_READ_SOFTWARE_VERSIONS;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }

        /// <summary>
        /// Esegue la lettura dello stato dell'ET.
        /// </summary>
        private void Read_Status()
        {
            // Sent by the polling branch twenty times for each error read. Its reply refreshes
            // CurrentELTInfo and may raise the change flags.
            int iSend = 0;
            byte[] Buffer_Tx = new byte[1];
            Buffer_Tx[iSend++] = ELT_READ_STATUS;
            ELTCommunication.WriteCommand(Buffer_Tx, 0);
        }

        /// <summary>
        /// Esegue la lettura di eventuali errori dell'ET.
        /// </summary>
        private void Read_Error()
        {
            int iSend = 0;
            // Its reply fills CurrentETError and can set bELT_Error, which ends the loop.
            byte[] Buffer_Tx = new byte[1];
            Buffer_Tx[iSend++] = ELT_READ_ERROR;
            ELTCommunication.WriteCommand(Buffer_Tx, 0);
        }

        /// <summary>
        /// Esegue la lettura del tempo dell'impulso.
        /// </summary>
        /// <param name="ChannelID">ID del canale</param>
        private void Read_PulseTime(byte ChannelID)
        {
            int iSend = 0;
            // Requests one channel's pulse time. The reply goes into Current_SD_PulseTime without
            // recording the channel, so a reply for A and a reply for B each overwrite it in turn.
            byte[] Buffer_Tx = new byte[2];
            Buffer_Tx[iSend++] = ELT_READ_PULSETIME;
            Buffer_Tx[iSend++] = ChannelID;
            ELTCommunication.WriteCommand(Buffer_Tx, Buffer_Tx.Length - 1);
        }
    }
}
