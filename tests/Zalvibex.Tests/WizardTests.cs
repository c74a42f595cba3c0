using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zalvibex.Datafiles;
using Zalvibex.Wizard;
using Xunit;

namespace Zalvibex.Tests
{
    /// <summary>
    /// The setup wizard as a new device starts it, touched page by page.
    /// </summary>
    [Collection("2 Wizard")]
    public class WizardTests
    {
        private FormWizard Wizard;

        private void Touch(int X, int Y)
        {
            TestData.Touch(Wizard.GeneralTemplate, X, Y);
        }

        private void Next()
        {
            Touch(455, 505);
        }

        private FormWizard First_Start()
        {
            TestData.NewCustomDir();
            Assert.True(Startup.First_Start());
            Wizard = Startup.Create_Wizard();
            return Wizard;
        }

        [Fact]
        public void Finish_stores_the_choice_of_every_page()
        {
            First_Start();
            Touch(385, 85); Touch(400, 505);                // German
            Touch(230, 253); Next();                        // personalize
            Touch(265, 298); Next();                        // AZERTY
            Touch(664, 220); Next();                        // fourth icon set
            Touch(500, 220);                                // first start line, typed
            foreach (int[] Key in new[] { new[] { 424, 373 }, new[] { 286, 316 }, new[] { 562, 373 } })
                Touch(Key[0], Key[1]);
            Touch(583, 486); Next();
            Touch(345, 140); Touch(440, 268); Touch(580, 327); Next();   // volume 3, NMES sound
            Touch(540, 216); Touch(540, 248); Next();       // copy and synchronous channels
            Touch(491, 216); Next();                        // US timer runs on bad contact
            Touch(303, 358); Next();                        // sequential programs first
            Touch(348, 255);                                // laser key 5678
            foreach (int X in new[] { 400, 450, 498, 547 })
                Touch(X, 200);
            Touch(450, 255); Next();
            Touch(510, 209); Next();                        // dashboard
            Touch(442, 500);                                // registration
            Assert.IsType<CongratulationsLayout>(Wizard.CurrentPage);
            Touch(447, 500);                                // finish
            Assert.False(Startup.First_Start());

            SoftwareParams Stored = new SoftwareParams();
            Stored.ReadXml(Globals.CustomDir + "SoftwareParams.xml");
            SoftwareParams.ParRow Par = Stored.Par[0];
            Assert.Equal((int)XmlData.Languages.DE, Par.Language_ID);
            Assert.Equal(1, Par.Keyboard);
            Assert.Equal(3, Par.Ther_Icons);
            Assert.Equal("HEL", Par.Startup_Info_1);
            Assert.Equal(3, Par.Sound_Volume);
            Assert.True(Par.Sound_NMES);
            Assert.True(Par.Copy_Channels && Par.Sync_Channels);
            Assert.False(Par.Stop_US_Timer);
            Assert.Equal(3, Par.Mem_Path);
            Assert.Equal("5678", Par.Laser_Key);
            Assert.True(Par.Vaco_Dashboard);
        }

        [Fact]
        public void Prev_returns_to_the_page_before_with_its_choice_kept()
        {
            First_Start();
            Touch(385, 85); Touch(400, 505);
            Touch(570, 253); Next();                        // factory settings: on to the registration
            Assert.IsType<RegisterNewDeviceLayout>(Wizard.CurrentPage);
            Touch(353, 500);                                // back
            Step2_DeviceSetup Step2 = Assert.IsType<Step2_DeviceSetup>(Wizard.CurrentPage);
            Assert.Equal(SetupOperation.FactorySettings, Step2.SelectedOperation);
            Touch(230, 253); Next();
            Assert.IsType<Step4_Keyboard>(Wizard.CurrentPage);
            Touch(335, 505);
            Assert.Equal(SetupOperation.Personalize, Step2.SelectedOperation);
            Assert.Same(Step2, Wizard.CurrentPage);
        }

        [Fact]
        public void Next_waits_for_the_choice_of_the_language_and_the_setup_pages()
        {
            First_Start();
            Touch(400, 505);
            Assert.IsType<Step1_Languages>(Wizard.CurrentPage);
            Touch(470, 85); Touch(400, 505);
            Assert.IsType<Step2_DeviceSetup>(Wizard.CurrentPage);
            Next();
            Assert.IsType<Step2_DeviceSetup>(Wizard.CurrentPage);
        }

        // Step 6's input: a selection over a hard return is kept, and so is the hard-return count.
        [Fact]
        public void Input_keeps_three_lines_at_most_after_a_key_over_a_selected_return()
        {
            First_Start();
            Touch(470, 85); Touch(400, 505);                // English
            Touch(230, 253); Next(); Next(); Next();        // personalize, keyboard, icons
            Touch(500, 220);                                // first start line: A, enter, B, enter, C
            foreach (int[] Key in new[] { new[] { 194, 373 }, new[] { 492, 486 }, new[] { 469, 430 }, new[] { 492, 486 }, new[] { 378, 430 } })
                Touch(Key[0], Key[1]);
            TextBox Box = Wizard.Controls.OfType<TextBox>().Single();
            Box.Select(1, 2);                               // the first return and B
            Touch(308, 486);                                // backspace leaves them
            Box.Select(Box.TextLength, 0);
            Touch(492, 486);                                // a third return is refused
            Assert.Equal(new[] { "A", "B", "C" }, Box.Lines);
            Box.Select(Box.Text.IndexOf('B'), 0);
            Touch(308, 486);                                // backspace at a line's start goes to the end of the line before
            Touch(286, 373);                                // D
            Assert.Equal(new[] { "AD", "B", "C" }, Box.Lines);
        }

        /// <summary>
        /// The pages are built in a first language with short labels; the language chosen then
        /// brings the longer English ones, and pages 9 and 10 stand where a fresh build puts them.
        /// </summary>
        [Fact]
        public void Pages_7_to_10_store_what_they_show_after_a_language_with_longer_labels()
        {
            First_Start();
            foreach (int Id in new[] { 31037, 31041, 31042, 31043, 31044, 30014 })
                XmlData.XMLStrings.String.FindByID(Id).Text = "A";
            Wizard = new FormWizard();
            Touch(470, 85); Touch(400, 505);
            Touch(230, 253); Next(); Next(); Next(); Next();
            Touch(345, 140); Touch(370, 423); Touch(455, 140); Next();   // US bad contact, then factory
            Next();
            Touch(491, 216); Next();                        // US timer runs on bad contact
            Touch(303, 358); Next();                        // sequential programs first
            SoftwareParams.ParRow Par = XmlData.SoftwareParams.Par[0];
            Assert.False(Par.Sound_US_BC);
            Assert.False(Par.Stop_US_Timer);
            Assert.Equal(3, Par.Mem_Path);
        }
    }
}
