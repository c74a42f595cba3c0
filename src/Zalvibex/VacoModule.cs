/*
 * Runs a polling loop that talks to a module over a bit-banged I2C link on two GPIO pins. Other
 * code requests actions by setting the public boolean flags, and HandleVacoCom wakes every 100 ms,
 * clears one flag and performs that action, or falls back to periodic status or detection reads.
 * Every action goes through I2C_WriteCommand, which frames the command with a length byte and a
 * CRC8, writes it, busy-waits, then reads the reply into the shared Receive_buffer. The calling
 * method then parses that buffer at fixed offsets, with data starting at index 2. The results are
 * left in the public fields for other code to read.
 */
using System;

namespace Zalvibex
{
    public class VacoModule
    {

        /// <summary>
        /// Seeds the CRC in I2C_WriteCommand. It matches the address byte put on the wire: 7-bit
        /// address 2 shifted left with write bit 0 gives 0x04.
        /// </summary>
        private const int VAC_MOD_ADDRESS = (0x04);
        #region VAC Commands Instructions&Responce
        /// <summary>
        /// Each code is sent as the first frame byte. The module's reply echoes it in
        /// Receive_buffer[0], which Read_ID and Read_Status compare against.
        /// </summary>
        private const int VAC_SET_PARAMETERS = (0x01);
        private const int VAC_START_PUMP = (0x02);
        private const int VAC_STOP_PUMP = (0x03);
        private const int VAC_PCB_WRITE_HW_CODE = (0x04);
        private const int VAC_READ_ID = (0x80);
        private const int VAC_READ_PARAMETERS = (0x81);
        private const int VAC_READ_SW_VERSION = (0x82);
        private const int VAC_PCB_READ_HW_CODE = (0x83);
        private const int VAC_PCB_READ_SERIAL = (0x84);
        private const int VAC_PCB_READ_MFG = (0x85);
        private const int VAC_READ_STATUS = (0xA0);
        #endregion


        public int Vaco_SoftwareVersion = 0;
        public bool VAC_Detected = false;
        /// <summary>
        /// Counts idle loop passes. Both branches of HandleVacoCom share it, so a partial count
        /// carries over when the detection state changes.
        /// </summary>
        private byte Read_Timer = 0;

        public bool I2C_Error = false;
        public bool bSet_Parameters = false;
        public bool bStart_Pump = false;
        public bool bStop_Pump = false;
        public bool bReadSWVersion = false;
        public bool bReadHWCode = false;
        public bool bReadMfgDate = false;
        public bool bReadSerial = false;
        public bool bWriteHWCode = false;
        /// <summary>
        /// Defaults to four characters, so Write_HW_Code can index positions 0 to 3 even before
        /// Read_HW_Code has run.
        /// </summary>
        public string HW_Code = "XXXX";
        public string SN_Number = "";
        public string MFG_Date = "";
        public struct VacParameters
        {
            public int Pressure;
            public byte Rhythm;
            public byte MassageEffect;
        }
        public struct VacStatus
        {
            public bool Pump;
            public bool H2O;
        }

        /// <summary>
        /// Set_Parameters sends whatever this holds, so callers fill it before raising
        /// bSet_Parameters or bStart_Pump.
        /// </summary>
        public VacParameters CurrentVacParameters;
        public VacParameters PreviousVacParameters;
        /// <summary>
        /// Overwritten by each successful Read_Status.
        /// </summary>
        public VacStatus CurrentVacStatus;
        public VacStatus PreviousVacStatus;
        /// <summary>
        /// Reply layout as parsed below: echoed command at 0, data from index 2. The largest read,
        /// 8 data bytes plus 3, fills 11 of the 12 bytes.
        /// </summary>
        public byte[] Receive_buffer = new byte[12];

