/*
 * Shows the meter finder as a modal dialog and disposes it once the dialog closes.
 */
using CalMAN_Workflow;

namespace CalUI
{
    public partial class WPF_UI_Provider
    {
        public void ShowFindMeter(CalAppContext appContext)
        {
            using (var finder = new MeterFinder(appContext))
            {
                finder.ShowDialog();
            }
        }
    }
}
