// Until the LUT retarget area (issue 11) lands: only what the display flyout calls.
using Cal.CalIO;

namespace CalMAN_Workflow
{
    public partial class RetargetLUTSettings
    {
        public RetargetLUTSettings(DisplayHardwareResponse display)
        {
            Display = display;
        }

        public DisplayHardwareResponse Display { get; private set; }
    }

    public partial interface ILutRetargetWindow
    {
        System.Windows.Forms.DialogResult ShowDialog();
    }
}

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        CalMAN_Workflow.ILutRetargetWindow NewLutRetargetWindow(CalMAN_Workflow.RetargetLUTSettings settings);
    }
}
