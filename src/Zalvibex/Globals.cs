/*
 * Holds the program-wide static state: directories resolved against the application base
 * directory, the device type, a shared FormMain reference, a CRC-8 step, and the colours, fonts
 * and pixel geometry of the 800x600 screen. The fields are mutable statics set once at type load,
 * so a change made by any code is seen by every reader. The screen is laid out as a 40-pixel title
 * bar, the menu forms from y 40 to 410, and the two outputs from 410 to 600.
 */
using System;
using System.Drawing;

namespace Zalvibex
{
    /// <summary>
    /// Directories, device type, CRC and the colours, fonts, positions and sizes of the 800x600
    /// screen. Title bar on top, the menu forms below it, the two outputs at the bottom.
    /// </summary>
    public static class Globals
    {
        #region Directories

        // Each directory ends with a separator; the program's own files live beside it.
        public static string DatafilesDir = InAppDir("Datafiles");
        public static string BitmapsDir = InAppDir("Bitmaps");
        public static string SoundsDir = InAppDir("Sounds");
        /// <summary>
        /// Static initializers run in textual order, so BitmapsDir is already set here. Moving this
        /// line above it would lose the Bitmaps prefix.
        /// </summary>
        public static string HelpPics = BitmapsDir + "Pics_Help" + System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// Where the program writes its own files (settings, memory, error history).
        /// </summary>
        public static string CustomDir = InAppDir("Custom");

        private static string InAppDir(string folder)
        {
            // Returns the base directory plus the folder plus a separator, so callers append names
            // directly, as in BitmapsDir + "Pics_Wizard".
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder) + System.IO.Path.DirectorySeparatorChar;
        }

        #endregion

        #region Device

        public enum DeviceType { Combi, Duo, Pulson }

        /// <summary>
        /// Stays Combi until other code assigns it.
        /// </summary>
        public static DeviceType Current_Device_Type = DeviceType.Combi;

        /// <summary>
        /// Null until other code assigns it.
        /// </summary>
        public static FormMain FormMain;

        /// <summary>
        /// One step of a plain CRC-8 (polynomial 0x07, no reflection), chained from crc.
        /// </summary>
        public static byte Calculate_CRC8(byte crc, byte data)
        {
            // The bytes are chained by passing each result back in as crc; the start value is up
            // to the caller. Trace with crc 0 and data 0x01: after the XOR it is 0x01. Seven
            // shifts give 0x80. The eighth shift gives 0x100, XOR 0x07 gives 0x107, and the byte
            // cast keeps 0x07.
            crc ^= data;
            for (int i = 0; i < 8; i++)
                crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            return crc;
        }

        #endregion

        #region Colours

        public static Color ColorButton = Color.FromArgb(0, 90, 160);
        public static Color ColorButtonDisabled = Color.FromArgb(170, 170, 170);
        public static Color ColorMainTitleBackground = Color.FromArgb(0, 70, 130);
        public static Color ColorOutputWindow = Color.FromArgb(235, 240, 245);
        public static Color ColorSelection = Color.FromArgb(0, 120, 215);
        public static Color ColorSeperator = Color.FromArgb(190, 200, 210);
        public static Color ColorSubWindowBackground = Color.FromArgb(245, 245, 245);
        public static Color ColorSubWindowDisabled = Color.FromArgb(200, 200, 200);
        public static Color ColorSubWindowRect = Color.FromArgb(0, 90, 200);
        public static Color ColorSubWindowTime = Color.FromArgb(90, 160, 230);
        public static Color ColorSubWindowTimeSelected = Color.FromArgb(240, 140, 0);
        public static Color ColorSubWindowTrian = Color.FromArgb(200, 40, 40);
        public static Color ColorSubWindowVector = Color.FromArgb(0, 150, 80);
        public static Color ColorText1 = Color.FromArgb(40, 40, 40);
        public static Color ColorText3 = Color.FromArgb(110, 110, 110);
        /// <summary>
        /// White is the button text colour used by FormParams.
        /// </summary>
        public static Color ColorText4 = Color.White;
        public static Color ColorText6 = Color.FromArgb(150, 150, 150);
        public static Color ColorText7 = Color.FromArgb(0, 80, 150);
        public static Color ColorText8 = Color.FromArgb(60, 60, 60);
        public static Color Color_Advice_Background = Color.FromArgb(255, 240, 170);
        public static Color Color_CO_Dark = Color.FromArgb(0, 100, 100);
        public static Color Color_CO_Light = Color.FromArgb(0, 170, 170);
        public static Color Color_CO_Text = Color.FromArgb(0, 120, 120);
        public static Color Color_ET_Dark = Color.FromArgb(0, 60, 130);
        public static Color Color_ET_Light = Color.FromArgb(60, 140, 230);
        public static Color Color_ET_Text = Color.FromArgb(0, 80, 170);
        public static Color Color_IO_Dark = Color.FromArgb(150, 80, 0);
        public static Color Color_IO_Light = Color.FromArgb(240, 150, 30);
        public static Color Color_IO_Text = Color.FromArgb(180, 100, 0);
        public static Color Color_LA = Color.FromArgb(210, 40, 40);
        public static Color Color_LA_Text = Color.FromArgb(170, 20, 20);
        public static Color Color_PH = Color.FromArgb(130, 60, 170);
        public static Color Color_PH_Text = Color.FromArgb(100, 40, 140);
        public static Color Color_US = Color.FromArgb(40, 160, 70);
        public static Color Color_US_Text = Color.FromArgb(20, 120, 50);

