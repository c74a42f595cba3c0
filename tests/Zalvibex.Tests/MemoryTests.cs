/*
 * Drives channel A's program memory through touches and checks each outcome in the XML files on
 * disk: save, overwrite, growing a sequence, save as default, rename, delete, move, sort and load.
 * The constructor returns the shared window to channel A at home and clears the whole memory, so
 * each test starts from an empty memory. Treat_And_Open_Save reaches the save screen from a TENS
 * treatment with a chosen time. Stored_Programs puts ready programs into memory and opens it for
 * loading. Stored reads the custom program file back from disk.
 */
using System.Linq;
using Zalvibex.Datafiles;
using Xunit;

namespace Zalvibex.Tests
{
    /// <summary>
    /// The program memory of channel A: each change lands in its file.
    /// </summary>
    [Collection("4 Main screen")]
    public class MemoryTests
    {
        private readonly MainScreen Screen;
        private FormMain Main { get { return Screen.Main; } }
        private Channel A { get { return Main.Channel_A; } }
        private FormMemory Memory { get { return Main.Channel_A.FormMemory; } }

        public MemoryTests(MainScreen Screen)
        {
            this.Screen = Screen;
            Screen.Select(A);
            Screen.Home();
            Screen.Ui(() =>
            {
                // The window and data tables outlive each test, so clearing the memory and
                // resetting Mem_Path and Copy_Channels keeps one test's saves and settings out of
                // the next.
                XmlData.Clear_Complete_Memory();
                XmlData.SoftwareParams.Par[0].Mem_Path = 0;
                XmlData.SoftwareParams.Par[0].Copy_Channels = false;
            });
        }

        private void Touch(int X, int Y)
        {
            Screen.Touch(Memory.GeneralTemplate, X, Y);
        }

        private void Type(string Letters)
        {
            // These are the screen points of the keys A, B and C, indexed by Letter - 'A'. "B"
            // gives index 1 and a touch at (310, 280), and a letter outside A to C falls outside
            // the array.
            int[][] Keys = { new[] { 34, 224 }, new[] { 310, 280 }, new[] { 218, 280 } };   // A, B, C
            foreach (char Letter in Letters)
                Touch(Keys[Letter - 'A'][0], Keys[Letter - 'A'][1]);
        }

        /// <summary>
        /// TENS on channel A with the given treatment time, then the save button.
        /// </summary>
        private void Treat_And_Open_Save(int Seconds)
        {
            Screen.Ui(() =>
            {
                A.SelectedProgramNumber = 1;
                A.GotoMenu(FormMain.MenuType.Treatment, true, false, true);
            });
            Screen.Touch(A.FormTreatment.ParamsTemplate, 100, 100);
            // The time is put straight into the editor and taken by the touch at (240, 195). Later
            // checks find it as P1 of the first step.
            Screen.Ui(() => A.FormTreatment.FormParams.EditedValue = Seconds);
            Screen.Touch(A.FormTreatment.FormParams.ParamTemplate, 240, 195);
            // The title touch at (685, 20) must open the save menu, or the test stops here.
            Screen.Touch(Main.TitleTemplate, 685, 20);
            Assert.Equal(FormMain.MenuType.MemorySave, Screen.Ui(() => A.Current_Menu));
        }

        private static Programs Stored()
        {
            // A new dataset read from disk shows what was written, not the tables in memory. With
            // no file it stays empty, so FindByID gives null.
            Programs File = new Programs();
            if (System.IO.File.Exists(Globals.CustomDir + "CustomPrograms.xml"))
                File.ReadXml(Globals.CustomDir + "CustomPrograms.xml");
            return File;
        }

        /// <summary>
        /// Programs 1000 and up of the memory, each a copy of TENS, then the memory opened to load.
        /// </summary>
        private void Stored_Programs(params string[] Names)
        {
            Screen.Ui(() =>
            {
                for (int i = 0; i < Names.Length; i++)
                {
                    Programs.ProgramRow Row = XmlData.XMLCustomPrograms.Program.AddProgramRow(1000 + i, "OwnProgram", Names[i], -1, 1, "", "", "", "");
                    Programs.SequenceRow Step = XmlData.XMLCustomPrograms.Sequence.NewSequenceRow();
                    // The whole row of TENS's first step is copied, including its link to program
                    // 1. SetParentRow must come after ItemArray so that it points the copy at the
                    // new program.
                    Step.ItemArray = XmlData.XMLPrograms.Program.FindByID(1).GetSequenceRows()[0].ItemArray;
                    Step.SetParentRow(Row);
                    XmlData.XMLCustomPrograms.Sequence.AddSequenceRow(Step);
                }
                // The programs are written to disk first, so the memory screen and Stored both see
                // them.
                XmlData.Write_CustomProgram_File();
            });
            // (760, 20) on the title opens the memory, which must come up ready to load.
            Screen.Touch(Main.TitleTemplate, 760, 20);
            Assert.Equal(FormMain.MenuType.MemoryLoad, Screen.Ui(() => A.Current_Menu));
        }