        /// <summary>
        /// Never returns, so it occupies its thread; each flag is cleared before its action runs,
        /// so a request raised during that action is kept for a later pass.
        /// </summary>
        public void HandleVacoCom()
        {
            while (true)
            {

                // Only one request is served per pass, in this fixed priority, so a pending start
                // or stop delays all reads queued behind it by at least 100 ms each.
                if (VAC_Detected == true && I2C_Error == false)
                {
                    if (bStart_Pump == true)
                    {
                        bStart_Pump = false;
                        Start_Pump();
                    }
                    else if (bStop_Pump == true)
                    {
                        bStop_Pump = false;
                        Stop_Pump();
                    }
                    else if (bSet_Parameters == true)
                    {
                        bSet_Parameters = false;
                        Set_Parameters();
                    }
                    else if (bReadSWVersion == true)
                    {
                        bReadSWVersion = false;
                        Read_Software_Versions();
                    }
                    else if (bReadSerial == true)
                    {
                        bReadSerial = false;
                        Read_Serial();
                    }
                    else if (bReadHWCode == true)
                    {
                        bReadHWCode = false;
                        Read_HW_Code();
                    }
                    else if(bWriteHWCode==true)
                    {
                        bWriteHWCode = false;
                        Write_HW_Code();
                    }
                    else if (bReadMfgDate == true)
                    {
                        bReadMfgDate = false;
                        Read_Mfg_Date();
                    }
                    else
                    {
                        // Status is read on every sixth idle pass, roughly every 600 ms plus the
                        // time the transactions themselves take.
                        if (Read_Timer >= 5)
                        {
                            Read_Timer = 0;
                            Read_Status();
                        }
                        else
                        {
                            Read_Timer++;
                        }
                    }
                }
                else
                {

                    // Taken before detection and again after any status error; Read_ID is retried
                    // every 21st pass, about 2.1 s apart.
                    if (Read_Timer >= 20)
                    {
                        Read_Timer = 0;
                        Read_ID();
                    }
                    else
                    {
                        Read_Timer++;
                    }
                }



                System.Threading.Thread.Sleep(100);
            }
        }

        public void Read_ID()
        {
            byte[] ReadId = new byte[1];
            ReadId[0] = VAC_READ_ID;
            // Length − 1 gives zero payload bytes; asking for 1 data byte makes I2C_WriteCommand
            // read 4.
            I2C_WriteCommand(ReadId, ReadId.Length - 1, 1);
            if (Receive_buffer[0] == VAC_READ_ID)
            {
                // Clearing I2C_Error returns the loop to the normal branch. The four flags then
                // fetch version, serial, hardware code and date on the next passes, in the loop's
                // priority order.
                VAC_Detected = true;
                I2C_Error = false;
                bReadSWVersion = true;
                bReadSerial = true;
                bReadHWCode = true;
                bReadMfgDate = true;
            }
        }
        public void Read_Status()
        {
            byte[] ReadStatus = new byte[1];
            ReadStatus[0] = VAC_READ_STATUS;
            I2C_WriteCommand(ReadStatus, ReadStatus.Length - 1, 2);
            // A wrong echo flags an error, which sends the loop back to periodic Read_ID until the
            // module answers again; the stale status fields are left untouched.
            if (Receive_buffer[0] != VAC_READ_STATUS && I2C_Error == false)
            {
                I2C_Error = true;
                return;
            }
            // Any nonzero byte becomes true, so 0x00 is off and 0x01 or 0xFF are on.
            CurrentVacStatus.Pump = System.Convert.ToBoolean(Receive_buffer[2]);
            CurrentVacStatus.H2O = System.Convert.ToBoolean(Receive_buffer[3]);
        }

