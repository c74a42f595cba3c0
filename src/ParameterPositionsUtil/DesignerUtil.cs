/*
 * Reports which runtime the code runs on by checking the public key token at the end of the full
 * name of the assembly that defines int; each method compares against a different fixed token, so
 * at most one returns true and both can be false.
 */
using System;
using System.Reflection;

namespace ParameterPositionsUtil
{
	public class DesignerUtil
	{
		public static bool IsDesignTime()
		{
            Assembly coreAssembly = typeof(int).Assembly;
            // The full name is upper-cased before the suffix test, so a token reported in lower
            // case still matches.
            if ((coreAssembly != null) &&
                (coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089")))
            {
                return true;
            }
            return false;
		}

		public static bool IsRunTime()
        {
            Assembly coreAssembly = typeof(int).Assembly;
            if ((coreAssembly != null) &&
                (coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC")))
            {
                return true;
            }
            return false;
        }
    }
}