        [Fact]
        public void A_saved_program_is_in_the_memory_file_after_a_reload()
        {
            Treat_And_Open_Save(300);
            Touch(150, 32);                     // the first free slot
            Assert.True(Screen.Ui(() => Memory.SaveLayout.Visible));
            Type("AB");
            Touch(423, 337);                    // OK
            // Reading the file again replaces the tables, so the row found below comes from disk.
            Screen.Ui(() => XmlData.Read_Programs_File());
            Programs.ProgramRow Row = Screen.Ui(() => XmlData.XMLCustomPrograms.Program.FindByID(1000));
            Assert.Equal("AB", Row.CustomProgramName);
            Assert.Equal("OwnProgram", Row.CustomProgramType);
            // P1 holds the time set in Treat_And_Open_Save.
            Assert.Equal(300, Row.GetSequenceRows()[0].P1);
            // After OK the memory returns to its list.
            Assert.True(Screen.Ui(() => Memory.ListLayout.Visible));
        }

        [Fact]
        public void A_diagnostics_program_is_saved_with_its_date_to_the_diagnostics_and_loads_back()
        {
            Screen.Ui(() =>
            {
                A.SelectedProgramNumber = 30;                   // S-D curve
                A.GotoMenu(FormMain.MenuType.Treatment, true, false, true);
            });
            Screen.Touch(Main.TitleTemplate, 685, 20);          // save
            // A diagnostics program opens the memory on the diagnostics type without any extra
            // touch.
            Assert.Equal(XmlData.CustomProgramTypes.Diagnostics, Screen.Ui(() => Memory.SelectedType));
            Touch(150, 32);
            Type("AB");
            Touch(423, 337);
            Programs File = new Programs();
            File.ReadXml(Globals.CustomDir + "DiagnosticsPrograms.xml");
            // The program is stored as 1800 in DiagnosticsPrograms.xml, with the day of the save
            // as dd.MM.yy.
            Assert.Equal(System.DateTime.Now.ToString("dd.MM.yy"), File.Program.FindByID(1800).CreationDate);
            Screen.Touch(Main.TitleTemplate, 115, 20);          // back to the treatment
            Screen.Touch(Main.TitleTemplate, 40, 20);           // home
            Screen.Touch(Main.TitleTemplate, 760, 20);          // memory
            Touch(650, 135);                                    // diagnostics
            Touch(150, 32);
            // The list shows the stored date for the selected program.
            Assert.Equal(File.Program.FindByID(1800).CreationDate, Screen.Ui(() => Memory.ListLayout.SelectedProgram.GetDiagnosticsCreationDate()));
            Touch(310, 342);                                    // load
            Assert.Equal(1800, Screen.Ui(() => A.SelectedProgramNumber));
            // Loading it opens the treatment in diagnostics mode.
            Assert.True(Screen.Ui(() => A.FormTreatment.bIsDiagnostics && A.FormTreatment.Visible));
        }

        [Fact]
        public void A_save_without_a_name_is_refused()
        {
            Treat_And_Open_Save(300);
            Touch(150, 32);
            // OK with an empty name keeps the save screen open and writes nothing.
            Touch(423, 337);
            Assert.True(Screen.Ui(() => Memory.SaveLayout.Visible));
            Assert.Null(Stored().Program.FindByID(1000));
        }

        [Fact]
        public void A_memory_file_that_cannot_be_written_fails_its_save()
        {
            string File = Globals.CustomDir + "CustomPrograms.xml";
            System.IO.File.Delete(File);
            // A directory at the file's path makes the write throw. The finally block removes the
            // still-empty directory so later tests can write the file again.
            System.IO.Directory.CreateDirectory(File);      // in the file's way
            try
            {
                Assert.ThrowsAny<System.Exception>(() => XmlData.Write_CustomProgram_File());
            }
            finally
            {
                System.IO.Directory.Delete(File);
            }
        }

        [Fact]
        public void Overwriting_keeps_the_name_and_takes_the_new_values()
        {
            Treat_And_Open_Save(300);
            Touch(150, 32);
            Type("AB");
            Touch(423, 337);
            Screen.Touch(Main.TitleTemplate, 115, 20);   // back to the treatment
            Screen.Touch(Main.TitleTemplate, 40, 20);    // home
            Treat_And_Open_Save(600);
            Touch(150, 32);
            // Slot 1 already holds AB, so choosing it asks to overwrite, and (45, 335) confirms.
            Assert.True(Screen.Ui(() => Memory.OverWriteLayout.Visible));
            Touch(45, 335);
            Programs.ProgramRow Row = Stored().Program.FindByID(1000);
            Assert.Equal("AB", Row.CustomProgramName);
            // The name stays from the first save, while P1 takes the new 600.
            Assert.Equal(600, Row.GetSequenceRows()[0].P1);
        }

