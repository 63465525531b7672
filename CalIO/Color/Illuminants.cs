using System.Collections.Generic;
using System.Linq;

namespace Cal.CalIO
{
    /// <summary>
    /// The standard observers whose colour-matching functions turn a spectrum into XYZ.
    /// </summary>
    public enum ColorMatchingFunction
    {
        CIE1931StdObserver
    }

    /// <summary>
    /// The standard illuminants.
    /// </summary>
    public enum IlluminatTypes
    {
        D65
    }

    /// <summary>
    /// The relative spectral power distributions of the standard illuminants, 380 to 780 nm in
    /// 5 nm steps (81 values, 100 at 560 nm).
    /// </summary>
    public static class Illuminants
    {
        private static readonly Dictionary<IlluminatTypes, double[]> spectra = new Dictionary<IlluminatTypes, double[]>
        {
            {
                IlluminatTypes.D65, new[]
                {
                            49.9755, 52.3118, 54.6482, 68.7015, 82.7549, 87.1204, 91.486, 92.4589, 93.4318, 90.057,
                            86.6823, 95.7736, 104.865, 110.936, 117.008, 117.41, 117.812, 116.336, 114.861, 115.392,
                            115.923, 112.367, 108.811, 109.082, 109.354, 108.578, 107.802, 106.296, 104.79, 106.239,
                            107.689, 106.047, 104.405, 104.225, 104.046, 102.023, 100.0, 98.1671, 96.3342, 96.0611,
                            95.788, 92.2368, 88.6856, 89.3459, 90.0062, 89.8026, 89.5991, 88.6489, 87.6987, 85.4936,
                            83.2886, 83.4939, 83.6992, 81.863, 80.0268, 80.1207, 80.2146, 81.2462, 82.2778, 80.281,
                            78.2842, 74.0027, 69.7213, 70.6652, 71.6091, 72.979, 74.349, 67.9765, 61.604, 65.7448,
                            69.8856, 72.4863, 75.087, 69.3398, 63.5927, 55.0054, 46.4182, 56.6118, 66.8054, 65.0941,
                            63.3828
                }
            }
        };

        /// <summary>
        /// A copy of the illuminant's spectral power distribution.
        /// </summary>
        public static double[] GetIlluminant(IlluminatTypes type)
        {
            return (double[])spectra[type].Clone();
        }
    }

    public static partial class Formulas
    {
        /// <summary>
        /// The observers' colour-matching functions x̄, ȳ, z̄ by wavelength, 380 to 780 nm in 5 nm
        /// steps, one triplet per wavelength.
        /// </summary>
        private static readonly Dictionary<ColorMatchingFunction, double[]> observers = new Dictionary<ColorMatchingFunction, double[]>
        {
            {
                ColorMatchingFunction.CIE1931StdObserver, new[]
                {
                    0.0014, 0, 0.0065, 0.0022, 0.0001, 0.0105, 0.0042, 0.0001, 0.0201, 0.0076, 0.0002, 0.0362, 0.0143,
                    0.0004, 0.0679, 0.0232, 0.0006, 0.1102, 0.0435, 0.0012, 0.2074, 0.0776, 0.0022, 0.3713, 0.1344,
                    0.004, 0.6456, 0.2148, 0.0073, 1.0391, 0.2839, 0.0116, 1.3856, 0.3285, 0.0168, 1.623, 0.3483,
                    0.023, 1.7471, 0.3481, 0.0298, 1.7826, 0.3362, 0.038, 1.7721, 0.3187, 0.048, 1.7441, 0.2908, 0.06,
                    1.6692, 0.2511, 0.0739, 1.5281, 0.1954, 0.091, 1.2876, 0.1421, 0.1126, 1.0419, 0.0956, 0.139,
                    0.813, 0.058, 0.1693, 0.6162, 0.032, 0.208, 0.4652, 0.0147, 0.2586, 0.3533, 0.0049, 0.323, 0.272,
                    0.0024, 0.4073, 0.2123, 0.0093, 0.503, 0.1582, 0.0291, 0.6082, 0.1117, 0.0633, 0.71, 0.0782,
                    0.1096, 0.7932, 0.0573, 0.1655, 0.862, 0.0422, 0.2257, 0.9149, 0.0298, 0.2904, 0.954, 0.0203,
                    0.3597, 0.9803, 0.0134, 0.4334, 0.995, 0.0087, 0.5121, 1, 0.0057, 0.5945, 0.995, 0.0039, 0.6784,
                    0.9786, 0.0027, 0.7621, 0.952, 0.0021, 0.8425, 0.9154, 0.0018, 0.9163, 0.87, 0.0017, 0.9786,
                    0.8163, 0.0014, 1.0263, 0.757, 0.0011, 1.0567, 0.6949, 0.001, 1.0622, 0.631, 0.0008, 1.0456,
                    0.5668, 0.0006, 1.0026, 0.503, 0.0003, 0.9384, 0.4412, 0.0002, 0.8544, 0.381, 0.0002, 0.7514,
                    0.321, 0.0001, 0.6424, 0.265, 0, 0.5419, 0.217, 0, 0.4479, 0.175, 0, 0.3608, 0.1382, 0, 0.2835,
                    0.107, 0, 0.2187, 0.0816, 0, 0.1649, 0.061, 0, 0.1212, 0.0446, 0, 0.0874, 0.032, 0, 0.0636, 0.0232,
                    0, 0.0468, 0.017, 0, 0.0329, 0.0119, 0, 0.0227, 0.0082, 0, 0.0158, 0.0057, 0, 0.0114, 0.0041, 0,
                    0.0081, 0.0029, 0, 0.0058, 0.0021, 0, 0.0041, 0.0015, 0, 0.0029, 0.001, 0, 0.002, 0.0007, 0,
                    0.0014, 0.0005, 0, 0.001, 0.0004, 0, 0.0007, 0.0002, 0, 0.0005, 0.0002, 0, 0.0003, 0.0001, 0,
                    0.0002, 0.0001, 0, 0.0002, 0.0001, 0, 0.0001, 0, 0, 0.0001, 0, 0, 0.0001, 0, 0, 0, 0, 0
                }
            }
        };

        /// <summary>
        /// The observer's colour-matching functions x̄, ȳ and z̄, 380 to 780 nm in 5 nm steps (the
        /// steps of the illuminant spectra).
        /// </summary>
        public static double[][] GetColorMatchingFunction(ColorMatchingFunction observer)
        {
            double[] table = observers[observer];
            return Enumerable.Range(0, 3).Select(c => Enumerable.Range(0, table.Length / 3).Select(i => table[3 * i + c]).ToArray()).ToArray();
        }

        /// <summary>
        /// The xy chromaticity of a spectrum seen through colour-matching functions of the same
        /// wavelengths.
        /// </summary>
        public static void Illuminant_To_xy(double[][] colorMatchingFunction, double[] spectrum, out double x, out double y)
        {
            double[] xyz = Spectrum_To_XYZ(colorMatchingFunction, spectrum);
            double sum = xyz.Sum();
            x = xyz[0] / sum;
            y = xyz[1] / sum;
        }

        /// <summary>
        /// The XYZ (cd/m²) of a spectral radiance (W/(sr·m²·nm)) at the colour-matching functions'
        /// wavelengths: 683 lm/W times the sum over the 5 nm steps.
        /// </summary>
        public static double[] Spectrum_To_XYZ(double[][] colorMatchingFunction, double[] spectrum)
        {
            return colorMatchingFunction.Select(cmf => 683 * 5 * cmf.Zip(spectrum, (c, s) => c * s).Sum()).ToArray();
        }
    }
}
