using System;

namespace Cal.CalIO
{
    /// <summary>
    /// Conversions of absolute XYZ (cd/m²) into the CIE colour spaces the charts and ΔE formulas
    /// use; the reference white is D65 at the given luminance.
    /// </summary>
    public static class CIE_Color
    {
        private static readonly double[] D65 = { 0.95047, 1.0, 1.08883 };

        /// <summary>
        /// CIE L*a*b* of a colour, as { L*, a*, b* }.
        /// </summary>
        public static double[] ToLab(double X, double Y, double Z, double whiteY)
        {
            double fx = F(X / (D65[0] * whiteY)), fy = F(Y / whiteY), fz = F(Z / (D65[2] * whiteY));
            return new[] { 116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz) };
        }

        /// <summary>
        /// CIE L*u*v* of a colour, as { L*, u*, v* }.
        /// </summary>
        public static double[] ToLuv(double X, double Y, double Z, double whiteY)
        {
            double L = 116 * F(Y / whiteY) - 16;
            double d = X + 15 * Y + 3 * Z, dn = D65[0] + 15 + 3 * D65[2];
            double u = d > 0 ? 4 * X / d : 0, v = d > 0 ? 9 * Y / d : 0;
            return new[] { L, 13 * L * (u - 4 * D65[0] / dn), 13 * L * (v - 9 / dn) };
        }

        /// <summary>
        /// ICtCp (BT.2100, PQ) of a colour, as { I, Ct, Cp }.
        /// </summary>
        public static double[] ToICtCp(double X, double Y, double Z)
        {
            double l = PQ(0.3592 * X + 0.6976 * Y - 0.0358 * Z);
            double m = PQ(-0.1922 * X + 1.1004 * Y + 0.0755 * Z);
            double s = PQ(0.0070 * X + 0.0749 * Y + 0.8434 * Z);
            return new[] { 0.5 * l + 0.5 * m, (6610 * l - 13613 * m + 7003 * s) / 4096, (17933 * l - 17390 * m - 543 * s) / 4096 };
        }

        private static double F(double t)
        {
            return t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
        }

