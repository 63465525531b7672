using System.ComponentModel;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The user's preferences, kept in the settings file between runs.
    /// </summary>
    public partial class Preferences : SimpleDependencyObject
    {
        /// <summary>
        /// Image formats a child window can be saved as; the Category is the file extension.
        /// </summary>
        public enum SaveImageTypeOptions
        {
            [Category("BMP")] BMP,
            [Category("GIF")] GIF,
            [Category("JPG")] JPG,
            [Category("PDF")] PDF,
            [Category("PNG")] PNG,
            [Category("TIFF")] TIFF
        }

        /// <summary>
        /// The scale a child window is rendered at when copied as an image.
        /// </summary>
        public enum CopyImageResolutionOptions
        {
            x50percent,
            x75percent,
            x100percent,
            x150percent,
            x200percent,
            x300percent,
            x400percent
        }

        private bool expandPatterns;

        public Preferences()
        {
            SU_Reconnect_Meter = true;
            SU_Reconnect_Source = true;
            SU_Reconnect_Display = true;
            CurrentSaveImageType = SaveImageTypeOptions.PNG;
            CopyImageResolution = CopyImageResolutionOptions.x100percent;
            SupportedSaveImageTypes = new[] { SaveImageTypeOptions.PNG, SaveImageTypeOptions.JPG, SaveImageTypeOptions.BMP,
                SaveImageTypeOptions.GIF, SaveImageTypeOptions.TIFF, SaveImageTypeOptions.PDF };
        }

        /// <summary>
        /// Reconnect the last meter, source and display at start-up.
        /// </summary>
        public bool SU_Reconnect_Meter { get; set; }
        public bool SU_Reconnect_Source { get; set; }
        public bool SU_Reconnect_Display { get; set; }

        public SaveImageTypeOptions[] SupportedSaveImageTypes { get; set; }
        public SaveImageTypeOptions CurrentSaveImageType { get; set; }
        public CopyImageResolutionOptions CopyImageResolution { get; set; }

        /// <summary>
        /// Show PC-level patterns expanded to full range.
        /// </summary>
        public bool ExpandPatterns
        {
            get { return expandPatterns; }
            set
            {
                if (expandPatterns != value)
                {
                    expandPatterns = value;
                    OnPropertyChanged("ExpandPatterns");
                }
            }
        }

        public string LastWorkflowPath { get; set; }
        public string LastReportPath { get; set; }
        public string LastPdfReportSavedPath { get; set; }
        public string SpecificWorkflowPath { get; set; }
        public string SpecificReportPath { get; set; }
        public string FirstRunWorkflowPath { get; set; }

        public int LastMeterComPortSearch { get; set; }
        public int LastMeterSearchMask { get; set; }
        public string LastMeterIpAddress { get; set; }
    }
}
