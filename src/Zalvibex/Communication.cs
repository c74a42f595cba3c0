using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;

namespace Zalvibex
{
    /// <summary>
    /// Frames messages to one module over a serial port as address, command, data length, data and
    /// a CRC8 over all preceding bytes.
    /// </summary>
    public class Communication
    {
        private const Int32 BUFFER_SIZE = 100;

        private Int32 ComPortNr;
        private Byte Module_Address;
        private SerialPort ComPort;
        public event EventHandler<EventArgs> ValidMessageReceivedEvent;

        public Boolean Write_Routine_Ready = true;
        public Byte[] Comm_rx_buffer = new Byte[BUFFER_SIZE];
        private Byte Last_Command;
        private Int32 Received = 0;

        public Communication(Int32 ComPortNr, Byte Module_Address, Int32 Baudrate)
        {
            this.ComPortNr = ComPortNr;
            this.Module_Address = Module_Address;
            String ComString = "COM" + ComPortNr.ToString();
            ComPort = new SerialPort(ComString, Baudrate, Parity.None, 8, StopBits.One);
            // Both buffers match the frame buffer size; a frame must fit in 100 bytes, so
            // NrOfWriteBytes may be at most 96.
            ComPort.WriteBufferSize = BUFFER_SIZE;   // setting of output buffer
            ComPort.ReadBufferSize = BUFFER_SIZE;    // setting of input buffer
            ComPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);   // open event
            ComPort.Open();  // open serial port
            for (Int32 i = 0; i < BUFFER_SIZE; i++) { Comm_rx_buffer[i] = 0; }
            // Mono never raises DataReceived, so there a thread hands each reply to the handler.
            if (Type.GetType("Mono.Runtime") != null)
                new Thread(Poll_Replies) { IsBackground = true }.Start();
        }

        public void WriteCommand(Byte[] Command, Int32 NrOfWriteBytes)
        {
            Write_Routine_Ready = false;
            Byte[] comm_tx_buffer = new Byte[BUFFER_SIZE];
            Byte CRC = 0;

            // Kept so a reply can be matched to the command that caused it.
            Last_Command = Command[0];

            comm_tx_buffer[0] = Module_Address;  // address of module - first byte
            CRC = Globals.Calculate_CRC8(CRC, comm_tx_buffer[0]);
            comm_tx_buffer[1] = Command[0];     // command - second byte from upper calling function
            CRC = Globals.Calculate_CRC8(CRC, comm_tx_buffer[1]);
            comm_tx_buffer[2] = (Byte)NrOfWriteBytes; // number of bytes to send - third byte
            CRC = Globals.Calculate_CRC8(CRC, comm_tx_buffer[2]);

            for (Int32 i = 0; i < NrOfWriteBytes; i++)
            {
                // Command[0] is the command byte, so data starts at Command[1]; Command must hold
                // NrOfWriteBytes + 1 bytes.
                comm_tx_buffer[3 + i] = Command[1 + i];   // additional data for given command (command itself is not taken from this buffer)
                CRC = Globals.Calculate_CRC8(CRC, comm_tx_buffer[3 + i]);
            }
            comm_tx_buffer[NrOfWriteBytes + 3] = CRC;   // CRC as last byte

            // Total length is 3 header bytes, the data and the CRC; for example 2 data bytes send
            // 6 bytes.
            ComPort.Write(comm_tx_buffer, 0, 4 + NrOfWriteBytes);
            Write_Routine_Ready = true;
        }

        public void DataReceivedHandler(Object sender, SerialDataReceivedEventArgs e)
        {
            Byte CRC = 0;

            try
            {
                // Reads everything pending behind the bytes of a frame begun in an earlier event.
                Int32 NrOfReadBytes = Received + ComPort.Read(Comm_rx_buffer, Received, ComPort.BytesToRead);
                Received = 0;

                // A frame of command, length, data and CRC waits for its rest.
                if ((NrOfReadBytes >= 2) && (NrOfReadBytes < Comm_rx_buffer[1] + 3))
                {
                    Received = NrOfReadBytes;
                    return;
                }


                if (NrOfReadBytes == 1)  // Status response from APEX 404 and NeoDIA module - without CRC - invalid messages only
                {
                    ValidMessageReceivedEvent(this, e);
                }
                else
                {
                    CRC = 0;

                    // The CRC covers all bytes but the last received one.
                    for (Int32 i = 0; i < NrOfReadBytes - 1; i++)
                    {
                        CRC = Globals.Calculate_CRC8(CRC, Comm_rx_buffer[i]);
                    }
                    // Comm_rx_buffer[1] is the data length, so the CRC is expected at index length
                    // + 2 after the command and length bytes.
                    if ( Comm_rx_buffer[0] == Last_Command &&
                        Comm_rx_buffer[Comm_rx_buffer[1] + 2] == CRC) 
                    {
                        ValidMessageReceivedEvent(this, e);
                    }
                    else if( Comm_rx_buffer[0] == 132 )
                    {
                        ValidMessageReceivedEvent(this, e);
                    }
                }
            }
            catch
            {
                // Any error while reading or checking drops all pending input so the next frame
                // starts clean.
                Received = 0;
                ComPort.DiscardInBuffer();
            }
        }

        /// <summary>
        /// Calls DataReceivedHandler once bytes are pending and their count has stayed the same
        /// for one 5 ms poll, so a reply is read whole; never with nothing pending.
        /// </summary>
        private void Poll_Replies()
        {
            Int32 Pending = 0;
            while (ComPort.IsOpen)
            {
                Thread.Sleep(5);
                Int32 NrOfBytes = ComPort.BytesToRead;
                if (NrOfBytes > 0 && NrOfBytes == Pending)
                {
                    DataReceivedHandler(ComPort, null);
                    NrOfBytes = 0;
                }
                Pending = NrOfBytes;
            }
        }
    }

}
