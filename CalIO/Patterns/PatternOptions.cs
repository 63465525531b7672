namespace Cal.CalIO
{
    public partial interface IOptions
    {
        /// <summary>Options of the pattern window.</summary>
        UI_Options UI_Options { get; }
    }

    /// <summary>
    /// Options of how the program shows its patterns.
    /// </summary>
    public partial class UI_Options
    {
        private DolbySourceConfig dvConfig = new DolbySourceConfig();

        /// <summary>The source display described in Dolby Vision metadata.</summary>
        public DolbySourceConfig DV_Config
        {
            get { return dvConfig; }
            set { dvConfig = value ?? new DolbySourceConfig(); }
        }
    }

    /// <summary>
    /// The mastering (source) display that Dolby Vision metadata describes.
    /// </summary>
    public class DolbySourceConfig
    {
        public DolbySourceConfig()
        {
            MinNits = 0.005;
            MaxNits = 1000;
            Diagonal = 42;
        }

        public double MinNits { get; set; }
        public double MaxNits { get; set; }
        /// <summary>Screen diagonal, in inches.</summary>
        public int Diagonal { get; set; }
    }
}
