/*
 * Tells design time from run time by checking which assembly defines int: each method upper-cases
 * that assembly's full name and tests its ending against a fixed suffix, so at most one method
 * returns true.
 */
namespace ObjectivesUtil
{
    public class DesignerUtil
    {
        public static bool IsDesignTime()
        {
            System.Reflection.Assembly e = typeof(int).Assembly;
            if (e != null)
            {
                // Upper-casing first lets the suffix match whatever case the name's trailing token
                // uses.
                if (e.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                {
                    //-> We are in DESIGNER DisignTime
                    return true;
                }
            }

            return false;
        }
        
        public static bool IsRunTime()
        {
            System.Reflection.Assembly e = typeof(int).Assembly;

            if (e != null)
            {
                // This is the same test with a different suffix, so both methods return false when
                // neither suffix matches.
                if (e.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                {
                    //-> We are in RUNTIME
                    return true;
                }
            }
            
            return false;
        }
    }
}
