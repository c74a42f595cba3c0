/*
 * Reports which of two fixed suffixes ends the full name of the assembly that defines Int32. The
 * two suffixes differ, so at most one method returns true, and both return false when neither
 * suffix matches.
 */
using System;

using System.Reflection;


namespace AnatomicalLibUtil {
    public class DesignerUtil {
        public static bool IsDesignTime() {
            Assembly coreAssembly = typeof(System.Int32).Assembly;
            if (!(coreAssembly == null)) {
                // ToUpper makes the suffix match ignore the case of the name.
                if (coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089")) {
                    return true;
                }
            }
            return false;
        }

        public static bool IsRunTime() {
            Assembly coreAssembly = typeof(System.Int32).Assembly;
            if (!(coreAssembly == null)) {
                if (coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC")) {
                    return true;
                }
            }
            // False also covers an assembly whose full name ends with neither suffix.
            return false;
        }
    }
}
