using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

namespace Cal.CalIO
{
    /// <summary>
    /// Level arithmetic (code values and percent stimulus) and small helpers.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// The code value of 0% stimulus: 16 (8-bit) or 64 (10-bit) at video levels, else 0.
        /// </summary>
        private static int Black(bool is8Bit, bool isVideo)
        {
            return isVideo ? (is8Bit ? 16 : 64) : 0;
        }

        /// <summary>
        /// The code value of 100% stimulus: 235 or 940 at video levels, else 255 or 1023.
        /// </summary>
        private static int White(bool is8Bit, bool isVideo)
        {
            return isVideo ? (is8Bit ? 235 : 940) : (is8Bit ? 255 : 1023);
        }

        /// <summary>
        /// The percent stimulus of a code value.
        /// </summary>
        public static double GetPercentActualFromBit(int bit, bool is8Bit, bool isVideo)
        {
            int black = Black(is8Bit, isVideo);
            return (bit - black) * 100.0 / (White(is8Bit, isVideo) - black);
        }

        /// <summary>
        /// The percent stimulus of a code value, rounded to one decimal place.
        /// </summary>
        public static double GetPercentRoundedFromBit(int bit, bool is8Bit, bool isVideo)
        {
            return Math.Round(GetPercentActualFromBit(bit, is8Bit, isVideo), 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The nearest code value of a percent stimulus.
        /// </summary>
        public static int GetBitFromPercent(double percent, bool is8Bit, bool isVideo)
        {
            int black = Black(is8Bit, isVideo);
            return (int)Math.Round(black + percent / 100.0 * (White(is8Bit, isVideo) - black), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The 8-bit full-range byte that shows a code value on a PC screen: with expand, video
        /// levels are stretched to full range (and clipped); otherwise the code is shown as is.
        /// </summary>
        public static byte PercentToPCLevelByte(int level, bool is8Bit, bool videoLevels, bool expand)
        {
            double percent = expand ? GetPercentActualFromBit(level, is8Bit, videoLevels) : GetPercentActualFromBit(level, is8Bit, false);
            return (byte)GetBitFromPercent(Math.Max(0, Math.Min(100, percent)), true, false);
        }

        /// <summary>
        /// Runs an action on a background thread without waiting for it.
        /// </summary>
        public static void BackgroundVoid(Action action)
        {
            Task.Run(action);
        }

        /// <summary>
        /// The bits as a string of '0' and '1'.
        /// </summary>
        public static string BitArrayToString(BitArray bits)
        {
            return new string(bits.Cast<bool>().Select(b => b ? '1' : '0').ToArray());
        }

        public static BitArray StringToBitArray(string text)
        {
            return new BitArray(text.Select(c => c == '1').ToArray());
        }

        public static bool IsNumericType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Units luminance is shown in.
    /// </summary>
    public enum LumaUnits
    {
        nits,
        ftL
    }

    /// <summary>
    /// The formulas a gamma target can follow.
    /// </summary>
    public enum GammaFormulas
    {
        SimpleGamma
    }

    /// <summary>
    /// Colour and luminance formulas.
    /// </summary>
    public static partial class Formulas
    {
        /// <summary>
        /// cd/m² per foot-lambert.
        /// </summary>
        private const double NitsPerFootLambert = 3.4262590996;

        /// <summary>
        /// Luminance in foot-lamberts from nits.
        /// </summary>
        public static double ftL(double nits)
        {
            return nits / NitsPerFootLambert;
        }

        /// <summary>
        /// Luminance in nits from foot-lamberts.
        /// </summary>
        public static double Nits(double footLamberts)
        {
            return footLamberts * NitsPerFootLambert;
        }
    }
}
