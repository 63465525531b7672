using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Cal.CalIO;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A display's colour model: the XYZ (cd/m²) of black, the XYZ each primary adds at full
    /// drive, and each channel's tone curve (its light as a fraction of full, at sampled drives
    /// 0..1). Measured from a display and kept as an AutoCal log, or made from a target.
    /// </summary>
    public class Profile
    {
        private double[][] inverse;

        public string DisplayName { get; set; }
        public double[] Black { get; set; }
        public double[][] Primaries { get; set; }
        public double[] Levels { get; set; }
        public double[][] Curves { get; set; }

        /// <summary>Rows of XYZ, columns of red, green and blue.</summary>
        internal double[][] Matrix
        {
            get { return Enumerable.Range(0, 3).Select(k => Primaries.Select(p => p[k]).ToArray()).ToArray(); }
        }

        public double[] ToXYZ(double r, double g, double b)
        {
            double[] rgb = { r, g, b };
            return Enumerable.Range(0, 3).Select(k => Black[k] + Enumerable.Range(0, 3).Sum(c => Primaries[c][k] * Interpolate(Levels, Curves[c], rgb[c]))).ToArray();
        }

        /// <summary>The drives that show the XYZ; outside the display's gamut each channel is clipped.</summary>
        public double[] ToDevice(double[] xyz)
        {
            inverse = inverse ?? Invert(Matrix);
            double[] linear = Multiply(inverse, xyz.Select((v, k) => v - Black[k]).ToArray());
            return linear.Select((v, c) => Interpolate(Curves[c], Levels, Math.Max(0, Math.Min(1, v)))).ToArray();
        }

        /// <summary>
        /// The options' target for a display: their primaries and white, with white as bright as
        /// the display shows it, on the display's black.
        /// </summary>
        public static Profile FromTarget(ColorspaceOptions options, Profile display, int steps)
        {
            return FromTarget(options, display.Black, 1 / Multiply(Invert(display.Matrix), options.TargetGamut.ToXYZ(1, 1, 1)).Max(), steps);
        }

        /// <summary>
        /// The options' target: their primaries and white (luminance whiteY above the black),
        /// each channel's tone by their gamma formula.
        /// </summary>
        public static Profile FromTarget(ColorspaceOptions options, double[] black, double whiteY, int steps)
        {
            CalGamut gamut = options.TargetGamut;
            double[] levels = Enumerable.Range(0, steps).Select(i => i / (steps - 1.0)).ToArray();
            double[] tone = levels.Select(options.TargetTone).ToArray();
            return new Profile
            {
                DisplayName = gamut.Key,
                Black = black,
                Primaries = new[] { gamut.ToXYZ(1, 0, 0), gamut.ToXYZ(0, 1, 0), gamut.ToXYZ(0, 0, 1) }.Select(p => p.Select(v => v * whiteY).ToArray()).ToArray(),
                Levels = levels,
                Curves = new[] { tone, tone, tone }
            };
        }

        /// <summary>
        /// Measures black, then each channel's ramp at the stimuli (0 and 1 added) at the options'
        /// encoding. With patches (drives 0..1), the primaries are fitted to their readings by
        /// least squares. Tells the context how many reads it takes. Runs on the IO thread.
        /// </summary>
        public static Profile Measure(CalContext context, ColorspaceOptions options, IEnumerable<double> stimuli, IList<double[]> patches)
        {
            Func<double, double, double, double[]> read = (r, g, b) => options.Read(context, r, g, b);
            Func<double, double> shown = s => Utility.GetPercentActualFromBit(Utility.GetBitFromPercent(s * 100, options.Is8Bit, options.VideoLevels), options.Is8Bit, options.VideoLevels) / 100;
            var profile = new Profile
            {
                DisplayName = context.DisplayResponse == null ? null : context.DisplayResponse.QualifiedName,
                Levels = stimuli.Concat(new[] { 0.0, 1.0 }).Where(s => s >= 0 && s <= 1).Select(shown).Distinct().OrderBy(s => s).ToArray(),
                Primaries = new double[3][],
                Curves = new double[3][]
            };
            context.ReportStatus(new BlockingIOEventArg(Localizer.LOC("READS_REMAINING") + " {r}", BlockingStatusTypes.ReadTimeRemaining, true)
            {
                ReadsRemaining = 1 + 3 * profile.Levels.Length + (patches != null && patches.Count >= 3 ? patches.Count : 0)
            });
            profile.Black = read(0, 0, 0);
            for (int c = 0; c < 3; c++)
            {
                double[][] ramp = profile.Levels.Select(l => Subtract(read(c == 0 ? l : 0, c == 1 ? l : 0, c == 2 ? l : 0), profile.Black)).ToArray();
                double[] full = ramp[ramp.Length - 1];
                double max = 0;
                profile.Primaries[c] = full;
                profile.Curves[c] = ramp.Select(xyz => max = Math.Max(max, Dot(xyz, full) / Dot(full, full))).ToArray();
            }
            if (patches != null && patches.Count >= 3)
            {
                double[][] linear = patches.Select(p => Enumerable.Range(0, 3).Select(c => Interpolate(profile.Levels, profile.Curves[c], p[c])).ToArray()).ToArray();
                double[][] xyz = patches.Select(p => Subtract(read(p[0], p[1], p[2]), profile.Black)).ToArray();
                double[][] normal = Invert(Enumerable.Range(0, 3).Select(i => Enumerable.Range(0, 3).Select(j => linear.Sum(l => l[i] * l[j])).ToArray()).ToArray());
                profile.Primaries = Enumerable.Range(0, 3).Select(c => Enumerable.Range(0, 3).Select(k => Enumerable.Range(0, 3).Sum(j => normal[c][j] * Enumerable.Range(0, xyz.Length).Sum(n => linear[n][j] * xyz[n][k]))).ToArray()).ToArray();
            }
            return profile;
        }

        /// <summary>Per-channel curves (size entries over 0..1) that make the display's grays follow the target's.</summary>
        public double[][] Build1DLut(Profile target, int size)
        {
            double[][] rows = Enumerable.Range(0, size).Select(i => ToDevice(target.ToXYZ(i / (size - 1.0), i / (size - 1.0), i / (size - 1.0)))).ToArray();
            return Enumerable.Range(0, 3).Select(c => rows.Select(row => row[c]).ToArray()).ToArray();
        }

        /// <summary>Writes per-channel curves as lines of "r g b".</summary>
        public static void Write1DLut(string path, double[][] lut)
        {
            File.WriteAllLines(path, Enumerable.Range(0, lut[0].Length).Select(i => Triple(lut[0][i], lut[1][i], lut[2][i])));
        }

        /// <summary>
        /// Writes a 3D LUT (.cube, red fastest) from target drives to display drives: through the
        /// full model, or with toneOnly through the grays' per-channel curves.
        /// </summary>
        public void WriteCube(string path, Profile target, int size, bool toneOnly)
        {
            double[][] gray = Build1DLut(target, size);
            var text = new StringBuilder("TITLE \"" + target.DisplayName + "\"\nLUT_3D_SIZE " + size + "\n");
            for (int b = 0; b < size; b++)
            {
                for (int g = 0; g < size; g++)
                {
                    for (int r = 0; r < size; r++)
                    {
                        double[] d = toneOnly ? new[] { gray[0][r], gray[1][g], gray[2][b] } : ToDevice(target.ToXYZ(r / (size - 1.0), g / (size - 1.0), b / (size - 1.0)));
                        text.Append(Triple(d[0], d[1], d[2])).Append('\n');
                    }
                }
            }
            File.WriteAllText(path, text.ToString());
        }

        public void Save(string path)
        {
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(Profile)).Serialize(stream, this);
        }

        public static Profile Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return (Profile)new XmlSerializer(typeof(Profile)).Deserialize(stream);
        }

        /// <summary>Piecewise-linear y at x over ascending xs, held at the ends.</summary>
        internal static double Interpolate(double[] xs, double[] ys, double x)
        {
            int i = 0;
            while (i < xs.Length - 2 && x > xs[i + 1])
                i++;
            double span = xs[i + 1] - xs[i];
            double t = span > 0 ? Math.Max(0, Math.Min(1, (x - xs[i]) / span)) : 0;
            return ys[i] + t * (ys[i + 1] - ys[i]);
        }

        /// <summary>Solves a·x = b by Gaussian elimination with partial pivoting.</summary>
        internal static double[] Solve(double[][] a, double[] b)
        {
            int n = b.Length;
            double[][] m = a.Select((row, i) => row.Concat(new[] { b[i] }).ToArray()).ToArray();
            for (int col = 0; col < n; col++)
            {
                int pivot = Enumerable.Range(col, n - col).OrderByDescending(r => Math.Abs(m[r][col])).First();
                double[] swap = m[col];
                m[col] = m[pivot];
                m[pivot] = swap;
                for (int r = 0; r < n; r++)
                {
                    double f = r == col || m[col][col] == 0 ? 0 : m[r][col] / m[col][col];
                    for (int k = col; k <= n; k++)
                        m[r][k] -= f * m[col][k];
                }
            }
            return Enumerable.Range(0, n).Select(i => m[i][i] == 0 ? 0 : m[i][n] / m[i][i]).ToArray();
        }

        internal static double[][] Invert(double[][] m)
        {
            double[][] columns = Enumerable.Range(0, 3).Select(j => Solve(m, Enumerable.Range(0, 3).Select(i => i == j ? 1.0 : 0).ToArray())).ToArray();
            return Enumerable.Range(0, 3).Select(i => columns.Select(c => c[i]).ToArray()).ToArray();
        }

        internal static double[] Multiply(double[][] m, double[] v)
        {
            return m.Select(row => Dot(row, v)).ToArray();
        }

        private static double Dot(double[] a, double[] b)
        {
            return a.Select((v, i) => v * b[i]).Sum();
        }

        private static double[] Subtract(double[] a, double[] b)
        {
            return a.Select((v, i) => v - b[i]).ToArray();
        }

        private static string Triple(double r, double g, double b)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000}", r, g, b);
        }
    }
}
