using System;

namespace Zalvibex
{
    /// <summary>
    /// The program's start: reads the data files, sets the sounds and opens the main window.
    /// </summary>
    public static class Startup
    {
        [STAThread]
        public static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            Bitmaps.SetImageAttr();
            if (First_Start())
                System.Windows.Forms.Application.Run(Create_Wizard());
            Read_Data_Files();
            Sounds.Set_Sound_Files();
            System.Windows.Forms.Application.Run(new FormMain());
        }

        /// <summary>
        /// A new device has no settings file yet.
        /// </summary>
        public static bool First_Start()
        {
            return !System.IO.File.Exists(Globals.CustomDir + "SoftwareParams.xml");
        }

        /// <summary>
        /// The setup wizard runs on the default settings and the strings of their language; it
        /// writes the settings file when it finishes.
        /// </summary>
        public static FormWizard Create_Wizard()
        {
            XmlData.Read_Software_Parameter_File();
            XmlData.Read_Settings_File();
            XmlData.Read_String_File(XmlData.XMLSettings.Languages.FindByID(XmlData.SoftwareParams.Par[0].Language_ID).FileName);
            return new FormWizard();
        }

        /// <summary>
        /// Strings come first (the sorts read them), then the programs and parameter positions
        /// that the menus' two-channel check reads, then the menus.
        /// </summary>
        public static void Read_Data_Files()
        {
            XmlData.Read_Device_Info_File();
            XmlData.Read_Error_History_File();
            XmlData.Read_Software_Parameter_File();
            XmlData.Read_Settings_File();
            string language = XmlData.XMLSettings.Languages.FindByID(XmlData.SoftwareParams.Par[0].Language_ID).FileName;
            XmlData.Read_String_File(language);
            XmlData.Read_Help_String_File(language);
            XmlData.Read_Programs_File();
            XmlData.Read_ProgramParameters_File();
            XmlData.Read_SpecialParameters_File();
            XmlData.Read_ParameterPositions_File();
            XmlData.Read_SpecialParameterPositions_File();
            XmlData.Read_NMESCoordinates_File();
            XmlData.Read_ElektrodePlacements_File();
            XmlData.Read_Therapies_File();
            XmlData.Read_Indications_File();
            XmlData.Read_BodyAreas_Indications_File();
            XmlData.Read_Objectives_File();
            XmlData.Read_Diagnostics_File();
            XmlData.Read_Cellular_File();
            XmlData.Read_Anatomical_File();
            XmlData.Read_ContraIndications_File();
        }
    }
}
