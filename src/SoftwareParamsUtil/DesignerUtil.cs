/*
 * Reports which core library is loaded by checking the assembly that defines Int32; each method
 * tests whether its upper-cased full name ends with a fixed hex suffix.
 */
using System;
using System.Reflection;

namespace SoftwareParamsUtil
{
    public class DesignerUtil
    {
        /// <summary>
        /// 供组件调用，以判断当前代码是在"Design Time"执行还是"Run Time"执行
        /// </summary>
        public static bool IsDesignTime()
        {
            Assembly systemAssembly = typeof(System.Int32).Assembly;
            if (systemAssembly != null)
            {
                // ToUpper makes the match ignore case; any other ending falls through to false.
                if (systemAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 供组件调用，以判断当前代码是在"Design Time"执行还是"Run Time"执行
        /// </summary>
        public static bool IsRunTime()
        {
            Assembly systemAssembly = typeof(System.Int32).Assembly;
            if (systemAssembly != null)
            {
                // The suffix differs from the one in IsDesignTime, so at most one method returns
                // true.
                if (systemAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
