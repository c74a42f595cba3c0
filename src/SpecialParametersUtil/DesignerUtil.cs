/*
 * Two static checks classify the runtime by whether the full name of the assembly that defines int
 * ends with a fixed hex string. Because the two strings differ, at most one check can be true.
 */
using System;
using System.Windows.Forms.VisualStyles;
using GLib.UI.Layout;
using System.Reflection;
using Zalvibex;

namespace SpecialParametersUtil
{
    public class DesignerUtil
    {
        public static bool IsDesignTime()
        {
            Assembly assem = typeof(int).Assembly;

            // Only the name is upper-cased, so the literal must stay upper case for a match.
            if (assem != null && assem.FullName.ToUpper().EndsWith("B77A5C561934E089"))
            {
                return true;
            }
            return false;
        }

        public static bool IsRunTime()
        {
            Assembly assem = typeof(int).Assembly;

            if (assem != null && assem.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
            {
                return true;
            }
            return false;
        }
    }
}
