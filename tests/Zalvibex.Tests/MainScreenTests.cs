/*
 * Drives the main window through touches at screen coordinates and checks the menus, lists, titles
 * and channel switching that result. The window comes from the MainScreen fixture, which
 * MemoryTests shares through the same collection. Each test therefore starts by selecting channel
 * A and going home. Anything a test adds to the data tables stays for the next test. Control state
 * is read through Screen.Ui and awaited through Screen.UntilUi, and touches go through
 * Screen.Touch with a template control and a point inside it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Zalvibex.Datafiles;
using Xunit;

namespace Zalvibex.Tests
{
    /// <summary>
    /// The main window with both channels and their menus, on the simulated modules.
    /// </summary>
    [Collection("4 Main screen")]
    public class MainScreenTests
    {
        /// <summary>
        /// xUnit hands in the same MainScreen for every test in the collection, while this class is
        /// created anew for each test.
        /// </summary>
        private readonly MainScreen Screen;
        private FormMain Main { get { return Screen.Main; } }

        public MainScreenTests(MainScreen Screen)
        {
            this.Screen = Screen;
            Screen.Select(Main.Channel_A);
            Screen.Home();
        }

        private Channel A { get { return Main.Channel_A; } }

        private string Title
        {
            // Reads FormMain's private instance field Title by reflection. If that field is
            // renamed, GetField returns null and every title check throws.
            get { return Screen.Ui(() => (string)typeof(FormMain).GetField("Title", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Main)); }
        }

        private FormLevel123 ListOf(FormMain.MenuType Menu)
        {
            // Any other menu, Therapies included, falls to the therapy list.
            switch (Menu)
            {
                case FormMain.MenuType.Objectives: return A.FormObjectives;
                case FormMain.MenuType.BodyArea: return A.FormBodyArea;
                case FormMain.MenuType.Indications: return A.FormIndications;
                case FormMain.MenuType.Cellular: return A.FormCellular;
                case FormMain.MenuType.Diagnostics: return A.FormDiagnostics;
                default: return A.FormTherapy;
            }
        }

        [Fact]
        public void Start_shows_both_channels_at_home_with_the_modules_detected()
        {
            // All four module flags must turn true within UntilUi's wait, not merely at the first
            // read.
            Assert.True(Screen.UntilUi(() => Main.ELTMod.ELT_Detected && Main.USMod.US_Detected && Main.LASMod.LAS_Detected && Main.VACMod.VAC_Detected));
            Assert.Equal(FormMain.MenuType.Home, Screen.Ui(() => A.Current_Menu));
            Assert.Equal(FormMain.MenuType.Home, Screen.Ui(() => Main.Channel_B.Current_Menu));
            // A lower child index is nearer the front in Windows Forms, so A's home must be drawn
            // over B's.
            Assert.True(Screen.Ui(() => A.FormHome.Visible && Main.Controls.GetChildIndex(A.FormHome) < Main.Controls.GetChildIndex(Main.Channel_B.FormHome)));
        }

        [Theory]
        [InlineData(83, 65, FormMain.MenuType.Objectives, 3, 1)]
        [InlineData(397, 65, FormMain.MenuType.BodyArea, 3, 1)]
        [InlineData(554, 65, FormMain.MenuType.Cellular, 1, 41)]
        [InlineData(711, 65, FormMain.MenuType.Diagnostics, 1, 27)]
        [InlineData(202, 210, FormMain.MenuType.Therapies, 1, 40)]
        public void Each_menu_lists_its_data_and_a_pick_reaches_the_treatment(int X, int Y, FormMain.MenuType Menu, int Picks, int ProgNr)
        {
            // X and Y hit the home button of Menu: (83, 65) opens Objectives and (202, 210) opens
            // Therapies.
            Screen.Touch(A.FormHome.GeneralTemplate, X, Y);
            Assert.Equal(Menu, Screen.Ui(() => A.Current_Menu));
            FormLevel123 List = ListOf(Menu);
            // The expected row count is the size of the table behind each menu. Therapies lists
            // the sub-therapies of therapy 1.
            int Rows = Screen.Ui(() => Menu == FormMain.MenuType.Objectives ? XmlData.XMLObjectives.SubObjective1.Count :
                Menu == FormMain.MenuType.BodyArea ? XmlData.XMLBodyAreaIndications.BodyArea.Count :
                Menu == FormMain.MenuType.Cellular ? XmlData.XMLCellular.CellularItem.Count :
                Menu == FormMain.MenuType.Diagnostics ? XmlData.XMLDiagnostics.Diagnostic.Count :
                XmlData.XMLTherapies.Therapy.FindByID(1).GetSubTherapyRows().Length);
            Assert.Equal(Rows, Screen.Ui(() => List.Items.Count));
            // Each pick takes the first row, down to the program.
            for (int i = 0; i < Picks; i++)
                Screen.Touch(ListOf(Screen.Ui(() => A.Current_Menu)).GeneralTemplate, 100, 30);
            Assert.Equal(FormMain.MenuType.Treatment, Screen.Ui(() => A.Current_Menu));
            Assert.Equal(ProgNr, Screen.Ui(() => A.SelectedProgramNumber));
        }

        [Fact]
        public void A_program_number_is_found_in_its_own_dataset()
        {
            Screen.Ui(() =>
            {
                // Program 1701 goes to the shared set and 1800 to the diagnostics set. The fifth
                // argument of 1701, which is 1, comes back below as m_hardwareProgramID.
                XmlData.XMLSharedPrograms.Program.AddProgramRow(1701, "Shared", "From a colleague", -1, 1, "", "", "", "");
                XmlData.XMLDiagnosticsPrograms.Program.AddProgramRow(1800, "Diagnostics", "Measured", -1, 30, "", "", "", "01.12.2026");
                Main.Channel_B.SelectedProgramNumber = 1701;
                Assert.Equal("From a colleague", Main.Channel_B.SelectedProgram.CustomProgramName);
                Assert.Equal(1, Main.Channel_B.m_hardwareProgramID);
                Main.Channel_B.SelectedProgramNumber = 1800;
                Assert.Equal("Measured", Main.Channel_B.SelectedProgram.CustomProgramName);
                // Program 4 is found in the factory set, whose row refers to string 2004.
                Main.Channel_B.SelectedProgramNumber = 4;
                Assert.Equal(2004, Main.Channel_B.SelectedProgram.StrNr);
                // Channel B is left with no program, -1, so later tests find it unset.
                Main.Channel_B.SelectedProgramNumber = -1;
            });
        }

        [Fact]
        public void Typing_on_the_keyboard_finds_an_indication()
        {
            Screen.Touch(A.FormHome.GeneralTemplate, 240, 65);
            Keyboard Keys = Screen.Ui(() => A.FormIndications.Controls.OfType<Keyboard>().Single());
            Assert.True(Screen.Ui(() => Keys.Visible));
            foreach (string Letter in new[] { "s", "p" })
            {
                // Each letter's key is the first key whose m_FullString starts with that letter.
                Key Pressed = Screen.Ui(() => Keys.Controls.OfType<Key>().First(k => k.m_FullString.StartsWith(Letter)));
                Screen.Ui(() =>
                {
                    // OnMouseDown and OnMouseUp are protected on Control, so reflection raises
                    // them as a left-button press and release at (5, 5).
                    typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(Pressed, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                    typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(Pressed, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                });
            }
            TextBox Search = Screen.Ui(() => A.FormIndications.Controls.OfType<TextBox>().Single());
            // Both presses must reach the search box, which then reads "sp".
            Assert.True(Screen.UntilUi(() => Search.Text == "sp"));
            // Each key is released again: the display holds no key down.
            byte[] Held = new byte[32];
            // XQueryKeymap fills 32 bytes, one bit for each of the 256 key codes. Any set bit
            // would mean a key is still down on the display.
            XQueryKeymap(XOpenDisplay(null), Held);
            Assert.All(Held, b => Assert.Equal(0, b));
            // The first row shown is the sprain: a touch on it lists its programs.
            Screen.Touch(A.FormIndications.GeneralTemplate, 100, 70);
            Assert.True(Screen.Ui(() => A.FormIndications.ShowLevel2List));
            // Level two lists the programs of that indication, in this order.
            Assert.Equal(new[] { "Ultrasound", "Phonophoresis" }, Screen.Ui(() => A.FormIndications.Items.Select(i => i.Text).ToArray()));
        }

        [System.Runtime.InteropServices.DllImport("libX11")] private static extern IntPtr XOpenDisplay(string Name);
        [System.Runtime.InteropServices.DllImport("libX11")] private static extern int XQueryKeymap(IntPtr Display, byte[] Keys);

        [Fact]
        public void A_search_without_a_match_shows_no_entry()
        {
            Screen.Touch(A.FormHome.GeneralTemplate, 240, 65);
            TextBox Search = Screen.Ui(() => A.FormIndications.Controls.OfType<TextBox>().Single());
            // The text is set directly, without the keyboard, and "x" must match no indication.
            Screen.Ui(() => Search.Text = "x");
            Screen.Touch(A.FormIndications.GeneralTemplate, 100, 70);
            // With no row at (100, 70), the touch opens no level-two list.
            Assert.False(Screen.Ui(() => A.FormIndications.ShowLevel2List));
        }

        [Fact]
        public void A_double_tap_on_a_program_opens_one_treatment_that_home_ends()
        {
            Screen.Touch(A.FormHome.GeneralTemplate, 70, 210);    // electrotherapy
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30); // low frequency
            // The second touch waits in the queue while the first one opens the treatment.
            Screen.Ui(() =>
            {
                // Sent in one Ui call with no wait between them, the two touches act as a double
                // tap on the same row.
                TestData.Touch(A.FormTherapy.GeneralTemplate, 100, 30);
                TestData.Touch(A.FormTherapy.GeneralTemplate, 100, 30);
            });
            Assert.True(Screen.Ui(() => A.FormTreatment.Visible && A.SelectedTherapyType == Channel.TherapyTypes.ET));
            // Home ends the treatment, and the therapy type goes back to None.
            Screen.Touch(Main.TitleTemplate, 40, 20);             // home
            Assert.True(Screen.Ui(() => A.Current_Menu == FormMain.MenuType.Home && A.SelectedTherapyType == Channel.TherapyTypes.None));
        }

        [Fact]
        public void Back_from_a_treatment_shows_the_lower_level_with_its_title()
        {
            Screen.Touch(A.FormHome.GeneralTemplate, 70, 210);    // electrotherapy
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30); // low frequency
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30); // TENS
            Screen.Touch(Main.TitleTemplate, 115, 20);            // back
            // Back from TENS shows the low-frequency level, and the title follows it.
            Assert.Equal("Low frequency", Title);
            Screen.Touch(Main.TitleTemplate, 40, 20);
            Screen.Touch(A.FormHome.GeneralTemplate, 240, 65);    // indications
            Screen.Touch(A.FormIndications.GeneralTemplate, 100, 70);
            Screen.Touch(A.FormIndications.GeneralTemplate, 100, 30);
            Screen.Touch(Main.TitleTemplate, 115, 20);
            // Back from an indication's program shows that indication's level, with its name as
            // the title.
            Assert.Equal("Arthrosis", Title);
        }

        [Fact]
        public void Touching_output_B_shows_the_menu_of_channel_B()
        {
            Screen.Touch(A.FormHome.GeneralTemplate, 730, 210);   // phonophoresis on A
            Screen.Touch(Main.OutputCHB, 100, 100);
            // Touching an output selects its channel.
            Assert.Same(Main.Channel_B, Screen.Ui(() => Main.SelectedChannel));
            // B's home must now be in front of A's therapy list. Touching output A must then
            // reverse the order.
            Assert.True(Screen.Ui(() => Main.Controls.GetChildIndex(Main.Channel_B.FormHome) < Main.Controls.GetChildIndex(A.FormTherapy)));
            Screen.Touch(Main.OutputCHA, 100, 100);
            Assert.True(Screen.Ui(() => Main.Controls.GetChildIndex(A.FormTherapy) < Main.Controls.GetChildIndex(Main.Channel_B.FormHome)));
        }

        [Fact]
        public void Back_climbs_the_levels_and_home_returns()
        {
            Screen.Touch(A.FormHome.GeneralTemplate, 70, 210);    // electrotherapy
            Screen.Touch(A.FormTherapy.GeneralTemplate, 100, 30); // low frequency
            // The low-frequency level lists three entries and the electrotherapy level above it
            // four. A second back reaches home.
            Assert.Equal(3, Screen.Ui(() => A.FormTherapy.Items.Count));
            Screen.Touch(Main.TitleTemplate, 115, 20);            // back
            Assert.Equal(4, Screen.Ui(() => A.FormTherapy.Items.Count));
            Screen.Touch(Main.TitleTemplate, 115, 20);
            Assert.Equal(FormMain.MenuType.Home, Screen.Ui(() => A.Current_Menu));
            Screen.Touch(A.FormHome.GeneralTemplate, 711, 65);    // diagnostics
            Screen.Touch(Main.TitleTemplate, 40, 20);             // home
            Assert.Equal(FormMain.MenuType.Home, Screen.Ui(() => A.Current_Menu));
            // Home must also hide the diagnostics list, not only change the menu value.
            Assert.True(Screen.Ui(() => A.FormHome.Visible && !A.FormDiagnostics.Visible));
        }
    }
}
