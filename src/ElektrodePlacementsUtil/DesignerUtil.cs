/*
 * Reports which runtime is loaded by checking how the upper-cased full name of the assembly that
 * defines Int32 ends; each method tests its own suffix, so at most one returns true, and both can
 * return false.
 */
using System;

namespace ElektrodePlacementsUtil
{
    public class DesignerUtil
    {
        public static bool IsDesignTime()
        {
            System.Reflection.Assembly assembly = typeof(Int32).Assembly;
            if (assembly != null && assembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                return true;

            return false;
        }
        public static bool IsRunTime()
        {
            System.Reflection.Assembly assembly = typeof(Int32).Assembly;
            if (assembly != null && assembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                return true;

            return false;
        }

    }
}
