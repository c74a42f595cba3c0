/*
 * Reads the manufacturing date, hardware code and serial number from the EEPROM through
 * Application calls, and writes a hardware code back. Each reader fills a StringBuilder only when
 * GetCPUType matches one value, then cuts a fixed byte count from the result. Any exception gives
 * a fallback string.
 */
using System.Text;

namespace Zalvibex
{
    internal static class Eeprom
    {
        public static string Read_MFG_Date()
        {
            try
            {
                StringBuilder StrBld_MFG_Date = new StringBuilder(8);

                // On another CPU type the builder stays empty, so GetString below lacks 8 bytes
                // and throws. The catch then returns the empty string.
                if (Application.GetCPUType() == 68287497)
                {
                    Application.Eeprom_Read_MFG_Date(StrBld_MFG_Date);
                }
                return Encoding.ASCII.GetString(Encoding.Unicode.GetBytes(StrBld_MFG_Date.ToString()), 0, 8);
            }
            catch
            {
                return "";
            }

        }

        public static string Read_HW_Code()
        {
            try
            {
                StringBuilder StrBld_HW_Code = new StringBuilder(4);

                if (Application.GetCPUType() == 68287497)
                {
                    Application.Eeprom_Read_HW_Code(StrBld_HW_Code);
                }
                // Takes the first 4 bytes of the UTF-16 encoding and decodes them as ASCII; fewer
                // bytes throw, and the catch returns "XXXX".
                return Encoding.ASCII.GetString(Encoding.Unicode.GetBytes(StrBld_HW_Code.ToString()), 0, 4);
            }
            catch
            {
                return "XXXX";
            }
        }

        public static string Read_SN_Number()
        {
            try
            {
                StringBuilder StrBld_HW_SN = new StringBuilder(8);

                if (Application.GetCPUType() == 68287497)
                {
                    Application.Eeprom_Read_SN_Number(StrBld_HW_SN);
                }
                return Encoding.ASCII.GetString(Encoding.Unicode.GetBytes(StrBld_HW_SN.ToString()), 0, 8);
            }
            catch
            {
                return "";
            }
        }

        public static void Write_HW_Code(string HW_Code)
        {
            // Unlike the readers, this has no try, so exceptions reach the caller.
            Application.Eeprom_Write_HW_Code(Encoding.ASCII.GetBytes(HW_Code));
        }
    }
}
