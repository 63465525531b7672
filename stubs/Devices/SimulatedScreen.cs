// Simulated stand-in for a display panel and the signal on its input: the simulated source
// drives it, the simulated display adjusts it and the simulated meter measures it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cal.CalIO;

namespace Cal.SimulatedDevices
{
    /// <summary>
    /// The screen: the signal shown, which takes LatencySeconds to replace the previous one.
    /// </summary>
    internal static class SimulatedScreen
    {
        internal const double LatencySeconds = 0.05;
        internal static readonly SimulatedPanel Panel = new SimulatedPanel();
        private static readonly object sync = new object();
        private static double[] shown = { 0, 0, 0, 100 };
        private static double[] incoming = shown;
        private static DateTime changed = DateTime.MinValue;

        /// <summary>Takes RGB code values, decoded as full or video range, and the window size in percent.</summary>
        internal static void Show(int red, int green, int blue, bool is8Bit, bool isVideoLevel, double windowSize)
        {
            lock (sync)
            {
                shown = Current();
                incoming = new[] { Decode(red, is8Bit, isVideoLevel), Decode(green, is8Bit, isVideoLevel), Decode(blue, is8Bit, isVideoLevel), windowSize };
                changed = DateTime.UtcNow;
            }
        }

        /// <summary>XYZ, in cd/m², at the centre of the window, and the spectral radiance there.</summary>
        internal static double[] Measure(out double[] spectrum)
        {
            lock (sync)
                return Panel.Render(Current(), out spectrum);
        }

        private static double[] Current()
        {
            return (DateTime.UtcNow - changed).TotalSeconds >= LatencySeconds ? incoming : shown;
        }

        private static double Decode(int code, bool is8Bit, bool isVideoLevel)
        {
            double black = isVideoLevel ? (is8Bit ? 16 : 64) : 0;
            double white = isVideoLevel ? (is8Bit ? 235 : 940) : (is8Bit ? 255 : 1023);
            return (code - black) / (white - black);
        }
    }

    /// <summary>
    /// The panel: picture modes (memories) of settings, a 1D LUT, and the signal-to-light model:
    /// 1D LUT, contrast and brightness, RGB gain and offset, gamma, CMS saturation of the Rec.709
    /// primaries, CMS hue (each primary turned toward its neighbour), backlight, eco and blue-only, window-size limiting, 1000:1 native contrast.
    /// Each primary emits a spectrum: smooth bands at 620, 545 and 460 nm, mixed with a little of the
    /// others so that it integrates to the primary's XYZ.
    /// </summary>
    internal class SimulatedPanel
    {
        internal static readonly string[] Modes = { "Standard", "Cinema", "Custom" };
        internal static readonly string[] Channels = { "Red", "Green", "Blue" };
        private static readonly double[][] primaries = { new[] { 0.4124, 0.2126, 0.0193 }, new[] { 0.3576, 0.7152, 0.1192 }, new[] { 0.1805, 0.0722, 0.9505 } };
        private static readonly double[] white = Enumerable.Range(0, 3).Select(k => primaries.Sum(p => p[k])).ToArray();
        private static readonly double[][] spectra = PrimarySpectra();
        private readonly object sync = new object();
        private Dictionary<string, double>[] memories;
        private double[][] lut;
        private int mode;
        private string name;

        internal SimulatedPanel()
        {
            Reset();
        }

        internal void Reset()
        {
            lock (sync)
            {
                memories = Modes.Select(Defaults).ToArray();
                lut = null;
                mode = 0;
                name = "Simulated Display";
            }
        }

        internal int Mode
        {
            get { lock (sync) return mode; }
            set { lock (sync) mode = Math.Max(0, Math.Min(Modes.Length - 1, value)); }
        }

        internal string Name
        {
            get { lock (sync) return name; }
            set { lock (sync) name = value ?? ""; }
        }

        internal double Get(string key)
        {
            lock (sync)
                return memories[mode][key];
        }

        internal void Set(string key, double value)
        {
            lock (sync)
                memories[mode][key] = value;
        }

        internal void LoadLut(double[][] curves)
        {
            lock (sync)
                lut = curves;
        }

        /// <summary>XYZ and spectral radiance of a signal: R, G, B (0..1) and window size in percent.</summary>
        internal double[] Render(double[] signal, out double[] spectrum)
        {
            double[] drive = Drive(signal);
            spectrum = Mix(drive, spectra);
            return Mix(drive, primaries);
        }

        /// <summary>How much of each primary a signal lights.</summary>
        private double[] Drive(double[] signal)
        {
            lock (sync)
            {
                Dictionary<string, double> m = memories[mode];
                double peak = 3 * m["Backlight"] * (m["Eco"] == 1 ? 0.7 : 1);
                if (signal[3] > 25)
                    peak *= 1 - 0.2 * (signal[3] - 25) / 75;
                double[] drive = { peak / 1000, peak / 1000, peak / 1000 };
                for (int c = 0; c < 3; c++)
                {
                    double s = Clamp(signal[c]);
                    if (lut != null)
                        s = Interpolate(lut[c], s);
                    s = s * m["Contrast"] / 50 + (m["Brightness"] - 50) / 250;
                    s = s * m[Channels[c] + "Gain"] / 100 + m[Channels[c] + "Offset"] / 500;
                    double light = c < 2 && m["BlueOnly"] == 1 ? 0 : peak * Math.Pow(Clamp(s), m["Gamma"]);
                    double saturation = m[Channels[c] + "Saturation"] / 50;
                    double hue = Math.Abs(m[Channels[c] + "Hue"] / 100);
                    int next = (c + (m[Channels[c] + "Hue"] > 0 ? 1 : 2)) % 3;
                    double luminance = primaries[c][1] * (1 - hue) + primaries[next][1] * hue;
                    for (int k = 0; k < 3; k++)
                        drive[k] += light * (1 - saturation) * luminance;
                    drive[c] += light * saturation * (1 - hue);
                    drive[next] += light * saturation * hue;
                }
                return drive;
            }
        }

