/*
 * Contract for interactive charts whose targets a caller can reset.
 */
using Cal;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    public interface IInteractiveChart
    {
        void ResetTargets();
    }
}
