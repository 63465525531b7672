using System.ComponentModel;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What a pattern window shows: the pattern, the control kind that draws it, and how
    /// (levels, LUT, colour management, HDR signalling).
    /// </summary>
    public interface IPatternControlContainer : INotifyPropertyChanged
    {
        PatternWindowTypes PatternWindowType { get; }
        ISourcePattern CurrentPattern { get; }
        /// <summary>Video levels are stretched to full range on screen.</summary>
        CheckBoxProperty ExpandLevelsProp { get; }
        /// <summary>The window shows the patterns measured, so each one is drawn before it is read.</summary>
        CheckBoxProperty IsForCalibration { get; }
        PatternAdaptive3D_Spline CurrentVirtualLUT { get; }
        bool UseICC { get; }
        HDRMetadataModes MetadataMode { get; }
        IOptions GamutOptions { get; }
    }

    /// <summary>
    /// The control kinds of a pattern window. The second name of each is the pattern kind it
    /// draws.
    /// </summary>
    public enum PatternWindowTypes
    {
        FieldControl,
        SingleColor = FieldControl,
        BrightnessContrast,
        Ramp = BrightnessContrast,
        GrayscaleRamps,
        Gradient = GrayscaleRamps,
        ColorTints,
        Color = ColorTints,
        Video,
        DolbyVision = Video,
        BrightnessRamps,
        BrightnessRamp = BrightnessRamps,
        CornerContrast,
        ColorCheckerRelativeAnalysis = CornerContrast,
        AnsiChecker,
        ANSI = AnsiChecker
    }

    public partial class ColorspaceOptions
    {
        private UI_Options uiOptions = new UI_Options();

        /// <summary>How the pattern window shows patterns for this workflow.</summary>
        public UI_Options UI_Options
        {
            get { return uiOptions; }
            set { uiOptions = value ?? new UI_Options(); }
        }
    }
}
