using System.Windows;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class WPF_UI_Provider
    {
        private VideoWallSetupWindow wallWindow;
        private UI_DDC_Window ddcWindow;

        /// <summary>Shows the display's adjustment panels; the window hides on close and is shown again.</summary>
        public void ShowDDC_Window(CalAppContext appContext)
        {
            if (ddcWindow == null)
                ddcWindow = new UI_DDC_Window(appContext) { Owner = Application.Current.MainWindow };
            ddcWindow.Show();
            ddcWindow.Activate();
            ddcWindow.IsOpen = true;
        }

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
