using System.ComponentModel;
using Cal.CalIO;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// The brightness ramps as a pattern of the pattern window: the ramps are fixed, so the
    /// pattern only gives the title.
    /// </summary>
    public partial class BrightnessRampsControl : IPatternControl
    {
        private static readonly PatternAdaptive3D_Spline Unity = new PatternAdaptive3D_Spline();

        public event PropertyChangedEventHandler PropertyChanged;

        public string PatternTitle
        {
            get { return Localizer.LOC("BrightnessRamps_Pattern_Title"); }
        }

        public ISourcePattern CurrentPattern { get; set; }

        /// <summary>
        /// The current display's pattern LUT; the identity without an application or display.
        /// </summary>
        private PatternAdaptive3D_Spline DisplayLUT
        {
            get
            {
                DisplayHardwareResponse display = appContext == null ? null : appContext.CurrentIOContext.DisplayResponse;
                return display == null ? Unity : display.Pattern3DLUT;
            }
        }
    }
}
