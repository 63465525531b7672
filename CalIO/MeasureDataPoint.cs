using System;
using System.ComponentModel;
using System.Reflection;

namespace Cal.CalIO
{
    /// <summary>
    /// What a slider button needs of the point it stands for.
    /// </summary>
    public interface IMeasureDataPointInfo
    {
        int PatternIndex { get; }
    }

    /// <summary>
    /// One measured point and its target: XYZ in cd/m², chromaticity, luminance relative to the
    /// reference white, and the colour that draws it on a PC screen.
    /// </summary>
    public partial class MeasureDataPoint : IMeasureDataPointInfo, INotifyPropertyChanged
    {
        /// <summary>The PC_Color property, for charts that read the colour by reflection.</summary>
        public static readonly PropertyInfo PC_Color_Prop = typeof(MeasureDataPoint).GetProperty("PC_Color");

        private static readonly string[] measuredNames = { "X", "Y", "Z", "x", "y", "Yn", "PC_Red", "PC_Green", "PC_Blue", "PC_Color" };
        private static readonly string[] targetNames = { "Target_X", "Target_Y", "Target_Z", "Target_Yn" };
        private double _WhiteY;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; set; }
        public int PatternIndex { get; set; }

        // SetMeasured and SetTarget raise the changes; the setters serve data files (.cdfx).
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double x { get { return Chromaticity(X, X, Y, Z); } }
        public double y { get { return Chromaticity(Y, X, Y, Z); } }
        public double Yn { get { return Relative(Y); } }

        public double Target_X { get; set; }
        public double Target_Y { get; set; }
        public double Target_Z { get; set; }
        public double Target_Yn { get { return Relative(Target_Y); } }

        /// <summary>Luminance of the reference white, in cd/m².</summary>
        public double WhiteY
        {
            get { return _WhiteY; }
            set
            {
                _WhiteY = value;
                Raise(measuredNames);
                Raise(targetNames);
            }
        }

        /// <summary>sRGB rendering of the measured colour, scaled so the reference white is full white.</summary>
        public byte PC_Red { get { return ToSRGB(3.2406 * X - 1.5372 * Y - 0.4986 * Z); } }
        public byte PC_Green { get { return ToSRGB(-0.9689 * X + 1.8758 * Y + 0.0415 * Z); } }
        public byte PC_Blue { get { return ToSRGB(0.0557 * X - 0.2040 * Y + 1.0570 * Z); } }
        public System.Drawing.Color PC_Color { get { return System.Drawing.Color.FromArgb(PC_Red, PC_Green, PC_Blue); } }

        public void SetMeasured(double X, double Y, double Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            Raise(measuredNames);
        }

        public void SetTarget(double X, double Y, double Z)
        {
            Target_X = X;
            Target_Y = Y;
            Target_Z = Z;
            Raise(targetNames);
        }

        private static double Chromaticity(double part, double X, double Y, double Z)
        {
            double sum = X + Y + Z;
            return sum > 0 ? part / sum : 0;
        }

        private double Relative(double value)
        {
            return WhiteY > 0 ? value / WhiteY : 0;
        }

        private byte ToSRGB(double linear)
        {
            double v = Math.Max(0, Math.Min(1, Relative(linear)));
            v = v <= 0.0031308 ? 12.92 * v : 1.055 * Math.Pow(v, 1 / 2.4) - 0.055;
            return (byte)Math.Round(v * 255);
        }

        private void Raise(string[] names)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                foreach (string name in names)
                    handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
