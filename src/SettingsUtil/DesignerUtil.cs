/*
 * Reports whether the assembly that defines int has a full name ending in a fixed hex suffix,
 * compared in upper case; IsDesignTime and IsRunTime each test a different suffix.
 */
using System;

namespace SettingsUtil
{
    public class DesignerUtil
    {
        public static bool IsDesignTime()
        {
            System.Reflection.Assembly coreAssembly = typeof(int).Assembly;
            if (coreAssembly != null)
            {
                // Upper-casing the full name makes the suffix test case-insensitive; a name ending
                // in neither suffix makes both methods return false.
                if (coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                { return true; }
            }
            return false;
        }

        public static bool IsRunTime()
        {
            System.Reflection.Assembly coreAssembly = typeof(int).Assembly;
            if (coreAssembly != null)
            {
                if (coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                { return true; }
            }
            return false;
        }
    }
}
