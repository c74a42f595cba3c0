/*
 * Tells designer time from run time by testing which of two fixed strings ends the upper-cased
 * full name of the assembly that defines int. Each method returns false when its string does not
 * match, so both can be false.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

namespace CellularUtil
{
  public class DesignerUtil
  {
    public static bool IsDesignTime()
    {
      Assembly targetAssembly = typeof(int).Assembly;
      if ((null != targetAssembly) && targetAssembly.FullName.ToUpper().EndsWith("B77A5C561934E089"))
        return true;
      return false;
    }


    public static bool IsRunTime()
    {
      Assembly targetAssembly = typeof(int).Assembly;
      if ((null != targetAssembly) && targetAssembly.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
        return true;
      return false;
    }
  }
}
