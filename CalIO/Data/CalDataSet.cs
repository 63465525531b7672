using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Cal.CalIO
{
    /// <summary>
    /// The points measured in one kind of run (RunType), in the order they were measured.
    /// </summary>
    public partial class CalDataSet
    {
        public CalDataSet(RunType runType)
        {
            RunType = runType;
            Measurements = new ObservableCollection<MeasureDataPoint>();
        }

        public RunType RunType { get; private set; }

        public ObservableCollection<MeasureDataPoint> Measurements { get; private set; }

        /// <summary>
        /// The luminance of the reference white ΔE is taken against: that the points carry, else
        /// the brightest measured one.
        /// </summary>
        public double WhiteY
        {
            get
            {
                double white = Measurements.Select(p => p.WhiteY).FirstOrDefault(w => w > 0);
                return white > 0 ? white : Measurements.Select(p => p.Y).DefaultIfEmpty(0).Max();
            }
        }

        /// <summary>The differences of a point's measured colour from a reference XYZ.</summary>
        public DeltaEs DeltaE(MeasureDataPoint point, double[] referenceXyz)
        {
            return new DeltaEs(new[] { point.X, point.Y, point.Z }, referenceXyz, WhiteY);
        }

        public override string ToString()
        {
            return RunType.ToString();
        }
    }

    public partial class MeasureDataPoint
    {
        /// <summary>
        /// The quantities of a point that data fields, grids and exports read, by name.
        /// </summary>
        public static readonly string[] FieldNames = { "X", "Y", "Z", "x", "y", "Yn", "Target_X", "Target_Y", "Target_Z", "Target_x", "Target_y", "Target_Yn" };

        public double Target_x { get { return Chromaticity(Target_X, Target_X, Target_Y, Target_Z); } }
        public double Target_y { get { return Chromaticity(Target_Y, Target_X, Target_Y, Target_Z); } }

        /// <summary>sRGB rendering of the target colour, as PC_Color is of the measured one.</summary>
        public System.Drawing.Color Target_PC_Color
        {
            get
            {
                return System.Drawing.Color.FromArgb(ToSRGB(3.2406 * Target_X - 1.5372 * Target_Y - 0.4986 * Target_Z),
                    ToSRGB(-0.9689 * Target_X + 1.8758 * Target_Y + 0.0415 * Target_Z), ToSRGB(0.0557 * Target_X - 0.2040 * Target_Y + 1.0570 * Target_Z));
            }
        }

        /// <summary>The quantity of FieldNames called name.</summary>
        public double GetField(string name)
        {
            return (double)GetType().GetProperty(name).GetValue(this);
        }

        /// <summary>The quantity as data fields show it: five significant digits.</summary>
        public static string Format(double value)
        {
            return value.ToString("G5", CultureInfo.CurrentCulture);
        }
    }
}