        public void Read_Parameters()
        {
            byte[] ReadParameters = new byte[1];
            ReadParameters[0] = VAC_READ_PARAMETERS;
            // Reads 4 data bytes, 7 bytes on the wire, and leaves them unparsed in Receive_buffer.
            I2C_WriteCommand(ReadParameters, ReadParameters.Length - 1, 4);
        }
        public void Set_Parameters()
        {
            byte[] SetParameters = new byte[5];
            SetParameters[0] = VAC_SET_PARAMETERS;
            // Pressure goes big-endian in two bytes; only its low 16 bits survive. For example,
            // 300 (0x012C) is sent as 0x01, 0x2C.
            SetParameters[1] = (byte)(CurrentVacParameters.Pressure >> 8);
            SetParameters[2] = (byte)CurrentVacParameters.Pressure;
            SetParameters[3] = CurrentVacParameters.Rhythm;
            SetParameters[4] = CurrentVacParameters.MassageEffect;

            // Four payload bytes make a 7-byte frame; with no data requested, one reply byte is
            // still read.
            I2C_WriteCommand(SetParameters, SetParameters.Length - 1, 0);
        }
        public void Start_Pump()
        {
            byte[] StartPump = new byte[1];
            StartPump[0] = VAC_START_PUMP;

            I2C_WriteCommand(StartPump, StartPump.Length - 1, 0);
            // Queues a parameter write for a later pass, so the current parameters follow the
            // start command. A pending stop request would still be served first.
            bSet_Parameters = true;
        }
        public void Stop_Pump()
        {
            byte[] StopPump = new byte[1];
            StopPump[0] = VAC_STOP_PUMP;

            I2C_WriteCommand(StopPump, StopPump.Length - 1, 0);
        }
        public void Read_Software_Versions()
        {
            byte[] ReadSWVer = new byte[1];
            ReadSWVer[0] = VAC_READ_SW_VERSION;

            I2C_WriteCommand(ReadSWVer, ReadSWVer.Length - 1, 2);
            // Big-endian: bytes 0x01, 0x05 give 1 × 256 + 5 = 261.
            Vaco_SoftwareVersion = Receive_buffer[2] * 256 + Receive_buffer[3];

        }

        public void Read_Serial()
        {
            byte[] ReadSerial = new byte[1];
            ReadSerial[0] = VAC_PCB_READ_SERIAL;

            // Eight data bytes means 11 are read; indices 2 to 9 become characters with the same
            // code values.
            I2C_WriteCommand(ReadSerial, ReadSerial.Length - 1, 8);
            SN_Number = "";
            for (int i = 0; i < 8; i++)
            {
                SN_Number += System.Convert.ToChar(Receive_buffer[2 + i]);
            }
        }

        public void Read_HW_Code()
        {
            byte[] ReadHwCode = new byte[1];
            ReadHwCode[0] = VAC_PCB_READ_HW_CODE;

            I2C_WriteCommand(ReadHwCode, ReadHwCode.Length - 1, 4);

            // Rebuilt from scratch, so a failed read leaves whatever bytes happen to be in the
            // buffer, not the previous code.
            HW_Code = "";
            for (int i = 0; i < 4; i++)
            {
                HW_Code += System.Convert.ToChar(Receive_buffer[2 + i]);
            }
        }

        public void Write_HW_Code()
        {
            byte[] WriteHwCode = new byte[5];
            WriteHwCode[0] = VAC_PCB_WRITE_HW_CODE;
            // HW_Code must have at least four characters or indexing throws. Convert.ToByte throws
            // OverflowException for any character above 255.
            WriteHwCode[1] = System.Convert.ToByte(HW_Code[0]);
            WriteHwCode[2] = System.Convert.ToByte(HW_Code[1]);
            WriteHwCode[3] = System.Convert.ToByte(HW_Code[2]);
            WriteHwCode[4] = System.Convert.ToByte(HW_Code[3]);

            I2C_WriteCommand(WriteHwCode, WriteHwCode.Length - 1, 0);
        }

        public void Read_Mfg_Date()
        {
            byte[] ReadMfgDate = new byte[1];
            ReadMfgDate[0] = VAC_PCB_READ_MFG;

            // Same layout as Read_Serial: 11 bytes read, characters taken from indices 2 to 9.
            I2C_WriteCommand(ReadMfgDate, ReadMfgDate.Length - 1, 8);

            MFG_Date = "";
            for (int i = 0; i < 8; i++)
            {
                MFG_Date += System.Convert.ToChar(Receive_buffer[2 + i]);
            }
        }

