using System.Windows;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class WPF_UI_Provider
    {
        private VideoWallSetupWindow wallWindow;

        /// <summary>Shows the video-wall setup; the window hides on close and is shown again.</summary>
        public void ShowWallConfigWindow(CalAppContext appContext)
        {
            if (wallWindow == null || !wallWindow.IsLoaded)
                wallWindow = new VideoWallSetupWindow(appContext) { Owner = Application.Current.MainWindow };
            wallWindow.Show();
            wallWindow.Activate();
        }
    }
}
