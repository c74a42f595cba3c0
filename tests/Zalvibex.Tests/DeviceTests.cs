/*
 * Drives the serial and knob code against outside processes. A fixture creates a temporary working
 * directory, starts modules.py from the stubs folder there and waits for its COM3 link. The test
 * class using the fixture runs in that directory until Dispose kills the script and removes the
 * directory. One test opens its own pseudo-terminal as COM9 to feed exact bytes to Communication,
 * including a wrong CRC and a split frame. The other turns knob A through the knob command and
 * reads the count from Encoders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace Zalvibex.Tests
{
    /// <summary>
    /// Runs the stand-ins of stubs/ in a fresh working directory: the module simulator links
    /// COM1..COM3 there, and the platform library reads its knob and water files there.
    /// </summary>
    public class Devices : IDisposable
    {
        /// <summary>
        /// The stubs folder is found five levels above the test binaries, so this relative path
        /// depends on the build output layout.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/"));
        private readonly string OldDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random name per fixture keeps separate runs from sharing link or data files.
        /// </summary>
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "zalvibex-" + Path.GetRandomFileName());
        private readonly Process Simulator;

        public Devices()
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Dir).FullName);
            // Processes started later inherit the cleared variable, so python3 and sh run without
            // it.
            Environment.SetEnvironmentVariable("LD_PRELOAD", null);   // for the test host only
            Simulator = Process.Start(new ProcessStartInfo("python3", Stubs + "modules.py") { UseShellExecute = false });
            // Waits for the COM3 link in the working directory and gives up after about ten
            // seconds.
            Until(() => File.Exists("COM3"));
        }

        public void Dispose()
        {
            // The script is killed before its directory is left and then deleted with everything
            // in it.
            Simulator.Kill();
            Directory.SetCurrentDirectory(OldDir);
            Directory.Delete(Dir, true);
        }

        /// <summary>Runs a command of stubs/, e.g. Stub("knob", "A +3").</summary>
        public static void Stub(string Name, string Arguments)
        {
            // For example, Stub("knob", "A +3") runs sh <stubs>/knob A +3. ZALVIBEX_DIR passes the
            // test's working directory to the command, and the call blocks until the command
            // exits.
            ProcessStartInfo Start = new ProcessStartInfo("sh", Stubs + Name + " " + Arguments) { UseShellExecute = false };
            Start.EnvironmentVariables["ZALVIBEX_DIR"] = Directory.GetCurrentDirectory();
            Process.Start(Start).WaitForExit();
        }

        public static bool Until(Func<bool> Condition)
        {
            // Polls every 10 ms for at most 1000 rounds, about ten seconds, then checks once more.
            // The caller can therefore assert the final state rather than a timeout.
            for (int i = 0; i < 1000 && !Condition(); i++) Thread.Sleep(10);
            return Condition();
        }
    }

    [Collection("3 Devices")]
    public class DeviceTests : IClassFixture<Devices>
    {
        [Fact]
        public void Communication_drops_a_reply_whose_CRC_is_wrong_and_joins_a_split_one()
        {
            // A module of the test's own on COM9 answers the ID read twice, first with a wrong CRC.
            int Module = posix_openpt(2 | 0x100);   // O_RDWR | O_NOCTTY
            // grantpt and unlockpt make the slave side openable. Its device name is then linked as
            // COM9 in the working directory, so Communication opens it like the other ports.
            grantpt(Module);
            unlockpt(Module);
            symlink(Marshal.PtrToStringAnsi(ptsname(Module)), "COM9");
            Communication Port = new Communication(9, 1, 38400);
            int Replies = 0;
            Port.ValidMessageReceivedEvent += (s, e) => Replies++;
            Port.WriteCommand(new byte[] { 0x80 }, 0);
            // The CRC chains CRC8 over 0x80, 1, 1, starting from 0. Sending its complement gives a
            // frame of the same length with a wrong CRC.
            byte CRC = Globals.Calculate_CRC8(Globals.Calculate_CRC8(Globals.Calculate_CRC8(0, 0x80), 1), 1);
            write(Module, new byte[] { 0x80, 1, 1, (byte)~CRC }, (IntPtr)4);
            // Waiting for the bad CRC byte in the receive buffer proves the frame was read before
            // the count is checked. Without the wait, Replies == 0 could pass only because nothing
            // had arrived yet.
            Assert.True(Devices.Until(() => Port.Comm_rx_buffer[3] == (byte)~CRC));   // read
            Assert.Equal(0, Replies);                                                  // and dropped
            write(Module, new byte[] { 0x80, 1, 1, CRC }, (IntPtr)4);
            Assert.True(Devices.Until(() => Replies == 1));
            // A reply split over two reads is taken whole.
            Port.WriteCommand(new byte[] { 0x80 }, 0);
            // The same chain runs over 0x80, 2, 5, 6. The second byte matches the number of data
            // bytes that follow, as 1 did above.
            CRC = Globals.Calculate_CRC8(Globals.Calculate_CRC8(Globals.Calculate_CRC8(Globals.Calculate_CRC8(0, 0x80), 2), 5), 6);
            write(Module, new byte[] { 0x80, 2 }, (IntPtr)2);
            // The first two bytes must reach the buffer before the rest is written, so the frame
            // really arrives in two reads.
            Assert.True(Devices.Until(() => Port.Comm_rx_buffer[1] == 2));
            write(Module, new byte[] { 5, 6, CRC }, (IntPtr)3);
            Assert.True(Devices.Until(() => Replies == 2));
        }

        [Fact]
        public void Encoders_counts_a_knob_turn_up_and_down()
        {
            Encoders Knobs = new Encoders();
            // The thread runs in the background, so a scanner left running cannot keep the test
            // process alive.
            Thread Scanner = new Thread(Knobs.CheckEncoders) { IsBackground = true };
            Scanner.Start();
            try
            {
                Devices.Stub("knob", "A +3");
                Assert.True(Devices.Until(() => Knobs.RotaryValueA == 3));
                Devices.Stub("knob", "A -3");
                // Turning back by 3 returns to 0, so the count goes down as well as up, and knob B
                // stays at 0.
                Assert.True(Devices.Until(() => Knobs.RotaryValueA == 0));
                Assert.Equal(0, Knobs.RotaryValueB);
            }
            finally
            {
                // The main window's knob scanner reads the same pins later on.
                Scanner.Abort();
            }
        }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] data, IntPtr count);
    }
}
