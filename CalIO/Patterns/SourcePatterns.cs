using CalAppPlatform;

namespace Cal.CalIO
{
    public partial interface ISourcePattern
    {
        /// <summary>The command that names the pattern, e.g. "CONTRAST"; null for a plain window.</summary>
        string Command { get; }
        /// <summary>The kind of pattern the program draws for the command.</summary>
        string MetaCommand { get; }
        /// <summary>Black and white luminance, in cd/m², the pattern is shown at.</summary>
        double MinY { get; }
        double MaxY { get; }
    }

    /// <summary>
    /// A pattern a source is asked to show: a window of one RGB code value, or the pattern its
    /// command names.
    /// </summary>
    public class SourcePattern : ISourcePattern
    {
        public SourcePattern()
        {
            CommandWindowSize = 100;
        }

        public int RedLevel { get; set; }
        public int GreenLevel { get; set; }
        public int BlueLevel { get; set; }
        public bool Is8Bit { get; set; }
        public bool IsVideoLevel { get; set; }
        /// <summary>Window size, in percent of the screen area.</summary>
        public double CommandWindowSize { get; set; }
        public string Command { get; set; }
        public string MetaCommand { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
    }

    /// <summary>
    /// An RGB window, optionally split into a grid, on a surround that holds the average
    /// picture level.
    /// </summary>
    public class RGB_SourcePattern : SourcePattern
    {
        private double? actualWindowSize;

        /// <summary>The window size drawn; the commanded size unless set.</summary>
        public double ActualWindowSize
        {
            get { return actualWindowSize ?? CommandWindowSize; }
            set { actualWindowSize = value; }
        }

        /// <summary>Average picture level, in percent stimulus, the surround makes up.</summary>
        public double Apl { get; set; }
        public int Rows { get; set; }
        public int Cols { get; set; }
    }

    /// <summary>
    /// An ANSI checkerboard of black and white cells.
    /// </summary>
    public class ANSI_Pattern : SourcePattern
    {
        public ANSI_Pattern()
        {
            Rows = 4;
            Cols = 4;
        }

        public int Rows { get; set; }
        public int Cols { get; set; }
        /// <summary>Swaps black and white cells.</summary>
        public bool IsInverse { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1}x{2}{3}", Localizer.LOC("ANSI_Pattern_Title"), Rows, Cols, IsInverse ? " " + Localizer.LOC("Inverse") : "");
        }
    }

    /// <summary>
    /// The HDR signalling added to patterns.
    /// </summary>
    public enum HDRMetadataModes
    {
        None,
        HDR10,
        HLG,
        Dolby_Cinema,
        Dolby_HomeEnt,
        Dolby_Power_Optimizer,
        Dolby_Scene_Detect_ClipLow,
        Dolby_Scene_Detect_ClipHigh,
        Dolby_Scene_Detect_Active_Mapping
    }

    /// <summary>
    /// Units a code value is shown in.
    /// </summary>
    public enum StimulusUnits
    {
        /// <summary>Percent of the device's range.</summary>
        PercentDevice,
        ProPhoto,
        /// <summary>IRE with the North American 7.5 IRE setup.</summary>
        N_A_IRE
    }

    public static partial class Utility
    {
        /// <summary>
        /// A code value in the given unit, rounded to one decimal place.
        /// </summary>
        public static double ConvertBitToUnit(ushort bit, StimulusUnits unit, bool is8Bit, bool isVideo)
        {
            double percent = GetPercentActualFromBit(bit, is8Bit, isVideo);
            if (unit == StimulusUnits.N_A_IRE)
            {
                percent = 7.5 + percent * 0.925;
            }
            return System.Math.Round(percent, 1, System.MidpointRounding.AwayFromZero);
        }
    }

    public partial class SourceHardwareResponse
    {
        private HDRMetadataModes hdrMetaDataMode;

        /// <summary>The HDR signalling the pattern window adds to its patterns.</summary>
        public HDRMetadataModes HDRMetaDataMode
        {
            get { return hdrMetaDataMode; }
            set
            {
                hdrMetaDataMode = value;
                OnPropertyChanged("HDRMetaDataMode");
            }
        }
    }

    public partial class DisplayHardwareResponse
    {
        private PatternAdaptive3D_Spline pattern3DLUT = new PatternAdaptive3D_Spline();

        /// <summary>The LUT the program applies to its own patterns for this display; identity by default.</summary>
        public PatternAdaptive3D_Spline Pattern3DLUT
        {
            get { return pattern3DLUT; }
            set
            {
                pattern3DLUT = value ?? new PatternAdaptive3D_Spline();
                OnPropertyChanged("Pattern3DLUT");
            }
        }
    }
}
