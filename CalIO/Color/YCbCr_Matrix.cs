using System;

namespace Cal.CalIO
{
    /// <summary>
    /// An RGB to YCbCr matrix, given by its red and blue luma weights.
    /// </summary>
    public class YCbCr_Matrix
    {
        /// <summary>ITU-R BT.709.</summary>
        public static readonly YCbCr_Matrix Rec709 = new YCbCr_Matrix(0.2126, 0.0722);

        private readonly double kr;
        private readonly double kb;

        public YCbCr_Matrix(double kr, double kb)
        {
            this.kr = kr;
            this.kb = kb;
        }

        /// <summary>
        /// Encodes a pair of full-range 12-bit RGB pixels as 4:2:2: a luma per pixel and the
        /// pair's mean chroma about CbCrOffset.
        /// </summary>
        public void Encode422(ushort red1, ushort green1, ushort blue1, ushort red2, ushort green2, ushort blue2, ushort CbCrOffset, ref ushort Y1, ref ushort Y2, ref ushort Cb, ref ushort Cr)
        {
            double y1 = Luma(red1, green1, blue1);
            double y2 = Luma(red2, green2, blue2);
            Y1 = Clip(y1);
            Y2 = Clip(y2);
            Cb = Clip(CbCrOffset + ((blue1 - y1) + (blue2 - y2)) / (4 * (1 - kb)));
            Cr = Clip(CbCrOffset + ((red1 - y1) + (red2 - y2)) / (4 * (1 - kr)));
        }

        private double Luma(double red, double green, double blue)
        {
            return kr * red + (1 - kr - kb) * green + kb * blue;
        }

        private static ushort Clip(double value)
        {
            return (ushort)Math.Max(0, Math.Min(4095, Math.Round(value)));
        }
    }
}
