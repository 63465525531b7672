using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Reports the errors of the device drivers. Every error is logged; it is shown to the user
    /// while ShowDllErrors is on, and errors met during start-up are shown together when it ends.
    /// </summary>
    public static class DllErrorHandler
    {
        private static readonly List<string> startUpErrors = new List<string>();
        private static bool inStartUp;

        static DllErrorHandler()
        {
            IOManager.HardwareError += (sender, e) => Report(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// The names the error messages are captioned with.
        /// </summary>
        public static string ApplicationName { get; set; }
        public static string ProductKey { get; set; }

        /// <summary>
        /// Show driver errors to the user as they happen.
        /// </summary>
        public static bool ShowDllErrors { get; set; }

        /// <summary>
        /// The contexts of the command last sent to the hardware.
        /// </summary>
        public static CalContext[] theContexts { get; set; }

        public static void BeginStartUp()
        {
            lock (startUpErrors)
            {
                inStartUp = true;
                startUpErrors.Clear();
            }
        }

        public static void EndStartUp()
        {
            string message;
            lock (startUpErrors)
            {
                inStartUp = false;
                message = string.Join(Environment.NewLine, startUpErrors);
                startUpErrors.Clear();
            }
            if (message.Length > 0)
            {
                UI_IUserInteraction.ShowUserMessage(message, ApplicationName, MessageBoxIcon.Error);
            }
        }

        public static void Report(Exception error)
        {
            if (error == null)
            {
                return;
            }
            AppLogger.WriteExceptionMessage(error);
            lock (startUpErrors)
            {
                if (inStartUp)
                {
                    startUpErrors.Add(error.Message);
                    return;
                }
            }
            if (ShowDllErrors)
            {
                UI_IUserInteraction.ShowUserMessage(error.Message, ApplicationName, MessageBoxIcon.Error);
            }
        }
    }
}
