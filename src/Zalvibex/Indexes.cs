namespace Zalvibex
{
    /// <summary>
    /// String numbers of the ultrasound timer page of the wizard.
    /// </summary>
    public enum TextIndex
    {
        SKIP_TXT = 31034,
        TIMERULTRASOUND_TXT = 31036,
        STOP_US_TIMER_TXT = 31037,
        CONTINUE_WITHOUT_TIMER_US_TXT = 31038,
    }

    public static class IndexEnums
    {
        /// <summary>
        /// String numbers of the start info input page of the wizard.
        /// </summary>
        public static class Text
        {
            public const int Wizard_6_Input_Title_Index = 31005;
            public const int Wizard_6_Input_Subtitle_Index = 31006;
        }
    }

    /// <summary>
    /// Parameter numbers (ParNr) the code compares with.
    /// </summary>
    public static class Param_ID
    {
        public const int Nr_59_Intensity_Level_ELT = 59;
        public const int Nr_87_DRhythm = 87;
        public const int Nr_90_Skintemperature = 90;
    }
}
