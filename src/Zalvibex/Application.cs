using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalvibex
{
    /// <summary>
    /// Calls into the device's operating system (Windows CE, coredll.dll) and its board library.
    /// </summary>
    public static class Application
    {
        #region Operating system

        [DllImport("coredll.dll")]
        public static extern void keybd_event(byte vk, byte scan, int flags, int extra);

        [DllImport("coredll.dll")]
        public static extern int waveOutSetVolume(IntPtr hwo, int volume);

        #endregion

        #region Board

        // Only CPU type 68287497 has the EEPROM (see Eeprom).
        [DllImport("board.dll")]
        public static extern int GetCPUType();

        [DllImport("board.dll")]
        public static extern void Eeprom_Read_MFG_Date(StringBuilder Date);

        [DllImport("board.dll")]
        public static extern void Eeprom_Read_HW_Code(StringBuilder Code);

        [DllImport("board.dll")]
        public static extern void Eeprom_Read_SN_Number(StringBuilder Number);

        [DllImport("board.dll")]
        public static extern void Eeprom_Write_HW_Code(byte[] Code);

        #endregion
    }
}