        private static double PQ(double luminance)
        {
            double y = Math.Pow(Math.Max(0, luminance) / 10000, 0.1593017578125);
            return Math.Pow((0.8359375 + 18.8515625 * y) / (1 + 18.6875 * y), 78.84375);
        }
    }

    /// <summary>
    /// The differences between a colour and its reference under each ΔE formula. dE94 leaves out
    /// the lightness term; dE94_L keeps it.
    /// </summary>
    public class DeltaEs
    {
        /// <summary>
        /// Compares two absolute XYZ colours (cd/m²) against a D65 white of the given luminance.
        /// </summary>
        public DeltaEs(double[] xyz, double[] referenceXyz, double whiteY)
        {
            double[] lab = CIE_Color.ToLab(xyz[0], xyz[1], xyz[2], whiteY);
            double[] refLab = CIE_Color.ToLab(referenceXyz[0], referenceXyz[1], referenceXyz[2], whiteY);
            dE76_Lab = Distance(lab, refLab, 1);
            dE76_LUV = Distance(CIE_Color.ToLuv(xyz[0], xyz[1], xyz[2], whiteY), CIE_Color.ToLuv(referenceXyz[0], referenceXyz[1], referenceXyz[2], whiteY), 1);
            double itp = Distance(CIE_Color.ToICtCp(xyz[0], xyz[1], xyz[2]), CIE_Color.ToICtCp(referenceXyz[0], referenceXyz[1], referenceXyz[2]), 0.5);
            dE_ICtCp_720 = 720 * itp;
            dE_ICtCp_240 = 240 * itp;

            double refC = Math.Sqrt(refLab[1] * refLab[1] + refLab[2] * refLab[2]);
            double dC = Math.Sqrt(lab[1] * lab[1] + lab[2] * lab[2]) - refC;
            double dH2 = Math.Max(0, Math.Pow(lab[1] - refLab[1], 2) + Math.Pow(lab[2] - refLab[2], 2) - dC * dC);
            double chroma94 = Math.Pow(dC / (1 + 0.045 * refC), 2) + dH2 / Math.Pow(1 + 0.015 * refC, 2);
            dE94 = Math.Sqrt(chroma94);
            dE94_L = Math.Sqrt(chroma94 + Math.Pow(lab[0] - refLab[0], 2));
            dE2000 = DE2000(refLab, lab);
        }

        public double dE2000 { get; }
        public double dE94 { get; }
        public double dE94_L { get; }
        public double dE76_Lab { get; }
        public double dE76_LUV { get; }
        public double dE_ICtCp_240 { get; }
        public double dE_ICtCp_720 { get; }

        /// <summary>
        /// CIEDE2000 of two L*a*b* colours.
        /// </summary>
        internal static double DE2000(double[] lab1, double[] lab2)
        {
            double c7 = Math.Pow((Math.Sqrt(lab1[1] * lab1[1] + lab1[2] * lab1[2]) + Math.Sqrt(lab2[1] * lab2[1] + lab2[2] * lab2[2])) / 2, 7);
            double g = 1 + 0.5 * (1 - Math.Sqrt(c7 / (c7 + Math.Pow(25, 7))));
            double a1 = g * lab1[1], a2 = g * lab2[1];
            double c1 = Math.Sqrt(a1 * a1 + lab1[2] * lab1[2]), c2 = Math.Sqrt(a2 * a2 + lab2[2] * lab2[2]);
            double h1 = Hue(a1, lab1[2]), h2 = Hue(a2, lab2[2]);
            double dh = c1 * c2 == 0 ? 0 : h2 - h1 > 180 ? h2 - h1 - 360 : h2 - h1 < -180 ? h2 - h1 + 360 : h2 - h1;
            double dL = lab2[0] - lab1[0], dC = c2 - c1, dH = 2 * Math.Sqrt(c1 * c2) * Math.Sin(Rad(dh / 2));
            double l = (lab1[0] + lab2[0]) / 2, c = (c1 + c2) / 2;
            double h = c1 * c2 == 0 ? h1 + h2 : Math.Abs(h1 - h2) <= 180 ? (h1 + h2) / 2 : h1 + h2 < 360 ? (h1 + h2 + 360) / 2 : (h1 + h2 - 360) / 2;
            double t = 1 - 0.17 * Math.Cos(Rad(h - 30)) + 0.24 * Math.Cos(Rad(2 * h)) + 0.32 * Math.Cos(Rad(3 * h + 6)) - 0.2 * Math.Cos(Rad(4 * h - 63));
            double cp7 = Math.Pow(c, 7);
            double rt = -Math.Sin(Rad(60 * Math.Exp(-Math.Pow((h - 275) / 25, 2)))) * 2 * Math.Sqrt(cp7 / (cp7 + Math.Pow(25, 7)));
            double sl = 1 + 0.015 * Math.Pow(l - 50, 2) / Math.Sqrt(20 + Math.Pow(l - 50, 2));
            double tc = dC / (1 + 0.045 * c), th = dH / (1 + 0.015 * c * t);
            return Math.Sqrt(Math.Pow(dL / sl, 2) + tc * tc + th * th + rt * tc * th);
        }

        private static double Hue(double a, double b)
        {
            double h = Math.Atan2(b, a) * 180 / Math.PI;
            return h < 0 ? h + 360 : h;
        }

        private static double Rad(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        /// <summary>
        /// The distance between two colours of three components, the second weighted.
        /// </summary>
        private static double Distance(double[] p, double[] q, double secondWeight)
        {
            return Math.Sqrt(Math.Pow(p[0] - q[0], 2) + Math.Pow(secondWeight * (p[1] - q[1]), 2) + Math.Pow(p[2] - q[2], 2));
        }
    }
}
