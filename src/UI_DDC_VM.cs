using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The view model of the display adjustment flyout and window: the panel shown (DDC_Mode),
    /// stepped through DDC_Modes, over the application's current display.
    /// </summary>
    public class UI_DDC_VM : UI_HardwareVMBase, I_DDC_Provider
    {
        private static readonly ChartSubType[] modes = { ChartSubType.DDC, ChartSubType.RGB, ChartSubType.CMS, ChartSubType.CubeLUT };
        private ChartSubType _DDC_Mode = ChartSubType.DDC;

        public UI_DDC_VM(CalAppContext appContext) : base(appContext)
        {
            DDC_VM = new DDC_VM(appContext.GlobalHardware);
            ControlsList = new DDC_FilteredList { Display = DDC_VM.CurrentDisplay };
            DDC_VM.PropertyChanged += (sender, e) => ControlsList.Display = DDC_VM.CurrentDisplay;
        }

        public DDC_VM DDC_VM { get; private set; }

        /// <summary>The display's general controls that are enabled.</summary>
        public DDC_FilteredList ControlsList { get; private set; }

        public ChartSubType[] DDC_Modes { get { return modes; } }

        public ChartSubType DDC_Mode
        {
            get { return _DDC_Mode; }
            set
            {
                if (value != _DDC_Mode)
                {
                    _DDC_Mode = value;
                    OnPropertyChanged("DDC_Mode");
                }
            }
        }
    }
}
