using System;
using System.Windows;
using Cal.CalIO;

namespace CalUI
{
    public partial class WPF_UI_Provider
    {
        /// <summary>
        /// Shows a BlockingIOSplash over the main window, fed by the context's status; disposing
        /// the result closes the window once the run has ended.
        /// </summary>
        public IDisposable ShowBlockingIO(CalContext context, string deviceName)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var splash = new BlockingIOSplash(deviceName, Application.Current.MainWindow) { CurrentContext = context };
                context.BlockingIOStatus += splash.UpdateStatusText;
                splash.Show();
                return new BlockingIOClose(() => splash.Dispatcher.BeginInvoke(new Action(() =>
                {
                    context.BlockingIOStatus -= splash.UpdateStatusText;
                    // The IO has ended: without a context the window closes at once, with no polling.
                    // A close asked for by the user has happened already, or is still waiting
                    // for the IO to stop.
                    splash.IOComplete = true;
                    splash.CurrentContext = null;
                    if (PresentationSource.FromVisual(splash) != null)
                    {
                        splash.Close();
                    }
                    splash.Dispose();
                })));
            });
        }

        private class BlockingIOClose : IDisposable
        {
            private readonly Action close;

            public BlockingIOClose(Action close)
            {
                this.close = close;
            }

            public void Dispose()
            {
                close();
            }
        }
    }
}
