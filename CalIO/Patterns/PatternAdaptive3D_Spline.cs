using System;

namespace Cal.CalIO
{
    /// <summary>
    /// A 3D LUT the program applies to its own patterns: a cube of size³ RGB nodes over the
    /// full input range, read by trilinear interpolation. A new one is the identity.
    /// </summary>
    public class PatternAdaptive3D_Spline
    {
        private readonly int size;
        private readonly double[] nodes;

        public PatternAdaptive3D_Spline() : this(2, null)
        {
        }

        /// <summary>
        /// A LUT of size³ nodes, each an output R, G, B in 0..1, red varying fastest; null gives
        /// the identity.
        /// </summary>
        public PatternAdaptive3D_Spline(int size, double[] nodes)
        {
            if (size < 2 || (nodes != null && nodes.Length != size * size * size * 3))
                throw new ArgumentException("A LUT needs size³ RGB nodes, size 2 or more");
            this.size = size;
            this.nodes = nodes ?? new double[size * size * size * 3];
            IsUnity = true;
            for (int i = 0; i < this.nodes.Length; i++)
            {
                int index = i / 3;
                for (int c = i % 3; c > 0; c--)
                    index /= size;
                double identity = (double)(index % size) / (size - 1);
                if (nodes == null)
                    this.nodes[i] = identity;
                else if (Math.Abs(nodes[i] - identity) > 1e-6)
                    IsUnity = false;
            }
        }

        /// <summary>True when the LUT changes no colour.</summary>
        public bool IsUnity { get; private set; }

        /// <summary>
        /// Corrects an 8-bit colour in place; video-level colours map 16..235 onto the LUT's range.
        /// </summary>
        public void Interpolate_RGB_8Bit(ref byte r, ref byte g, ref byte b, bool isVideo)
        {
            double black = isVideo ? 16 : 0;
            double range = isVideo ? 219 : 255;
            double[] input = { (r - black) / range, (g - black) / range, (b - black) / range };
            int[] cell = new int[3];
            double[] frac = new double[3];
            for (int c = 0; c < 3; c++)
            {
                double pos = Math.Max(0, Math.Min(1, input[c])) * (size - 1);
                cell[c] = Math.Min((int)pos, size - 2);
                frac[c] = pos - cell[c];
            }
            double[] output = new double[3];
            for (int corner = 0; corner < 8; corner++)
            {
                double weight = 1;
                int index = 0;
                for (int c = 2; c >= 0; c--)
                {
                    int step = (corner >> c) & 1;
                    weight *= step == 1 ? frac[c] : 1 - frac[c];
                    index = index * size + cell[c] + step;
                }
                for (int c = 0; c < 3; c++)
                    output[c] += weight * nodes[index * 3 + c];
            }
            r = ToByte(output[0], black, range);
            g = ToByte(output[1], black, range);
            b = ToByte(output[2], black, range);
        }

        private static byte ToByte(double value, double black, double range)
        {
            return (byte)Math.Round(Math.Max(0, Math.Min(255, black + value * range)));
        }
    }
}