        /// <summary>The sum of the rows weighted by the drive of their primaries.</summary>
        private static double[] Mix(double[] drive, double[][] rows)
        {
            return Enumerable.Range(0, rows[0].Length).Select(k => drive.Select((d, c) => d * rows[c][k]).Sum()).ToArray();
        }

        /// <summary>Gaussian bands mixed, by Cramer's rule, so that their CIE 1931 XYZ are the primaries'.</summary>
        private static double[][] PrimarySpectra()
        {
            double[][] cmf = Formulas.GetColorMatchingFunction(ColorMatchingFunction.CIE1931StdObserver);
            double[][] bands = new[] { new[] { 620.0, 15 }, new[] { 545.0, 20 }, new[] { 460.0, 12 } }
                .Select(b => Enumerable.Range(0, cmf[0].Length).Select(i => Math.Exp(-Math.Pow((380 + 5 * i - b[0]) / b[1], 2) / 2)).ToArray()).ToArray();
            double[][] xyz = bands.Select(b => Formulas.Spectrum_To_XYZ(cmf, b)).ToArray();
            return primaries.Select(p => Mix(Enumerable.Range(0, 3).Select(j => Det(xyz.Select((b, k) => k == j ? p : b).ToArray()) / Det(xyz)).ToArray(), bands)).ToArray();
        }

        private static double Det(double[][] v)
        {
            return v[0][0] * (v[1][1] * v[2][2] - v[1][2] * v[2][1]) + v[0][1] * (v[1][2] * v[2][0] - v[1][0] * v[2][2]) + v[0][2] * (v[1][0] * v[2][1] - v[1][1] * v[2][0]);
        }

        /// <summary>An EDID 1.4 block, as hex text: maker "SIM", the Rec.709 chromaticities, the name and serial.</summary>
        internal string Edid(string serial)
        {
            var edid = new byte[128];
            new byte[] { 0, 255, 255, 255, 255, 255, 255, 0, (19 << 2) | (9 >> 3), ((9 & 7) << 5) | 13, 1, 0, 1, 0, 0, 0, 1, 34, 1, 4, 0x80, 60, 34, 120, 0x0A }.CopyTo(edid, 0);
            double[] xy = primaries.Concat(new[] { white }).SelectMany(p => new[] { p[0] / p.Sum(), p[1] / p.Sum() }).ToArray();
            int[] bits = xy.Select(v => (int)Math.Round(v * 1024)).ToArray();
            for (int i = 0; i < 8; i++)
            {
                edid[25 + i / 4] |= (byte)((bits[i] & 3) << (6 - 2 * (i % 4)));
                edid[27 + i] = (byte)(bits[i] >> 2);
            }
            for (int i = 38; i < 54; i++)
                edid[i] = 1;
            Descriptor(edid, 54, 0xFC, Name);
            Descriptor(edid, 72, 0xFF, serial);
            Descriptor(edid, 90, 0x10, "");
            Descriptor(edid, 108, 0x10, "");
            edid[127] = (byte)(256 - edid.Take(127).Sum(b => b) % 256);
            var text = new StringBuilder();
            for (int i = 0; i < 128; i++)
                text.Append(edid[i].ToString("X2")).Append(i % 16 == 15 ? Environment.NewLine : " ");
            return text.ToString();
        }

        private static void Descriptor(byte[] edid, int offset, byte tag, string text)
        {
            edid[offset + 3] = tag;
            byte[] chars = Encoding.ASCII.GetBytes((text.Length > 13 ? text.Substring(0, 13) : text + (tag == 0x10 ? "" : "\n")).PadRight(13, tag == 0x10 ? '\0' : ' '));
            chars.CopyTo(edid, offset + 5);
        }

        internal static Dictionary<string, double> Defaults(string mode)
        {
            var settings = new Dictionary<string, double>
            {
                { "Backlight", mode == "Cinema" ? 30 : 50 }, { "Brightness", 50 }, { "Contrast", 50 },
                { "Gamma", mode == "Cinema" ? 2.4 : 2.2 }, { "Eco", 0 }, { "BlueOnly", 0 }
            };
            foreach (string channel in Channels)
            {
                settings[channel + "Gain"] = 100;
                settings[channel + "Offset"] = 0;
                settings[channel + "Saturation"] = 50;
                settings[channel + "Hue"] = 0;
            }
            return settings;
        }

        private static double Clamp(double v)
        {
            return Math.Max(0, Math.Min(1, v));
        }

        private static double Interpolate(double[] curve, double s)
        {
            double position = s * (curve.Length - 1);
            int i = Math.Min((int)position, curve.Length - 2);
            return curve[i] + (curve[i + 1] - curve[i]) * (position - i);
        }
    }
}
