/*
 * Both checks test whether the full name of the assembly defining int ends with a fixed
 * hexadecimal suffix, each its own, so both can return false.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace SpecialParameterPositionsUtil {
    public class DesignerUtil {

		public static bool IsDesignTime() {
			Assembly coreAssembly = typeof(int).Assembly;
			// Uppercasing the name first makes the suffix match ignore case.
			if ((object)coreAssembly != null && coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089")) {
				return true;
			}

			return false;
		}

		public static bool IsRunTime() {
			Assembly coreAssembly = typeof(int).Assembly;
			if ((object)coreAssembly != null && coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC")) {
				return true;
			}

			return false;
		}
	}
}
