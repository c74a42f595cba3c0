/*
 * Both checks look at the assembly that defines int and test whether its full name ends with a
 * fixed token, so the answer depends only on the loaded core library.
 */
using System;
using System.Windows.Forms;

namespace ProgramParametersUtil
{
    public class DesignerUtil
    {
        /// <summary>
        /// 判断当前是否运行在设计时
        /// </summary>
        public static bool IsDesignTime()
        {
            System.Reflection.Assembly coreAssembly = typeof(int).Assembly;
            if (coreAssembly != null)
            {
                // ToUpper lets lowercase letters in the full name still match the uppercase token.
                if (coreAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsRunTime()
        {
            System.Reflection.Assembly coreAssembly = typeof(int).Assembly;
            if (coreAssembly != null)
            {
                // Uses the same test as IsDesignTime with a different token, so both methods
                // return false when neither token matches.
                if (coreAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
