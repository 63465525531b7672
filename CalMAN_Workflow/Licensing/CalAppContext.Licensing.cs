using CalAppPlatform;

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
        /// program permits without a licence.
        /// </summary>
        protected void InitializeLicensing(LicenseControler controler, LicensePermissions evaluation)
        {
            LicensedFeatures = new ApplicationLicensing(controler, evaluation);
            OnPropertyChanged("LicensedFeatures");
        }
    }
}
