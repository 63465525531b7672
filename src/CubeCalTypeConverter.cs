using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using CalMAN_Workflow;
using System.Globalization;
using CalAppPlatform;
using Cal.CalIO;

namespace CalUI
{
    //use this for making cube controls
    [ValueConversion(typeof(String), typeof(String))]
    public class CubeCalTypeConverter : IValueConverter
    {
        /// <summary>
        /// Localized names are read once, when the type is first used.
        /// </summary>
        static Dictionary<CubeCalibrationTypes, String> D = new Dictionary<CubeCalibrationTypes, String>
        {
            {CubeCalibrationTypes.RGB, Localizer.LOC(CubeCalibrationTypes.RGB.ToString())},
            {CubeCalibrationTypes.Linear, Localizer.LOC(CubeCalibrationTypes.Linear.ToString())},
            {CubeCalibrationTypes.Uniformity, Localizer.LOC(CubeCalibrationTypes.Uniformity.ToString())},
            {CubeCalibrationTypes.Full, Localizer.LOC(CubeCalibrationTypes.Full.ToString())},
            {CubeCalibrationTypes.RGB_Average, Localizer.LOC(CubeCalibrationTypes.RGB_Average.ToString()) },
            {CubeCalibrationTypes.Full_Average, Localizer.LOC(CubeCalibrationTypes.Full_Average.ToString()) },
            {CubeCalibrationTypes.RGB_Global, Localizer.LOC(CubeCalibrationTypes.RGB_Global.ToString())},
            {CubeCalibrationTypes.Full_Global, Localizer.LOC(CubeCalibrationTypes.Full_Global.ToString())},
            {CubeCalibrationTypes.Full_GlobalIterative, Localizer.LOC(CubeCalibrationTypes.Full_GlobalIterative.ToString())},
            {CubeCalibrationTypes.Full_LocalIterative, Localizer.LOC(CubeCalibrationTypes.Full_LocalIterative.ToString())},
            {CubeCalibrationTypes.Full_Median, Localizer.LOC(CubeCalibrationTypes.Full_Median.ToString())},
            {CubeCalibrationTypes.CCMW, Localizer.LOC(CubeCalibrationTypes.CCMW.ToString())},
            {CubeCalibrationTypes.Linear3x3, Localizer.LOC(CubeCalibrationTypes.Linear3x3.ToString())},
            {CubeCalibrationTypes.Full_Hybrid, Localizer.LOC(CubeCalibrationTypes.Full_Hybrid.ToString())},
            {CubeCalibrationTypes.Full_Matrix, Localizer.LOC(CubeCalibrationTypes.Full_Matrix.ToString())},
        };



        /// <summary>
        /// A string that parses (case-insensitively) to a known type is replaced by its localized
        /// name. Any other string, a parse to None or a type not in D is returned unchanged, and a
        /// value that is not a string gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String result = value as String;
            String returnString = result;

            if (result != null)
            {
                CubeCalibrationTypes type = CubeCalibrationTypes.None;
                CubeCalibrationTypes.TryParse(result, true, out type);

                if (type != CubeCalibrationTypes.None && D.ContainsKey(type))
                {
                    returnString = D[type];
                }
            }



            return returnString;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }
}
