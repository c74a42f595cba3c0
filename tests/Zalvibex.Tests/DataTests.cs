/*
 * Checks the data layer against the loaded data files: string lookup, two-channel detection, list
 * order, the factory programs' limits, the software parameter file with its default row and round
 * trip, the volume set at start, and the design-time answer of every DesignerUtil type. The tests
 * that read tables call TestData.Load first. The parameter-file tests start instead from the
 * folder TestData.NewCustomDir gives, so they read and write there.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Zalvibex.Datafiles;
using Xunit;

namespace Zalvibex.Tests
{
    [Collection("1 Data")]
    public class DataTests
    {
        [Fact]
        public void Get_String_reads_the_language_file_and_turns_escapes_into_line_breaks()
        {
            TestData.Load();
            Assert.Equal("Home", XmlData.Get_String(829));
            // This passes only if the stored text of 31066 holds an escape that Get_String turns
            // into Environment.NewLine.
            Assert.Contains(Environment.NewLine, XmlData.Get_String(31066));
            // A negative number has no string and yields the empty string, not an exception.
            Assert.Equal("", XmlData.Get_String(-5));
            Assert.Equal("Ultrasound", XmlData.Get_Ther_String(40));
        }

        [Fact]
        public void Get2ChMode_tells_two_channel_programs()
        {
            TestData.Load();
            Assert.True(XmlData.Get2ChMode(4));    // NMES, parameter 72 = 1
            Assert.False(XmlData.Get2ChMode(5));   // NMES, parameter 72 = 2
            Assert.True(XmlData.Get2ChMode(3));    // 4-pole
            Assert.True(XmlData.Get2ChMode(30));   // S-D curve
            Assert.False(XmlData.Get2ChMode(1));
            Assert.False(XmlData.Get2ChMode(-1));
            // The Is2Ch column of program 4's CurrentForm row must agree with Get2ChMode(4) above.
            Assert.True((bool)XmlData.XMLTherapies.CurrentForm.Cast<Therapies.CurrentFormRow>().First(r => r.ProgNr == 4)["Is2Ch"]);
        }

        [Fact]
        public void Iontophoresis_list_is_sorted_by_name()
        {
            TestData.Load();
            string[] names = XmlData.XMLTherapies.Therapy.FindByID(3).GetSubTherapyRows().Select(r => XmlData.Get_String(r.StrNr)).ToArray();
            // Ordinal comparison sorts by character code, so any upper-case name comes before a
            // lower-case one, and the stored list must already be in that order.
            Assert.Equal(names.OrderBy(n => n, StringComparer.Ordinal).ToArray(), names);
            // Indications are checked by their TempIndicationName column, in table order, under
            // the same ordinal rule.
            string[] indications = XmlData.XMLIndications.Indication.Cast<System.Data.DataRow>().Select(r => (string)r["TempIndicationName"]).ToArray();
            Assert.Equal(indications.OrderBy(n => n, StringComparer.Ordinal).ToArray(), indications);
        }

        [Fact]
        public void Every_factory_program_value_lies_within_its_parameter_limits()
        {
            TestData.Load();
            foreach (Programs.SequenceRow seq in XmlData.XMLPrograms.Sequence)
            {
                // The positions of the sequence's therapy give, position by position, which
                // parameter each value column holds.
                ParameterPositions.PositionsRow[] positions = XmlData.XMLParameterPositions.Ther.FindByID(seq.Ther).GetPositionsRows();
                for (int k = 0; k < positions.Length; k++)
                {
                    ProgramParameters.ParameterRow par = XmlData.XMLProgramParameters.Parameter.FindByID(positions[k].ParNr);
                    // Parameter values start at column 4 of a sequence row: position 0 is column
                    // 4, position 1 is column 5, and so on.
                    int value = (int)seq[k + 4];
                    // The message names the program, the parameter and the value, so a failure
                    // points at the one row to check.
                    Assert.True(value >= par.Var_Min && value <= par.Var_Max, "program " + seq.ProgramID + ", parameter " + par.ID + ": " + value);
                }
            }
        }

        [Fact]
        public void Software_parameters_get_a_default_row_and_file_when_none_exists()
        {
            string dir = TestData.NewCustomDir();
            // No SoftwareParams.xml exists in that folder, so the read must create the file with
            // one default row.
            XmlData.Read_Software_Parameter_File();
            Assert.True(File.Exists(dir + "SoftwareParams.xml"));
            SoftwareParams.ParRow par = XmlData.SoftwareParams.Par[0];
            Assert.Equal(2, par.Sound_Volume);
            Assert.Equal("1234", par.Laser_Key);
            Assert.Equal((int)XmlData.Languages.EN, par.Language_ID);

            // A changed value that is written and read back must survive, and the second read must
            // not add another default row.
            par.Sound_Volume = 4;
            XmlData.Write_Software_Parameter_File();
            XmlData.Read_Software_Parameter_File();
            Assert.Equal(4, XmlData.SoftwareParams.Par[0].Sound_Volume);
            Assert.Equal(1, XmlData.SoftwareParams.Par.Count);
        }

        /// <summary>
        /// Reads the current output volume from libplatform.so, so the test can compare it with the
        /// stored setting.
        /// </summary>
        [DllImport("libplatform.so")]
        private static extern int waveOutGetVolume(IntPtr Device, out int Volume);

        [Fact]
        public void The_start_sets_the_stored_volume()
        {
            TestData.NewCustomDir();
            XmlData.Read_Software_Parameter_File();
            XmlData.SoftwareParams.Par[0].Sound_Volume = 4;
            XmlData.Write_Software_Parameter_File();
            // Start-up reads the data files, including the stored volume 4, and Set_Sound_Files
            // applies it. The output must then hold the table value Sounds.Volumes[4], not the raw
            // 4.
            Startup.Read_Data_Files();
            Sounds.Set_Sound_Files();
            int Volume;
            waveOutGetVolume(IntPtr.Zero, out Volume);
            Assert.Equal(Sounds.Volumes[4], Volume);
        }

        [Fact]
        public void DesignerUtil_checks_answer_design_time_under_Mono()
        {
            // Reflection finds every type named DesignerUtil in the program's assembly, whatever
            // its namespace. At least one must exist, and each is asked through its static
            // parameterless methods.
            Type[] utils = typeof(Startup).Assembly.GetTypes().Where(t => t.Name == "DesignerUtil").ToArray();
            Assert.NotEmpty(utils);
            foreach (Type util in utils)
            {
                // The type's full name is the failure message, so it names the type that answers
                // wrong.
                Assert.True((bool)util.GetMethod("IsDesignTime").Invoke(null, null), util.FullName);
                Assert.False((bool)util.GetMethod("IsRunTime").Invoke(null, null), util.FullName);
            }
        }
    }
}
