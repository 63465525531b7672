/*
 * Shows a small status window while hardware IO runs and turns a user's close into a cancel that
 * waits for the IO to stop. UpdateStatusText, shaped as an event handler, picks a display mode.
 * Then either a one-second countdown timer or meter-read events rewrite StatusStep from the stored
 * message template. OnClosing, ClosingTimerTick and the Cancel and Pause handlers all act through
 * CurrentContext, and the IOComplete and CanCancel flags decide whether a close goes ahead, is
 * refused or is deferred. Only Dispose() detaches the window from the static meter event.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using CalUI;

using CalAppPlatform;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for BlockingIOSplash.xaml
    /// </summary>
    public partial class BlockingIOSplash : Window, INotifyPropertyChanged, IDisposable
    {
        private new const int WM_COMMAND = 0x111;
        private const int IDOK = 1;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        WorkflowStatusSplashArg workEventArg = new WorkflowStatusSplashArg();
        /// <summary>
        /// Set from outside this class; while it is null, an allowed close goes straight through
        /// and the Cancel and Pause handlers return at once.
        /// </summary>
        public CalContext CurrentContext;

        protected string blockingDeviceName = "...";
        /// <summary>
        /// Started only by OnClosing when it defers a close; it then polls through
        /// ClosingTimerTick.
        /// </summary>
        private DispatcherTimer closingTimer = new DispatcherTimer();

        /// <summary>
        /// Reads left in ReadTimeRemaining mode: loaded from the event in UpdateStatusText and
        /// decremented on every meter read.
        /// </summary>
        private int readsReaming;
        /// <summary>
        /// Once true, OnClosing lets the window close even when CanCancel is false, and it no
        /// longer issues a cancel.
        /// </summary>
        public bool IOComplete;

        string _Status = @"Loading...";

        bool _PauseRequested;

        string _StatusStep;

        bool _CanCancel = true;


        public BlockingIOSplash(string deviceName, Window parentWindow)
        {
            // The owner is the application's main window, not parentWindow, which only supplies
            // the position; ShowActivated false leaves focus where it was when the window first
            // shows.
            this.Owner = Application.Current.MainWindow;
            this.ShowActivated = false;
            InitializeComponent();
            // Makes the XAML bind to this window's own properties, whose setters raise
            // PropertyChanged.
            this.DataContext = this;
            this.Title = Localizer.LOC("DISPLAY_UPDATE_INPROGRESS");

            if (!string.IsNullOrEmpty(deviceName))
            {
                this.blockingDeviceName = " " + deviceName;
            }

            // With no device name the DISPLAY_UPDATING text is followed by "..."; for a device
            // name "Meter" it is followed by " Meter".
            this.Status = $"{Localizer.LOC("DISPLAY_UPDATING")}{this.blockingDeviceName}";

            // Placed 80 units down and to the right of the parent's top-left corner.
            this.Top = parentWindow.Top + 80;
            this.Left = parentWindow.Left + 80;

            closingTimer.Interval = TimeSpan.FromMilliseconds(500);
            closingTimer.Tick += ClosingTimerTick;

            // The event is static, so it keeps a reference to this window until Dispose() removes
            // the handler.
            Cal.CalIO.CalMeter.MeterRead += CalMeter_MeterRead;

            CloseMessageBox();
        }


        private void CloseMessageBox()
        {
            IntPtr lngOKButton;
            // Sends WM_COMMAND with wParam 2 to the window FindWindow returns for class "#32770"
            // and an empty title; at most one such window is handled per call.
            IntPtr lngHwnd = FindWindow("#32770", String.Empty);

            if (lngHwnd != IntPtr.Zero)
            {
                lngOKButton = (IntPtr)2;
                SendMessage(lngHwnd, WM_COMMAND, lngOKButton, IntPtr.Zero);
            }
        }

        private void CalMeter_MeterRead(object sender, EventArgs e)
        {
            // Counts down on every read in any mode, but the text is refreshed only in
            // ReadTimeRemaining mode; for example, 10 remaining shows "9" after one read.
            readsReaming--;

            if (currentMessageType == BlockingStatusTypes.ReadTimeRemaining)
            {
                this.StatusStep = rawStatusMessage.Replace("{r}", readsReaming.ToString());
            }

        }

        /// <summary>
        /// Polls every 500 ms after a close request. The window only really closes once the context
        /// reports that the hardware is no longer in IO. The timer is then stopped and the window
        /// is closed again.
        /// </summary>
        void ClosingTimerTick(object sender, EventArgs e)
        {
            // IOComplete is set before Close so that OnClosing takes the base path instead of
            // deferring the close again.
            if (CurrentContext != null && !CurrentContext.HardwareInIO)
            {
                closingTimer.Stop();
                IOComplete = true;
                Close();
            }
        }
        
        protected override void OnClosing(CancelEventArgs e)
        {
            // A close is allowed when cancelling is permitted or the IO has already finished. With
            // a context and unfinished IO, it becomes a cancel request and stays deferred until
            // ClosingTimerTick sees that the IO has ended.
            if (this.CanCancel || this.IOComplete)
            {
                if (CurrentContext != null && !IOComplete)
                {
                    // Cancel is issued only once per close request. When the timer closes the
                    // window, IOComplete is already true and this branch is skipped.
                    IOManager.Instance.Cancel(CurrentContext);

                    e.Cancel = true;
                    // The window stays open while the timer polls for the end of IO.
                    closingTimer.Start();
                }
                else
                {
                    base.OnClosing(e);
                }

            }
            else
            {
                // With CanCancel false and the IO unfinished, every close is refused, including
                // the one started by CancelIO.
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Each of these bound properties raises PropertyChanged only when its value actually
        /// changes.
        /// </summary>
        public string Status
        {
            get

            {
                return _Status;
            }

            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Mirror of CurrentContext.PauseRequested for bindings; only PauseIO writes it.
        /// </summary>
        public bool PauseRequested
        {
            get { return _PauseRequested; }
            set
            {
                if (_PauseRequested != value)
                {
                    _PauseRequested = value;
                    OnPropertyChanged("PauseRequested");
                }
            }
        }

        public string StatusStep
        {
            get { return _StatusStep; }
            set
            {
                if (value != _StatusStep)
                {
                    _StatusStep = value;
                    OnPropertyChanged("StatusStep");
                }
            }
        }

        /// <summary>
        /// Set from each status event; OnClosing reads it to decide whether a user close is
        /// allowed.
        /// </summary>
        public bool CanCancel
        {
            get { return _CanCancel; }
            set
            {
                if (value != _CanCancel)
                {
                    _CanCancel = value;
                    OnPropertyChanged("CanCancel");
                }
            }
        }

        /// <summary>
        /// Template of the latest status message. The "{t}" and "{r}" placeholders are replaced in
        /// a fresh copy on each refresh, so the stored text keeps them.
        /// </summary>
        string rawStatusMessage;
        TimeSpan _time;
        /// <summary>
        /// Countdown timer for TimeRemaining mode; a new one is made for each such event.
        /// </summary>
        DispatcherTimer _timer;
        BlockingStatusTypes currentMessageType;
        public void UpdateStatusText(object sender, BlockingIOEventArg e)
        {
            rawStatusMessage = e.StatusMessage;

            // Stops any earlier countdown first, so its ticks cannot overwrite the new message.
            if (_timer != null)
            {
                _timer.Stop();
            }

            currentMessageType = e.BlockingType;
            CanCancel = e.CanCancel;

            switch (e.BlockingType)
            {
                case BlockingStatusTypes.Simple:
                    this.StatusStep = e.StatusMessage;
                    break;
                // The first tick comes one second after start, so the previous StatusStep stays
                // until then. Starting from 0:00:03, the ticks show 0:00:03, 0:00:02, 0:00:01 and
                // then 0:00:00, and that last tick stops the timer.
                case BlockingStatusTypes.TimeRemaining:
                    _time = e.TimeRemaining;
                    // Ticks run on the application's dispatcher, so StatusStep is set on the UI
                    // thread.
                    _timer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
                    {
                        if (_time <= TimeSpan.Zero)
                        {
                            _time = TimeSpan.Zero;
                            _timer.Stop();
                        }

                        // Hours are not padded: 65 minutes 9 seconds shows as 1:05:09.
                        this.StatusStep = rawStatusMessage.Replace("{t}", _time.ToString(@"h\:mm\:ss"));
                        _time = _time.Add(TimeSpan.FromSeconds(-1));
                       
                    }, Application.Current.Dispatcher);
                    _timer.Start();
                    break;
                case BlockingStatusTypes.ReadTimeRemaining:
                    // Takes the announced count; later meter reads lower it through
                    // CalMeter_MeterRead.
                    readsReaming = e.ReadsRemaining;

                    if (currentMessageType == BlockingStatusTypes.ReadTimeRemaining)
                    {
                        this.StatusStep = rawStatusMessage.Replace("{r}", readsReaming.ToString());
                    }
                    break;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            myProgress.Value = 100;
        }

        private void CancelIO(object sender, RoutedEventArgs e)
        {
            if (CurrentContext == null)
                return;

            // Clears the pause flag and sets Pause before Close, whose OnClosing issues the
            // cancel; if that close is refused because CanCancel is false, the pause stays lifted.
            CurrentContext.PauseRequested = false;
            CurrentContext.Pause.Set();
            Close();
        }

        private void PauseIO(object sender, RoutedEventArgs e)
        {
            if (CurrentContext == null)
                return;

            // Toggles the context's flag and sets Pause only when resuming. The window's own
            // PauseRequested is then copied from the context.
            CurrentContext.PauseRequested = !CurrentContext.PauseRequested;
            if (!CurrentContext.PauseRequested)
                CurrentContext.Pause.Set();
            PauseRequested = CurrentContext.PauseRequested;
        }


        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the disposing path detaches the handler; the finalizer path just marks
                    // the object as disposed.
                    CalMeter.MeterRead -= CalMeter_MeterRead;
                    // A close deferred by the user may still be polling when the run's end
                    // closes the window.
                    closingTimer.Stop();
                }

                disposedValue = true;
            }
        }

         ~BlockingIOSplash()
        {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
