using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cal.CalIO;
using CalBinding;
using SharpGL;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A colour gamut: its primaries and white as CIE xy.
    /// </summary>
    public partial class CalGamut
    {
        public string Key { get; set; }

        /// <summary>
        /// A user-made gamut, shown whatever the licences.
        /// </summary>
        public bool Editable { get; set; }

        public bool IsDolbyVision { get; set; }

        public double[] Red { get; set; }
        public double[] Green { get; set; }
        public double[] Blue { get; set; }
        public double[] White { get; set; }

        /// <summary>
        /// The HD gamut (BT.709 primaries) with a D65 white.
        /// </summary>
        public static CalGamut GetD65()
        {
            return new CalGamut { Key = "D65", Red = new[] { 0.64, 0.33 }, Green = new[] { 0.30, 0.60 }, Blue = new[] { 0.15, 0.06 }, White = new[] { 0.3127, 0.3290 } };
        }

        /// <summary>
        /// The XYZ of a linear RGB colour of the gamut, with white at Y = 1 (each primary at its
        /// TargetY where one is set).
        /// </summary>
        public double[] ToXYZ(double r, double g, double b)
        {
            double[][] p = { Column(Red), Column(Green), Column(Blue) };
            double[] w = Column(White);
            // Scale each primary to its TargetY, else so that R = G = B = 1 gives the white (Cramer's rule).
            double det = Det(p[0], p[1], p[2]);
            double[] s = TargetY ?? new[] { Det(w, p[1], p[2]) / det, Det(p[0], w, p[2]) / det, Det(p[0], p[1], w) / det };
            return Enumerable.Range(0, 3).Select(i => r * s[0] * p[0][i] + g * s[1] * p[1][i] + b * s[2] * p[2][i]).ToArray();
        }

        private static double[] Column(double[] xy)
        {
            return new[] { xy[0] / xy[1], 1, (1 - xy[0] - xy[1]) / xy[1] };
        }

        private static double Det(double[] a, double[] b, double[] c)
        {
            return a[0] * (b[1] * c[2] - b[2] * c[1]) - b[0] * (a[1] * c[2] - a[2] * c[1]) + c[0] * (a[1] * b[2] - a[2] * b[1]);
        }
    }

    /// <summary>
    /// How a gamut's solid is outlined: ramps along the edges of its RGB cube, a grid over its
    /// faces, or rings of constant brightness (RGB value).
    /// </summary>
    public enum GamutOutlineTypes
    {
        DeltaEStep,
        TriangleMesh,
        ConstBrightness
    }

    /// <summary>
    /// How finely an outline is drawn: the number of steps along each ramp.
    /// </summary>
    public enum GamutOutlineComplexities
    {
        Low = 4,
        Medium = 8,
        High = 16
    }

    /// <summary>
    /// The properties of MeasureDataPoint a 3-D chart plots along its X, Y and Z axes, for the
    /// measured and the target values.
    /// </summary>
    public interface I3D_PropProvider
    {
        PropertyInfo X_Prop { get; }
        PropertyInfo Y_Prop { get; }
        PropertyInfo Z_Prop { get; }
        PropertyInfo Target_X_Prop { get; }
        PropertyInfo Target_Y_Prop { get; }
        PropertyInfo Target_Z_Prop { get; }
    }

    /// <summary>
    /// Where the camera of a 3-D chart stands: yaw and pitch (degrees) around the chart's centre
    /// and its distance from it.
    /// </summary>
    public class CameraOrientation : SimpleDependencyObject
    {
        public static readonly SimpleDependencyProperty YawProperty = SimpleDependencyProperty.Register("Yaw", typeof(double), typeof(CameraOrientation), null, null, 45.0);
        public static readonly SimpleDependencyProperty PitchProperty = SimpleDependencyProperty.Register("Pitch", typeof(double), typeof(CameraOrientation), null, null, 60.0);
        public static readonly SimpleDependencyProperty ZoomProperty = SimpleDependencyProperty.Register("Zoom", typeof(double), typeof(CameraOrientation), null, null, CIE_Type_Config.Lab_Config.Zoom_Scroll_Default);

        public double Yaw
        {
            get { return (double)GetValue(YawProperty); }
            set { SetValue(YawProperty, value); }
        }

        public double Pitch
        {
            get { return (double)GetValue(PitchProperty); }
            set { SetValue(PitchProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
    }

    /// <summary>
    /// The outline of a gamut's colour solid in the space of a 3-D chart, as polylines of points
    /// each drawn in its own colour.
    /// </summary>
    public class GamutFrame
    {
        private static readonly double[][] Corners = { new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 1, 1 }, new double[] { 0, 0, 1 }, new double[] { 1, 0, 1 } };
        private readonly CalGamut gamut;
        private readonly Dictionary<GamutOutlineTypes, List<double[][]>> ramps = new Dictionary<GamutOutlineTypes, List<double[][]>>();
        private CIE_ConfigTypes space;

        public GamutFrame(CalGamut gamut)
        {
            this.gamut = gamut;
        }

        public void SetCoordinateSystem(CIE_ConfigTypes configType)
        {
            space = configType;
        }

        /// <summary>
        /// Works out every outline with the given number of steps per ramp, as RGB polylines.
        /// </summary>
        public void CalculateRamps(GamutOutlineComplexities complexity)
        {
            int n = (int)complexity;
            Func<double[], double[], double[][]> ramp = (from, to) => Enumerable.Range(0, n + 1).Select(i => from.Select((v, c) => v + (to[c] - v) * i / n).ToArray()).ToArray();
            double[] black = { 0, 0, 0 }, white = { 1, 1, 1 };
            var edges = new List<double[][]>();
            for (int i = 0; i < 6; i++)
            {
                edges.Add(ramp(Corners[i], Corners[(i + 1) % 6]));
                edges.Add(ramp(i % 2 == 0 ? black : white, Corners[i]));
            }
            var mesh = new List<double[][]>();
            for (int c = 0; c < 3; c++)
            {
                for (int i = 0; i <= n; i++)
                {
                    foreach (double side in new double[] { 0, 1 })
                    {
                        // On the face where channel c is fixed, one line along each other channel.
                        mesh.Add(ramp(Point(c, side, (c + 1) % 3, (double)i / n, 0), Point(c, side, (c + 1) % 3, (double)i / n, 1)));
                    }
                }
            }
            var rings = Enumerable.Range(1, n).Select(k => Corners.Concat(new[] { Corners[0] }).Select(p => p.Select(v => v * k / n).ToArray()).ToArray()).ToList();
            ramps[GamutOutlineTypes.DeltaEStep] = edges;
            ramps[GamutOutlineTypes.TriangleMesh] = mesh;
            ramps[GamutOutlineTypes.ConstBrightness] = rings;
        }

        /// <summary>
        /// Where an RGB colour of the gamut sits in the chart's space: (a*, b*, L*) for Lab, else
        /// its XYZ.
        /// </summary>
        public Point3D ToChartPoint(double[] rgb)
        {
            double[] xyz = gamut.ToXYZ(rgb[0], rgb[1], rgb[2]);
            double[] lab = CIE_Color.ToLab(xyz[0], xyz[1], xyz[2], 1);
            return space == CIE_ConfigTypes.Lab ? new Point3D(lab[1], lab[2], lab[0]) : new Point3D(xyz[0], xyz[1], xyz[2]);
        }

        /// <summary>
        /// Draws one outline as lines, each point in its RGB colour.
        /// </summary>
        public void GetShadedFrame(GamutOutlineTypes outlineType, OpenGL gl)
        {
            List<double[][]> lines;
            if (!ramps.TryGetValue(outlineType, out lines))
            {
                return;
            }
            gl.Begin(OpenGL.GL_LINES);
            foreach (double[][] line in lines)
            {
                for (int i = 1; i < line.Length; i++)
                {
                    foreach (double[] rgb in new[] { line[i - 1], line[i] })
                    {
                        Point3D p = ToChartPoint(rgb);
                        gl.Color((float)rgb[0], (float)rgb[1], (float)rgb[2]);
                        gl.Vertex(p.X, p.Y, p.Z);
                    }
                }
            }
            gl.End();
        }

        /// <summary>
        /// An RGB colour with channel c at value cv and the channel after it at value dv; the third
        /// channel goes from 0 (t = 0) to 1 (t = 1).
        /// </summary>
        private static double[] Point(int c, double cv, int d, double dv, double t)
        {
            var p = new double[3];
            p[c] = cv;
            p[d] = dv;
            p[3 - c - d] = t;
            return p;
        }
    }
}
