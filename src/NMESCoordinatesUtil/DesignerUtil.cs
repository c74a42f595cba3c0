using System;
using System.Reflection;

namespace NMESCoordinatesUtil
{
    /// <summary>
    /// Tells which core library the process runs on by the token that ends the full name of the
    /// assembly holding int.
    /// </summary>
    public class DesignerUtil
    {
        /// <summary>
        /// True only when that full name ends with this token. Any other name, or no assembly,
        /// gives false.
        /// </summary>
        public static bool IsDesignTime()
        {
            Assembly	coreAssembly;
			
            coreAssembly = typeof (int).Assembly;		//random value type to get hold of the core library assembly

            if(coreAssembly != null) 
            {
                if(coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only for the second token. Both checks can be false at once, so one is not the
        /// negation of the other.
        /// </summary>
        public static bool IsRunTime()
        {
            Assembly	coreAssembly;
	
            coreAssembly = typeof (int).Assembly;		//random value type to get hold of the core library assembly

            if(coreAssembly != null) 
            {
                if(coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                    return true;
            }
            return false;
        }

    }
}
