/*
 * Writes version 2 ICC display profiles as big-endian bytes and picks the pair of profiles that
 * patterns are converted between. GetICCs asks GDI for the profile of the window's monitor. It
 * then models the options' target with Profile.FromTarget and writes that model to a temp file
 * only when no file with the same name exists yet. WriteICC adapts the model's primaries to D50
 * and folds black into 256-point tone curves. It then lays out the header, the tag table and the
 * tag data, padding each tag to four bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Writes ICC profiles (version 2, RGB display, matrix and tone curves) of display models, and
    /// finds the profiles patterns are converted between.
    /// </summary>
    public class ICC_Manager
    {
        /// <summary>
        /// D50 white of the profile connection space, with Y = 1.
        /// </summary>
        private static readonly double[] D50 = { 0.9642, 1, 0.8249 };
        /// <summary>
        /// Bradford cone-response matrix used for chromatic adaptation.
        /// </summary>
        private static readonly double[][] Bradford = { new[] { 0.8951, 0.2664, -0.1614 }, new[] { -0.7502, 1.7135, 0.0367 }, new[] { 0.0389, -0.0685, 1.0296 } };

        /// <summary>
        /// The profile of the monitor the window is on (null when it has none), and a profile of
        /// the options' target colour space between the pattern's black and white luminance.
        /// </summary>
        public void GetICCs(Window window, IOptions options, double minY, double maxY, out Uri deviceICC, out Uri sourceICC)
        {
            deviceICC = null;
            IntPtr handle = new WindowInteropHelper(window).Handle;
            IntPtr dc = GetDC(handle);
            uint size = 260;
            var path = new StringBuilder((int)size);
            // When GDI reports no profile, deviceICC stays null; the device context is released
            // either way.
            if (GetICMProfile(dc, ref size, path))
                deviceICC = new Uri(path.ToString());
            ReleaseDC(handle, dc);
            // Options that are not ColorspaceOptions fall back to a default target.
            var target = options as ColorspaceOptions ?? new ColorspaceOptions();
            double blackY = Math.Max(0, minY);
            CalGamut gamut = target.TargetGamut;
            // Black is the target white scaled by blackY, and white sits maxY − blackY above it,
            // or 100 − blackY when maxY is not above black; e.g. minY 0.05, maxY 120 gives whiteY
            // 119.95.
            Profile profile = Profile.FromTarget(target, gamut.ToXYZ(1, 1, 1).Select(v => v * blackY).ToArray(), (maxY > blackY ? maxY : 100) - blackY, 256);
            // The name hashes the primaries, white, gamma and luminance range, so a changed target
            // gets a new file.
            string file = Path.Combine(Path.GetTempPath(), string.Format("CalUI_{0}_{1:X8}.icc", gamut.Key, (uint)string.Join(" ", gamut.Red.Concat(gamut.Green).Concat(gamut.Blue).Concat(gamut.White).Concat(new[] { target.Gamma, minY, maxY })).GetHashCode()));
            if (!File.Exists(file))
                WriteICC(profile, file, gamut.Key);
            sourceICC = new Uri(file);
        }

        /// <summary>
        /// Writes the model as an ICC profile: its primaries adapted (Bradford) from its white to
        /// the D50 connection space, its white as media white, its black folded into the curves.
        /// </summary>
        public static void WriteICC(Profile profile, string path, string description)
        {
            double[] white = profile.ToXYZ(1, 1, 1);
            double span = white[1] - profile.Black[1];
            // Black as a fraction of the white span; e.g. black Y 0.1 and white Y 100.1 give span
            // 100 and black 0.001.
            double black = profile.Black[1] / span;
            double[] source = Profile.Multiply(Bradford, white.Select(v => v / white[1]).ToArray());
            double[] target = Profile.Multiply(Bradford, D50);
            double[][] scale = Enumerable.Range(0, 3).Select(i => Enumerable.Range(0, 3).Select(j => i == j ? target[i] / source[i] : 0).ToArray()).ToArray();
            // Von Kries scaling in Bradford space: adapt = B⁻¹·diag(D50 cone / white cone)·B.
            double[][] adapt = Product(Profile.Invert(Bradford), Product(scale, Bradford));
            var tags = new List<KeyValuePair<string, byte[]>>
            {
                Tag("desc", Concat(Ascii("desc"), new byte[4], UInt((uint)description.Length + 1), Ascii(description), new byte[1 + 8 + 3 + 67])),
                Tag("cprt", Concat(Ascii("text"), new byte[4], Ascii("No copyright"), new byte[1])),
                Tag("wtpt", XYZ(white.Select(v => v / white[1]).ToArray()))
            };
            for (int c = 0; c < 3; c++)
            {
                double[] curve = profile.Curves[c];
                // Dividing by span makes white Y equal 1 before adapting to D50.
                tags.Add(Tag("rgb"[c] + "XYZ", XYZ(Profile.Multiply(adapt, profile.Primaries[c].Select(v => v / span).ToArray()))));
                // Each sample becomes (black + v)/(1 + black), clamped and scaled to 16 bits; with
                // black 0.001, drive 0 gives 65 and full drive gives 65535.
                byte[] points = Enumerable.Range(0, 256).Select(i => (ushort)Math.Round(65535 * Math.Max(0, Math.Min(1, (black + Profile.Interpolate(profile.Levels, curve, i / 255.0)) / (1 + black)))))
                    .SelectMany(u => new[] { (byte)(u >> 8), (byte)u }).ToArray();
                tags.Add(Tag("rgb"[c] + "TRC", Concat(Ascii("curv"), new byte[4], UInt(256), points)));
            }
            // Tag data begins after the 128-byte header, the 4-byte tag count and 12 bytes per
            // table entry.
            int offset = 128 + 4 + 12 * tags.Count;
            var table = new List<byte>(UInt((uint)tags.Count));
            var data = new List<byte>();
            foreach (KeyValuePair<string, byte[]> tag in tags)
            {
                table.AddRange(Concat(Ascii(tag.Key), UInt((uint)(offset + data.Count)), UInt((uint)tag.Value.Length)));
                data.AddRange(tag.Value);
                // Pads each tag to a multiple of four; e.g. a 30-byte tag gets 2 zero bytes.
                data.AddRange(new byte[(4 - tag.Value.Length % 4) % 4]);
            }
            DateTime now = DateTime.UtcNow;
            // Version 2.1, monitor class, RGB data, XYZ connection space and a date of six 16-bit
            // fields. The Skip(8) drops the XYZ type header, leaving the 12-byte illuminant. The
            // zero blocks fill the remaining fields up to 128 bytes.
            byte[] header = Concat(UInt((uint)(offset + data.Count)), new byte[4], new byte[] { 2, 0x10, 0, 0 }, Ascii("mntrRGB XYZ "),
                new[] { now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second }.SelectMany(n => new[] { (byte)(n >> 8), (byte)n }).ToArray(),
                Ascii("acspMSFT"), new byte[24], XYZ(D50).Skip(8).ToArray(), new byte[48]);
            File.WriteAllBytes(path, Concat(header, table.ToArray(), data.ToArray()));
        }

        private static double[][] Product(double[][] a, double[][] b)
        {
            return a.Select(row => Enumerable.Range(0, 3).Select(j => Enumerable.Range(0, 3).Sum(k => row[k] * b[k][j])).ToArray()).ToArray();
        }

        private static KeyValuePair<string, byte[]> Tag(string signature, byte[] data)
        {
            return new KeyValuePair<string, byte[]>(signature, data);
        }

        /// <summary>An XYZType: the signature, then three s15Fixed16 numbers.</summary>
        private static byte[] XYZ(double[] xyz)
        {
            // Values are rounded to s15Fixed16, and the int cast keeps negatives in two's
            // complement.
            return Concat(Ascii("XYZ "), new byte[4], xyz.SelectMany(v => UInt((uint)(int)Math.Round(v * 65536))).ToArray());
        }

        private static byte[] UInt(uint value)
        {
            // Big-endian, as ICC requires.
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr dc);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetICMProfile(IntPtr dc, ref uint size, StringBuilder fileName);
    }
}