        [Fact]
        public void A_sequence_grows_step_by_step()
        {
            Treat_And_Open_Save(300);
            Touch(650, 185);                    // sequential programs
            Touch(150, 32);
            Assert.True(Screen.Ui(() => Memory.SequenceLayout.Visible));
            Touch(45, 335);                     // apply, then the name
            Type("C");
            Touch(423, 337);
            // The new sequence is stored as 1501 with one step.
            Assert.Single(Stored().Program.FindByID(1501).GetSequenceRows());
            // Applying again to the same slot adds a second step without asking for a name.
            Touch(150, 32);
            Touch(45, 335);
            Programs.ProgramRow Sequence = Stored().Program.FindByID(1501);
            Assert.Equal("C", Sequence.CustomProgramName);
            Assert.Equal(2, Sequence.GetSequenceRows().Length);
        }

        [Fact]
        public void Save_as_default_changes_the_factory_program()
        {
            Treat_And_Open_Save(300);
            Touch(660, 300);
            Assert.True(Screen.Ui(() => Memory.SaveDefaultLayout.Visible));
            Touch(45, 335);
            try
            {
                Programs Factory = new Programs();
                Factory.ReadXml(Globals.DatafilesDir + "Programs.xml");
                // The factory file on disk, not only the table, holds the new time.
                Assert.Equal(300, Factory.Program.FindByID(1).GetSequenceRows()[0].P1);
            }
            finally
            {
                // The later tests start TENS as shipped.
                Screen.Ui(() =>
                {
                    // The value is written back to disk as well, because the save changed
                    // Programs.xml itself.
                    XmlData.XMLPrograms.Program.FindByID(1).GetSequenceRows()[0].P1 = 1200;
                    XmlData.Write_DefaultProgram_File();
                });
            }
        }

        [Fact]
        public void Rename_changes_the_stored_name()
        {
            Stored_Programs("AB");
            Touch(150, 32);
            Touch(120, 342);
            // (120, 342) opens renaming for the selected program, and the typed letter is added to
            // the old name.
            Assert.True(Screen.Ui(() => Memory.RenameLayout.Visible));
            Type("C");
            Touch(423, 337);
            Assert.Equal("ABc", Stored().Program.FindByID(1000).CustomProgramName);   // the keyboard opens in lower case
        }

        [Fact]
        public void Delete_removes_the_program_and_its_steps()
        {
            Stored_Programs("AB", "CB");
            Touch(150, 32);
            // Delete at (380, 342), then confirm. Of two programs with one step each, only the
            // step of 1001 may remain.
            Touch(380, 342);
            Touch(45, 335);
            Programs File = Stored();
            Assert.Null(File.Program.FindByID(1000));
            Assert.Single(File.Sequence.Rows.Cast<Programs.SequenceRow>());
        }

        [Fact]
        public void Move_turns_an_own_program_into_a_favourite()
        {
            Stored_Programs("AB");
            Touch(150, 32);
            // (450, 342) moves the program: its type in the file becomes Favourites, and the
            // favourites list shows it in the first slot.
            Touch(450, 342);
            Assert.Equal("Favourites", Stored().Program.FindByID(1000).CustomProgramType);
            Touch(650, 85);                     // favourites
            Touch(150, 32);
            Assert.Equal(1000, Screen.Ui(() => Memory.ListLayout.SelectedProgram.ID));
        }

        [Fact]
        public void Sort_orders_by_number_or_by_name()
        {
            Stored_Programs("CB", "AB");
            Touch(150, 32);
            // By number, 1000 "CB" comes before 1001 "AB". After sorting by name, AB is first.
            Assert.Equal("CB", Screen.Ui(() => Memory.ListLayout.SelectedProgram.CustomProgramName));
            Touch(50, 342);                     // sort by name
            Touch(150, 32);
            Assert.Equal("AB", Screen.Ui(() => Memory.ListLayout.SelectedProgram.CustomProgramName));
        }

        [Fact]
        public void Load_starts_the_stored_program_on_the_channel()
        {
            Stored_Programs("AB");
            Touch(150, 32);
            // Load at (310, 342) opens the treatment for 1000, and the current output takes the
            // stored program's name.
            Touch(310, 342);
            Assert.Equal(FormMain.MenuType.Treatment, Screen.Ui(() => A.Current_Menu));
            Assert.Equal(1000, Screen.Ui(() => A.SelectedProgramNumber));
            Assert.Equal("AB", Screen.Ui(() => A.CurrentOutputData.CurrentForm_Name));
        }
    }
}
