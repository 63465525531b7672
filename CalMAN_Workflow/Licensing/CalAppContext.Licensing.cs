using System.ComponentModel;
using System.Linq;
using System.Threading;
using Cal.CalIO;
using CalAppPlatform;

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        /// <summary>
        /// The prompt that offers to license a client display that connected unlicensed.
        /// </summary>
        CalMAN_Workflow.IClientLicenseWindow NewClientLicenseWindow(CalDisplay display, CalMAN_Workflow.ApplicationLicensing licensing);
    }
}

namespace CalMAN_Workflow
{
    public abstract partial class CalAppContext
    {
        /// <summary>
        /// The licences the program holds and what they permit; set by InitializeLicensing.
        /// </summary>
        public ApplicationLicensing LicensedFeatures { get; private set; }

        /// <summary>
        /// Sets up licensing on the loader's licence devices and server; evaluation is what the
        /// program permits without a licence. Client displays are checked as they connect.
        /// </summary>
        protected void InitializeLicensing(LicenseControler controler, LicensePermissions evaluation)
        {
            LicensedFeatures = new ApplicationLicensing(controler, evaluation);
            OnPropertyChanged("LicensedFeatures");
            TheContextManager.PropertyChanged += CheckClientLicenses;
        }

        /// <summary>
        /// A client display (one found through discovery) that connects without a client licence
        /// issued to its serial number is marked Unlicensed, and the user is offered to license it.
        /// </summary>
        private void CheckClientLicenses(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ConnectedDisplayResponses")
            {
                return;
            }
            ClientLicensing clients = LicensedFeatures.ClientLicenses;
            foreach (DisplayHardwareResponse response in TheContextManager.ConnectedDisplayResponses.Where(r => r.Status == HardwareConnectionStatus.Connected
                && r.Display != null && r.DeviceInfo.SupportsCalmanDiscovery && !clients.IssuedLicenses.Any(l => l.ClientSerialNumber == r.Display.ClientSerialNumber)))
            {
                response.Status = HardwareConnectionStatus.Unlicensed;
                CalDisplay display = response.Display;
                if (UI_Provider.Provider != null)
                {
                    SendOrPostCallback show = state => UI_Provider.Provider.NewClientLicenseWindow(display, LicensedFeatures).Show();
                    if (Loader.UIContext != null)
                    {
                        Loader.UIContext.Post(show, null);
                    }
                    else
                    {
                        show(null);
                    }
                }
            }
        }
    }
}
