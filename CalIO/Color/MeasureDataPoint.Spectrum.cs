namespace Cal.CalIO
{
    public partial class MeasureDataPoint
    {
        /// <summary>
        /// The measured spectral radiance, W/(sr·m²·nm), 380 to 780 nm in 5 nm steps; null when
        /// the meter measures no spectra.
        /// </summary>
        public double[] Spectrum { get; set; }
    }
}
