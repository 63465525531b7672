/*
 * Converts lists of levels between percentage notation and 8-bit PC or video code values, using
 * the current culture's list separator. Each Get method parses its input and returns it unchanged
 * when it cannot be parsed or is already in the requested notation. Otherwise it maps each value
 * through Utility's percent and bit conversions and joins the results with the list separator.
 * Conversions between the two 8-bit notations pass through percentages. StringToDoubleArray is the
 * shared parser, which LevelsEditorVM also uses when saving.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using Cal.CalIO;

namespace CalUI
{

    public static class StringsToBits
    {
        /*
         * 
         * Conversion Methods to get Separators and Conversions for various formats.
         * 
         */

        public static string DefaultListSeparator
        { 
            get
            {
                return CultureInfo.CurrentCulture.TextInfo.ListSeparator; 
            }
        }

        public static string DefaultDecimalSeparator
        {
            get
            {
                // Uses the culture's percent decimal separator, while parsing itself uses the
                // culture's ordinary number format.
                return CultureInfo.CurrentCulture.NumberFormat.PercentDecimalSeparator;
            }
        }

        /// <summary>
        /// A null or empty input parses to no values and comes back as an empty string, unless it
        /// is already in percentage notation, in which case it is returned as given.
        /// </summary>
        public static string GetPercentageString(string values, ViewEditType currentType)
        {
            double[] arrayOut = new double[0];

            try
            {
                arrayOut = StringToDoubleArray(values);
            }
            catch
            {

                return values;

            }

            //If Current Type is Percentage Don't do anything
            if (currentType == ViewEditType.Percentage)
            {
                return values;
            }

            bool VideoLevels = currentType == ViewEditType._8Bit_Video;
            bool IS8Bit = currentType == ViewEditType._8Bit_Video || currentType == ViewEditType._8Bit_PC;

            string values2 = string.Empty;


            for (int i = 0; i < arrayOut.Length; i++)
            {
                // Each value is floored to a whole code before mapping, so 16.9 read as an 8-bit
                // code is treated as 16; IS8Bit and VideoLevels select the mapping for the source
                // notation.
                if (string.IsNullOrEmpty(values2))
                    values2 = string.Format("{0}", Utility.GetPercentRoundedFromBit((Int32)Math.Floor(arrayOut[i]), IS8Bit, VideoLevels));
                else
                    values2 = string.Format("{0}{1}{2}", values2, DefaultListSeparator, Utility.GetPercentRoundedFromBit((Int32)Math.Floor(arrayOut[i]), IS8Bit, VideoLevels));
            }
            
            return values2;

        }

        public static string Get8BitVideoString(string values, ViewEditType currentType)
        {

            double[] arrayOut = new double[0];

            try
            {
                arrayOut = StringsToBits.StringToDoubleArray(values);
            }
            catch
            {

                return values;

            }

            //If Current Type is 8Bit Video Don't do anything
            if (currentType == ViewEditType._8Bit_Video)
            {
                return values;
            }

            // VideoLevels is always false from here, because the video case returned above, so the
            // step below reads the input as PC codes.
            bool VideoLevels = currentType == ViewEditType._8Bit_Video;
            bool IS8Bit = currentType == ViewEditType._8Bit_Video || currentType == ViewEditType._8Bit_PC;

            string values2 = string.Empty;

            //If Conversion Type is not Percentage. Go to Percentage First.
            if (currentType == ViewEditType._8Bit_PC)
            {
                // Values are overwritten in place, so the loop below always works on percentages.
                for (int i = 0; i < arrayOut.Length; i++)
                {
                    arrayOut[i] = Utility.GetPercentRoundedFromBit((Int32)Math.Floor(arrayOut[i]), IS8Bit, VideoLevels);

                }
            }

            for (int i = 0; i < arrayOut.Length; i++)
            {
                if (string.IsNullOrEmpty(values2))
                    values2 = string.Format("{0}", (Utility.GetBitFromPercent(arrayOut[i], true, true)));
                else
                    values2 = string.Format("{0}{1}{2}", values2, DefaultListSeparator, (Utility.GetBitFromPercent(arrayOut[i], true, true)));
            }
            
            return values2;


        }

        public static string Get8BitPC_String(string values, ViewEditType currentType)
        {

            double[] arrayOut = new double[0];

            try
            {
               arrayOut =StringsToBits.StringToDoubleArray(values);
            }
            catch
            {
                
                return values;

            }

            //If Current Type is 8Bit PC Don't do anything
            if (currentType == ViewEditType._8Bit_PC)
            {
                return values;
            }

            // Mirrors Get8BitVideoString with PC and video swapped; here VideoLevels is true only
            // on the video-to-PC path below.
            bool VideoLevels = currentType == ViewEditType._8Bit_Video;
            bool IS8Bit = currentType == ViewEditType._8Bit_Video || currentType == ViewEditType._8Bit_PC;

            string values2 = string.Empty;

            //If Conversion Type is not Percentage. Go to Percentage First.
            if (currentType == ViewEditType._8Bit_Video)
            {
                for (int i = 0; i < arrayOut.Length; i++)
                {
                    arrayOut[i] = Utility.GetPercentRoundedFromBit((Int32)Math.Floor(arrayOut[i]), IS8Bit, VideoLevels);

                }
            }

            for (int i = 0; i < arrayOut.Length; i++)
            {
                if (string.IsNullOrEmpty(values2))
                    values2 = string.Format("{0}", (Utility.GetBitFromPercent(arrayOut[i], true, false)));
                else
                    values2 = string.Format("{0}{1}{2}", values2, DefaultListSeparator, (Utility.GetBitFromPercent(arrayOut[i], true, false)));
            }
            
            return values2;


        }

        /// <summary>
        /// Returns an empty array for null or empty text; any parse failure surfaces as a
        /// FormatException wrapping the original error.
        /// </summary>
        public static double[] StringToDoubleArray(string values)
        {
            if (string.IsNullOrEmpty(values))
                return new double[0];

            try
            {
                // ToArray forces the lazy parser to run inside this try, which is why its errors
                // are caught here.
                return ParseStringToDoubleArray(values).ToArray();
            }
            catch (Exception ex)
            {
                throw new FormatException("Could not Convert_xyY_XYZ", ex);
            }
        }

        public static IEnumerable<double> ParseStringToDoubleArray(this string values)
        {
            // Entries are split on the culture's list separator with empty entries dropped, and
            // each entry is trimmed, so "10, 20" and "10,,20" both parse when the separator is a
            // comma.
            var strArray = values.Trim().Split(new string[] { DefaultListSeparator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in strArray)
            {
                // AllowDecimalPoint alone permits only digits and a decimal point, so a sign,
                // thousands separator or exponent makes double.Parse throw; negative values
                // therefore do not parse.
                yield return double.Parse(s.Trim(), NumberStyles.AllowDecimalPoint);
            }
        }

        public static bool IsListSeparator(this string value)
        {
            // This is a substring test on the separator: an empty value returns true, and a null
            // value throws.
            return DefaultListSeparator.Contains(value);
        }

        public static bool IsDecimalSeparator(this string value)
        {
            return DefaultDecimalSeparator.Contains(value);
        }

    }
}
