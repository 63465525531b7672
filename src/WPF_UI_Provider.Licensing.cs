/*
 * Creates a ClientLicenseWindow for a display and the application's licensing; the caller decides
 * when to show it.
 */
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class WPF_UI_Provider
    {
        public IClientLicenseWindow NewClientLicenseWindow(CalDisplay display, ApplicationLicensing licensing)
        {
            return new ClientLicenseWindow(display, licensing);
        }
    }
}
