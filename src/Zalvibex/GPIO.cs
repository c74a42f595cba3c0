using System.Runtime.InteropServices;

namespace Zalvibex
{
    /// <summary>
    /// The board's general purpose pins: the knobs (Encoders) and the bit-banged I2C lines of the
    /// vacuum module (VacoModule).
    /// </summary>
    public static class GPIO
    {
        public const int I2C_CLK = 117;
        public const int I2C_DATA = 118;

        [DllImport("board.dll")]
        public static extern bool GetPinLevel(int pin);

        [DllImport("board.dll")]
        public static extern void SetPinLevel(int pin, int level);

        // fn -1 keeps the pin a plain GPIO; output false releases it as an input.
        [DllImport("board.dll")]
        public static extern void SetPinAltFn(int pin, int fn, bool output);
    }
}
