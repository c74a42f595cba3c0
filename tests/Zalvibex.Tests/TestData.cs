using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Zalvibex.Tests.ByName", "Zalvibex.Tests")]

namespace Zalvibex.Tests
{
    /// <summary>
    /// Points the program's own folder at a fresh temporary one, in place of the one before, and
    /// reads the shipped data files as the start does.
    /// </summary>
    public static class TestData
    {
        public static string NewCustomDir()
        {
            if (Globals.CustomDir.StartsWith(Path.GetTempPath()) && Directory.Exists(Globals.CustomDir))
                Directory.Delete(Globals.CustomDir, true);
            Globals.CustomDir = Path.Combine(Path.GetTempPath(), "zalvibex-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            return Globals.CustomDir;
        }

        public static void Load()
        {
            NewCustomDir();
            Startup.Read_Data_Files();
        }

        /// <summary>
        /// A touch at a point of a control, as the touch screen gives it.
        /// </summary>
        public static void Touch(Control Target, int X, int Y)
        {
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Target, new object[] { new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0) });
        }
    }

    /// <summary>
    /// Test collections run in the order of their names: the data and wizard tests before the
    /// main window, which keeps the modules' loops running until the end.
    /// </summary>
    public class ByName : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> Collections)
        {
            return Collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// The program as it starts after the wizard: the module simulator in a fresh working
    /// directory, a copy of the shipped data there, and FormMain running on its own UI thread.
    /// </summary>
    public class MainScreen : IDisposable
    {
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/"));
        public FormMain Main;
        private readonly string OldDir = Directory.GetCurrentDirectory();
        private readonly string Dir;

        public MainScreen()
        {
            Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalvibex-" + Path.GetRandomFileName())).FullName;
            Directory.SetCurrentDirectory(Dir);
            Directory.CreateDirectory("Datafiles");
            foreach (string File in Directory.GetFiles(Globals.DatafilesDir))
                System.IO.File.Copy(File, Path.Combine("Datafiles", Path.GetFileName(File)));
            Globals.DatafilesDir = Path.Combine(Dir, "Datafiles") + Path.DirectorySeparatorChar;
            Environment.SetEnvironmentVariable("ZALVIBEX_DIR", Dir);
            Process.Start(new ProcessStartInfo("python3", Stubs + "modules.py") { UseShellExecute = false });
            Until(() => File.Exists("COM3"));
            TestData.Load();
            ManualResetEvent Started = new ManualResetEvent(false);
            Thread UI = new Thread(() =>
            {
                Main = new FormMain();
                Main.Load += (s, e) => Started.Set();
                System.Windows.Forms.Application.Run(Main);
            });
            UI.SetApartmentState(ApartmentState.STA);
            UI.IsBackground = true;
            UI.Start();
            Started.WaitOne(20000);
        }

        /// <summary>
        /// The simulator ends with the test host; the modules' loops keep talking to it. The
        /// temporary folders go.
        /// </summary>
        public void Dispose()
        {
            Ui(() => Main.Close());
            Directory.SetCurrentDirectory(OldDir);
            Directory.Delete(Dir, true);
            Directory.Delete(Globals.CustomDir, true);
        }

        public void Ui(Action Action)
        {
            Main.Invoke(Action);
        }

        public T Ui<T>(Func<T> Function)
        {
            return (T)Main.Invoke(Function);
        }

        /// <summary>
        /// Waits for a condition read on the UI thread.
        /// </summary>
        public bool UntilUi(Func<bool> Condition, int Milliseconds = 10000)
        {
            return Until(() => Ui(Condition), Milliseconds);
        }

        public static bool Until(Func<bool> Condition, int Milliseconds = 10000)
        {
            for (int i = 0; i < Milliseconds / 20 && !Condition(); i++) Thread.Sleep(20);
            return Condition();
        }

        public void Touch(Control Target, int X, int Y)
        {
            Ui(() => TestData.Touch(Target, X, Y));
        }

        public void Select(Channel CH)
        {
            Ui(() => Main.Select_Channel(CH));
        }

        /// <summary>
        /// Both channels back at Home, as the Home button leaves them.
        /// </summary>
        public void Home()
        {
            foreach (Channel CH in new[] { Main.Channel_A, Main.Channel_B })
                Ui(() => { if (CH.Current_Menu != FormMain.MenuType.Home) CH.GotoMenu(FormMain.MenuType.Home, true, false, true); });
        }

        /// <summary>
        /// Runs a command of stubs/, e.g. Stub("knob", "A +3").
        /// </summary>
        public static void Stub(string Name, string Arguments)
        {
            Process.Start(new ProcessStartInfo("sh", Stubs + Name + " " + Arguments) { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Turns a knob, e.g. Knob("A +3"), once the program has sent the modules the set-up it
        /// queued for them: a turn before it would reach them ahead of the picked program.
        /// </summary>
        public void Knob(string Arguments)
        {
            UntilUi(() =>
            {
                ELTModule ELT = Main.ELTMod;
                USModule US = Main.USMod;
                return !(ELT.bSelect_Program_CHA || ELT.bSelect_Program_CHB || ELT.bSet_Parameters_CHA || ELT.bSet_Parameters_CHB ||
                    ELT.bSet_Time_CHA || ELT.bSet_Time_CHB || ELT.bEnd_CHA || ELT.bEnd_CHB ||
                    US.bSet_Parameters != -1 || US.bEnd || US.bStart_Waiting);
            });
            Stub("knob", Arguments);
        }
    }

    [CollectionDefinition("4 Main screen")]
    public class MainScreenCollection : ICollectionFixture<MainScreen>
    {
    }
}
