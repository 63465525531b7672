using System;
using System.Reflection;
using System.Windows.Forms;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI.CalBugs
{
    /// <summary>
    /// Offers to send an error the program did not handle to the error-report service.
    /// </summary>
    public static class ErrorReport
    {
        /// <summary>
        /// Logs the error and asks the user whether to report it; true when the report was sent.
        /// </summary>
        public static bool Offer(Exception error)
        {
            AppLogger.WriteExceptionMessage(error);
            string application = Util.GetBrandKey("ApplicationName");
            if (UI_IUserInteraction.GetUserResponse(error.Message + Environment.NewLine + Environment.NewLine + Localizer.LOC("SEND_ERROR_REPORT"),
                application, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
            {
                return false;
            }
            var client = new ErrorReportingSoapClient();
            try
            {
                client.TakeErrorReport(error.ToString(), string.Format("{0} {1}: {2}", application, Assembly.GetExecutingAssembly().GetName().Version, error.Message));
                client.Close();
                return true;
            }
            catch (Exception ex)
            {
                client.Abort();
                AppLogger.WriteExceptionMessage(ex);
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("ERROR_REPORT_NOT_SENT") + Environment.NewLine + ex.Message, application, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
