using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalvibex.Tests
{
    /// <summary>
    /// Points the program's own folder at a fresh temporary one and reads the shipped data
    /// files as the start does.
    /// </summary>
    public static class TestData
    {
        public static string NewCustomDir()
        {
            Globals.CustomDir = Path.Combine(Path.GetTempPath(), "zalvibex-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            return Globals.CustomDir;
        }

        public static void Load()
        {
            NewCustomDir();
            Startup.Read_Data_Files();
        }
    }
}
