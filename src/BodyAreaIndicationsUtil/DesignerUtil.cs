/*
 * Reports whether the core library that defines int has a full name ending in one of two fixed key
 * suffixes. IsDesignTime and IsRunTime each test one suffix and return false otherwise.
 */
using System;
using System.Reflection;

namespace BodyAreaIndicationsUtil
{
    public class DesignerUtil
    {
        public static bool IsDesignTime()
        {
            Assembly ass = typeof(int).Assembly;
            if (ass != null)
            {
                // Upper-casing the full name first makes the suffix match case-insensitive.
                if(ass.FullName.ToUpper().EndsWith("B77A5C561934E089"))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsRunTime()
        {
            Assembly ass = typeof(int).Assembly;
            if (ass != null)
            {
                if (ass.FullName.ToUpper().EndsWith("969DB8053D3322AC"))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