        public void I2C_WriteCommand(byte[] Command, int NrOfWriteBytes, int NrOfReadBytes)
        {
            // The reply is read as echoed command, length, data and a trailing byte, so a data
            // request of N bytes reads N + 3 bytes; a command with no data still reads one byte.
            // Read_Serial asks for 8 and so reads 11, which fits the 12-byte Receive_buffer; any
            // larger request would overrun it.
            if (NrOfReadBytes > 0)
                NrOfReadBytes += 3;
            else
                NrOfReadBytes += 1;

            // Frame is command, payload length, payload, CRC. For Set_Parameters that is 1 + 1 + 4
            // + 1 = 7 bytes.
            byte[] WriteCommand = new byte[NrOfWriteBytes + 3];

            byte CRCTEMP = 0x00;
            // The CRC runs over the address byte, then the command, the length and each payload
            // byte in order; each call takes the running value and returns the updated one.
            CRCTEMP = Globals.Calculate_CRC8(CRCTEMP, VAC_MOD_ADDRESS);

            WriteCommand[0] = Command[0];
            CRCTEMP = Globals.Calculate_CRC8(CRCTEMP, WriteCommand[0]);

            WriteCommand[1] = (byte)NrOfWriteBytes;
            CRCTEMP = Globals.Calculate_CRC8(CRCTEMP, WriteCommand[1]);

            for (int i = 0; i < NrOfWriteBytes; i++)
            {
                WriteCommand[2 + i] = Command[i + 1];
                CRCTEMP = Globals.Calculate_CRC8(CRCTEMP, WriteCommand[2 + i]);

            }
            WriteCommand[NrOfWriteBytes + 2] = CRCTEMP;

            // Address 2 goes on the wire as 0x04 for the write and 0x05 for the read. The
            // busy-wait between them gives the module time before its reply is clocked in.
            SW_I2CBurstWrite(2, WriteCommand, (NrOfWriteBytes + 3));
            Delay(200000);
            SW_I2CBurstRead(2, NrOfReadBytes);

        }

        /// <summary>
        /// Both pins are driven as outputs. The previous transaction leaves SCL and SDA high, so
        /// pulling SDA low first and then SCL forms the start condition.
        /// </summary>
        private void SW_I2CBurstWrite(byte SlaveAddress, byte[] Command, int NrOfBytes)
        {
            //SDA low
            GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);
            GPIO.SetPinAltFn(GPIO.I2C_CLK, -1, true);

            GPIO.SetPinLevel(GPIO.I2C_DATA, 0);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
            Delay(1000);

            // Sends the 7 address bits most significant first. For 2 that is 0000010, and the
            // following write bit completes the byte 0x04.
            for (int i = 0; i < 7; i++)
            {
                //SDA set bit = slave address
                GPIO.SetPinLevel(GPIO.I2C_DATA, ((SlaveAddress & 0xFF) >> (6 - i)) & 0x01);
                Delay(1000);
                GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                Delay(1000);
                GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
                Delay(1000);
            }

