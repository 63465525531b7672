using CalAppPlatform;

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        /// <summary>Shows the window of the current display's adjustment panels.</summary>
        void ShowDDC_Window(CalMAN_Workflow.CalAppContext appContext);

        /// <summary>Shows the video-wall setup of the current display.</summary>
        void ShowWallConfigWindow(CalMAN_Workflow.CalAppContext appContext);
    }
}

namespace CalMAN_Workflow
{
    public abstract partial class CalAppContext
    {
        public void ShowDDC_Window()
        {
            UI_Provider.Provider.ShowDDC_Window(this);
        }

        public void ShowWallConfigWindow()
        {
            UI_Provider.Provider.ShowWallConfigWindow(this);
        }
    }

    public partial class ChildWindowBaseVM
    {
        /// <summary>The program's licences.</summary>
        public ApplicationLicensing AppLicensing
        {
            get { return TheAppContext.LicensedFeatures; }
        }
    }
}
