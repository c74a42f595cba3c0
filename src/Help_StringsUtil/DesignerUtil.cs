/*
 * Reports the running environment by checking whether the full name of the assembly that defines
 * Int32 ends with a fixed text; the two checks use different suffixes and are independent, so both
 * can return false.
 */
using System.Windows.Forms;
using System;

namespace Help_StringsUtil
{
    public class DesignerUtil
    {
        public static bool IsDesignTime()
        {
            System.Reflection.Assembly assy = typeof(Int32).Assembly;
            if (assy != null)
            {
                // Upper-casing first makes the match ignore case.
                if (assy.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsRunTime()
        {
            System.Reflection.Assembly assy = typeof(Int32).Assembly;
            if (assy != null)
            {
                if (assy.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
