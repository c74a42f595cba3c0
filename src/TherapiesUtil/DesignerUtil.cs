/*
 * Reports design time or run time by checking whether the upper-cased full name of the assembly
 * defining Int32 ends with a fixed suffix.
 */
using System;
using System.Windows;

namespace TherapiesUtil
{
	public class DesignerUtil
	{
		public static Boolean IsDesignTime()
			{
			System.Reflection.Assembly coreAssembly = typeof( Int32 ).Assembly;
			if( null != coreAssembly && coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
				return true;
			return false;
			}

		public static Boolean IsRunTime()
			{
			System.Reflection.Assembly coreAssembly = typeof( Int32 ).Assembly;
			// This suffix differs from the one in IsDesignTime, so both methods return false when
			// neither suffix matches.
			if( null != coreAssembly && coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
				return true;
			return false;
			}
	}
}
