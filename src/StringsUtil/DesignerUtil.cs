/*
 * Tells run environments apart by which fixed token ends the full name of the assembly that
 * defines int.
 */
namespace StringsUtil
{
	
	/// <summary>
	/// Des wichtige Helfer.
	/// </summary>
	public class DesignerUtil
	{
		/// <summary>
		/// The name is uppercased so the compare ignores case; the two methods test different
		/// tokens, so both can return false.
		/// </summary>
		public static bool IsDesignTime() 
		{ 
			System.Reflection.Assembly a = typeof(int).Assembly; 
			if (a != null && a.FullName.ToUpper().EndsWith("B77A5C561934E089")) 
				return(true); 
			return(false); 
		}
		public static bool IsRunTime() 
		{ 
			System.Reflection.Assembly a = typeof(int).Assembly; 
			if (a != null && a.FullName.ToUpper().EndsWith("969DB8053D3322AC")) 
				return(true); 
			return(false); 
		}
	}
}