        #endregion

        #region Fonts

        /// <summary>
        /// All fonts are GenericSansSerif, with sizes in points. Each Font is one shared instance,
        /// so disposing it would break every user.
        /// </summary>
        public static Font FontTextTxt = new Font(FontFamily.GenericSansSerif, 10f);
        public static Font FontTextTxt21 = new Font(FontFamily.GenericSansSerif, 14f);
        public static Font FontTextBoldTxt = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
        public static Font FontTextBoldTxt23 = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
        public static Font FontListTxt = new Font(FontFamily.GenericSansSerif, 12f);
        public static Font FontListItalicTxt = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Italic);
        public static Font FontBigTextTxt = new Font(FontFamily.GenericSansSerif, 16f);
        public static Font FontSuperBigTextTxt = new Font(FontFamily.GenericSansSerif, 20f);
        public static Font FontUltraBigTextTxt = new Font(FontFamily.GenericSansSerif, 30f);

        #endregion

        #region Screen layout

        /// <summary>
        /// The menu forms of both channels, between the title bar and the outputs.
        /// </summary>
        public static Point FormGeneral_Pos = new Point(0, 40);
        /// <summary>
        /// 40 + 370 = 410, the top edge of both output rectangles.
        /// </summary>
        public static int FormGeneral_Height = 370;
        /// <summary>
        /// The output pictures of channel A and B at the bottom of the screen.
        /// </summary>
        public static Rectangle OutputCHA_Rect = new Rectangle(0, 410, 400, 190);
        /// <summary>
        /// Channel A covers x 0 to 399 and channel B covers x 400 to 799, the same split
        /// FormOutputsMaximized uses.
        /// </summary>
        public static Rectangle OutputCHB_Rect = new Rectangle(400, 410, 400, 190);

        // Memory layouts inside the memory form
        public static Point Level2_Pos = new Point(5, 0);
        public static Size WorkScreenSize = new Size(471, 365);

        // Size of a wizard step page
        public static int StepViewWidth = 800;
        /// <summary>
        /// Matches the 800 x 597 bounds FormWizard gives GeneralTemplate, which is 3 px short of
        /// the 600-pixel form.
        /// </summary>
        public static int StepViewHeight = 597;

        #endregion

        #region Output window (one channel, 400x190)

        /// <summary>
        /// These positions are relative to one channel's 400 x 190 output window, not to the
        /// screen.
        /// </summary>
        public static Point Output_Title_Pos = new Point(8, 6);
        public static Point Output_Symbol_Pos = new Point(345, 10);
        public static Point TT_Pos = new Point(10, 50);
        public static Point IntensityBar_Pos = new Point(10, 90);
        public static int IntensityBar_Width = 250;
        public static int IntensityBar_Height = 34;
        public static Point CC_CV_Pos = new Point(275, 90);
        public static Point Polarity_Pos = new Point(330, 90);
        public static Point Contact_Level_Pos = new Point(330, 50);
        public static Point Accessory_Pos = new Point(275, 50);
        public static Point I_Set_Pos = new Point(10, 128);
        public static Point Ppk_Pos = new Point(150, 128);
        public static Point E_Set_Pos = new Point(10, 90);
        public static Point E_Tot_Pos = new Point(10, 110);
        public static Point E_Pav_Pos = new Point(10, 130);
        public static int Message_Height = 20;
        public const byte Warning_Duration = 30;

        #endregion

        #region Enlarged output window (level 6, 400x550)

        public static Point L6_Output_Title_Pos = new Point(200, 8);
        public static Point L6_TT_Icon_Pos = new Point(20, 60);
        public static Point L6_TT_String_Pos = new Point(200, 130);
        public static Point L6_Circle_1_Pos = new Point(80, 50);
        public static Point L6_Circle_2_Pos = new Point(80, 300);
        public static Point L6_Circle_2_US_PH_Pos = new Point(110, 320);
        public static Point L6_Circle_3_CO_Pos = new Point(110, 320);
        public static Point L6_Intensity_Pos = new Point(200, 385);
        public static Point L6_CC_CV_Pos = new Point(20, 300);
        public static Point L6_I_Set_Pos = new Point(20, 470);
        public static Point L6_I_Set_CO_Pos = new Point(60, 480);
        public static Point L6_Ppk_Pos = new Point(220, 470);
        public static Point L6_Ppk_CO_Pos = new Point(240, 500);
        public static Point L6_Duty_Cycle_Pos = new Point(320, 300);
        public static Point L6_Duty_Cycle_CO_Pos = new Point(320, 260);
        public static Point L6_Contact_Level_Pos = new Point(320, 350);
        public static Point L6_Contact_Level_CO_Pos = new Point(320, 310);
        public static Point L6_E_Set_Pos = new Point(20, 330);
        public static Point L6_E_Tot_Pos = new Point(20, 370);
        public static Point L6_E_Pav_Pos = new Point(20, 410);

        #endregion

        #region Sub windows (480x240 frame)

        public static Point SubWindow_Title = new Point(10, 8);
        public static Point SubWindow_Text_Full = new Point(10, 36);
        public static Point SubWindow_Text_Right = new Point(200, 40);
        /// <summary>
        /// The cleared area runs from x 1 to 478 and y 30 to 238. That keeps the one-pixel outer
        /// line of the 480 x 240 frame and the title strip above y 30, where FormParams draws the
        /// title at SubWindow_Title.
        /// </summary>
        public static Point ClearSubWindow_Pos = new Point(1, 30);
        public static int ClearSubWindow_Width = 478;
        public static int ClearSubWindow_Height = 209;
        public static Point ETPL_Pos = new Point(10, 40);
        public static Point Vector_Pos = new Point(20, 40);
        public static Point Laser_Key_Code_Template_Pos = new Point(30, 35);
        public static Point Laser_Key_Code_Value_Pos = new Point(260, 90);
        public static int NMES_Time_Width = 30;

        // SD curve (diagnostics)
        public static int SD_Curve_Width = 480;
        public static int SD_Curve_Height = 300;
        public static int SD_Y_Min = 250;
        /// <summary>
        /// SD_Y_Min holds the larger pixel row because screen rows count downward.
        /// </summary>
        public static int SD_Y_Max = 30;
        /// <summary>
        /// Eighteen columns, 22 px apart, from x 40 to 414.
        /// </summary>
        public static int[] SD_X_Positions = { 40, 62, 84, 106, 128, 150, 172, 194, 216, 238, 260, 282, 304, 326, 348, 370, 392, 414 };
        /// <summary>
        /// The three rheobase lines are 30 px apart.
        /// </summary>
        public static Point Rheobase_Line_1 = new Point(20, 50);
        public static Point Rheobase_Line_2 = new Point(20, 80);
        public static Point Rheobase_Line_3 = new Point(20, 110);

        #endregion
    }
}