            // Set Read/Write bit = 0
            GPIO.SetPinLevel(GPIO.I2C_DATA, 0);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
            Delay(1000);
            //Set SDA as input
            GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, false);
            Delay(1000);
            //Set SCL High
            GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
            Delay(1000);
            //Set SDA as output
            GPIO.SetPinLevel(GPIO.I2C_DATA, 1);
            GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);

            //Delay
            Delay(200000);
            // Each byte goes out most significant bit first, followed by an acknowledge clock and
            // a long pause before the next byte.
            for (int i = 0; i < NrOfBytes; i++)
            {

                for (int j = 0; j < 8; j++)
                {

                    GPIO.SetPinLevel(GPIO.I2C_DATA, ((Command[i] >> (7 - j)) & 0x01));
                    Delay(1000);
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                    Delay(1000);
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
                    Delay(1000);
                }
                //Set SDA as input
                GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, false);
                Delay(1000);
                //Set SCL high
                GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                Delay(1000);
                //Set SCL low
                GPIO.SetPinLevel(GPIO.I2C_CLK, 0);

                Delay(1000);
                //SDA as Output
                //Set SDA high
                GPIO.SetPinLevel(GPIO.I2C_DATA, 1);
                GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);
                //Delay
                Delay(200000);
            }
            // Ends with SCL high and SDA high, the idle state the next transaction's start
            // sequence expects.
            Delay(1000);
            //Set SCL High
            GPIO.SetPinLevel(GPIO.I2C_CLK, 1);


        }
        /// <summary>
        /// Bit-banged I2C master read into Receive_buffer. Every byte except the last is
        /// acknowledged by driving SDA low; the last is followed by SDA high so the module stops
        /// sending.
        /// </summary>
        private void SW_I2CBurstRead(byte SlaveAddress, int NrOfBytes)
        {
            //SDA low
            GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);
            GPIO.SetPinAltFn(GPIO.I2C_CLK, -1, true);

            GPIO.SetPinLevel(GPIO.I2C_DATA, 0);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
            Delay(1000);

            //Clear receive buffer
            for (int i = 0; i < 10; i++)
            {
                // Only indices 0 to 9 are zeroed here; each received byte is also zeroed
                // individually before its bits are assembled below.
                Receive_buffer[i] = 0;
            }
            // Same address bits as the write, but the direction bit below is 1, giving 0x05.
            for (int i = 0; i < 7; i++)
            {
                //SDA set bit = slave address
                GPIO.SetPinLevel(GPIO.I2C_DATA, ((SlaveAddress & 0xFF) >> (6 - i)) & 0x01);
                Delay(1000);
                GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                Delay(1000);
                GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
                Delay(1000);
            }
            // Set Read/Write bit = 1
            GPIO.SetPinLevel(GPIO.I2C_DATA, 1);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
            Delay(1000);
            //Set SDA as input
            GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, false);
            Delay(1000);
            //Set SCL High
            GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
            Delay(1000);
            //Set SDA as output
            GPIO.SetPinLevel(GPIO.I2C_DATA, 1);
            GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);

            //Delay
            Delay(200000);
            //Receive
            for (int j = 0; j < NrOfBytes; j++)
            {
                Receive_buffer[j] = 0;
                for (int i = 0; i < 8; i++)
                {
                    // SDA is released every bit and sampled while SCL is high, MSB first. For
                    // example, high levels on the first and last bits give 0x81.
                    GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, false);
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                    Delay(1000);
                    if (GPIO.GetPinLevel(GPIO.I2C_DATA) == true)
                    {
                        Receive_buffer[j] = System.Convert.ToByte(Receive_buffer[j] | (0x01 << (7 - i)));
                    }
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
                    Delay(1000);
                }
                // The last byte is answered with SDA high (no acknowledge), telling the module to
                // stop sending; every earlier byte gets SDA low as acknowledge.
                if (j == (NrOfBytes - 1))
                {
                    GPIO.SetPinLevel(GPIO.I2C_DATA, 1);
                    GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);
                    Delay(1000);
                    //Set SCL high
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                    Delay(1000);
                    //Set SCL low
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
                    Delay(1000);
                    GPIO.SetPinLevel(GPIO.I2C_DATA, 0);
                }
                else
                {
                    GPIO.SetPinLevel(GPIO.I2C_DATA, 0);
                    GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, true);
                    Delay(1000);
                    //Set SCL high
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                    Delay(1000);
                    //Set SCL low
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 0);
                    GPIO.SetPinLevel(GPIO.I2C_DATA, 0);
                    GPIO.SetPinAltFn(GPIO.I2C_DATA, -1, false);
                }

                Delay(1000);
                // After the last byte, SCL goes high while SDA is still low; the SDA rise at the
                // end then forms the stop condition.
                if (j == (NrOfBytes - 1))
                {
                    GPIO.SetPinLevel(GPIO.I2C_CLK, 1);
                }
                else
                {
                    // Between bytes there is a long pause before the next byte is clocked.
                    Delay(200000);
                }

            }
            Delay(1000);
            GPIO.SetPinLevel(GPIO.I2C_DATA, 1);

        }

        /// <summary>
        /// Spins through DelayTime empty iterations, so the actual wait depends on how fast the
        /// loop runs, not on a fixed time unit.
        /// </summary>
        private void Delay(int DelayTime)
        {
            for (int i = 0; i < DelayTime; i++)
            {

            }
        }

    }
}
