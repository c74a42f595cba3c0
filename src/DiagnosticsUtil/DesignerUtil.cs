using System;
using System.Reflection;

namespace DiagnosticsUtil
{
    /// <summary>
    /// This class provides "runtime design mode" detection for 
    /// situations such as the custom Control classes when they
    /// are losaded onto a designer form.  
    /// </summary>
    /// <remarks>
    /// In other words, this is a way to determine whether to render a UI user control as UI
    /// vs. rendering as a representative/simulation of UI. When rendering
    /// as a stand-in for UI at design
    /// time, we want to avoid doing such things as instantiating
    /// a DataSet since the designer <b>will not cleanup</b> our
    /// managed resources when they user closes the designer form.
    /// </remarks>
    public class DesignerUtil
    {
        /// <summary>
        /// Returns true only when the assembly holding System.Int32 has a full name ending in this
        /// token, so the answer reflects which runtime the core library comes from.
        /// </summary>
        public static bool IsDesignTime()
        {
            Assembly a = typeof(int).Assembly;
            // FullName ends with the public key token, and ToUpper makes the match
            // case-insensitive.
            if (a != null && a.FullName.ToUpper().EndsWith("B77A5C561934E089"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is not the negation of IsDesignTime: if the core library matches neither token,
        /// both methods return false.
        /// </summary>
        public static bool IsRunTime()
        {
            Assembly a = typeof(int).Assembly;
            if (a != null && a.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
            {
                return true;
            }

            return false;
        }
    }
}
