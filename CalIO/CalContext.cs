using System;
using System.ComponentModel;
using System.Threading;

namespace Cal.CalIO
{
    /// <summary>
    /// A data context that can be chosen as a data source. Members are added by the data model.
    /// </summary>
    public partial interface IContextInfo
    {
    }

    /// <summary>
    /// Something that has a current meter, source and display.
    /// </summary>
    public interface IHardwareConsumer : INotifyPropertyChanged
    {
        MeterHardwareResponse MeterResponse { get; set; }
        SourceHardwareResponse SourceResponse { get; set; }
        DisplayHardwareResponse DisplayResponse { get; set; }
        bool HardwareInIO { get; }
        IOptions Options { get; }
    }

    /// <summary>
    /// An IO context: the hardware and options a run of IO commands works with. Until a response
    /// is set on the context, it follows the context manager's current one.
    /// </summary>
    public partial class CalContext : IContextInfo, IHardwareConsumer, IDisposable
    {
        private readonly ContextManager manager;
        private MeterHardwareResponse meterResponse;
        private SourceHardwareResponse sourceResponse;
        private DisplayHardwareResponse displayResponse;
        private bool _HardwareInIO;

        public CalContext(ContextManager manager, IOptions options)
        {
            this.manager = manager;
            Options = options;
            Pause = new ManualResetEvent(true);
            manager.Attach(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised by long IO operations to report their progress.</summary>
        public event EventHandler<BlockingIOEventArg> BlockingIOStatus;

        public IOptions Options { get; private set; }

        /// <summary>While set, IO of this context waits at its next step until Pause is signalled.</summary>
        public bool PauseRequested { get; set; }

        public ManualResetEvent Pause { get; private set; }

        internal bool CancelRequested { get; set; }

        public MeterHardwareResponse MeterResponse
        {
            get { return meterResponse ?? manager.MeterResponse; }
            set { Set(ref meterResponse, value, "MeterResponse"); }
        }

        public SourceHardwareResponse SourceResponse
        {
            get { return sourceResponse ?? manager.SourceResponse; }
            set { Set(ref sourceResponse, value, "SourceResponse"); }
        }

        public DisplayHardwareResponse DisplayResponse
        {
            get { return displayResponse ?? manager.DisplayResponse; }
            set { Set(ref displayResponse, value, "DisplayResponse"); }
        }

        /// <summary>True while the IO manager runs a command of this context.</summary>
        public bool HardwareInIO
        {
            get { return _HardwareInIO; }
            internal set
            {
                if (_HardwareInIO != value)
                {
                    _HardwareInIO = value;
                    OnPropertyChanged("HardwareInIO");
                }
            }
        }

        /// <summary>Shows the source's last pattern again, to resync it after the signal was lost.</summary>
        public void SyncSource()
        {
            SourceHardwareResponse source = SourceResponse;
            if (source != null)
                source.Source.Resync();
        }

        public void Dispose()
        {
            manager.Detach(this);
            Pause.Close();
        }

        /// <summary>Waits while a pause is requested; false once the IO is cancelled.</summary>
        internal bool Proceed()
        {
            while (PauseRequested && !CancelRequested)
            {
                Pause.Reset();
                if (PauseRequested)
                    Pause.WaitOne(250);
            }
            return !CancelRequested;
        }

        /// <summary>Raises BlockingIOStatus with a step of a long IO run.</summary>
        public void ReportStatus(BlockingIOEventArg status)
        {
            EventHandler<BlockingIOEventArg> handler = BlockingIOStatus;
            if (handler != null)
                handler(this, status);
        }

        /// <summary>The manager's response changed: raised here when this context follows it.</summary>
        internal void ManagerChanged(string propertyName)
        {
            if ((propertyName == "MeterResponse" && meterResponse == null) || (propertyName == "SourceResponse" && sourceResponse == null)
                || (propertyName == "DisplayResponse" && displayResponse == null))
                OnPropertyChanged(propertyName);
        }

        /// <summary>A response was removed: a context holding it goes back to following the manager.</summary>
        internal void Forget(ContextHardwareResponse response)
        {
            if (meterResponse == response)
                MeterResponse = null;
            if (sourceResponse == response)
                SourceResponse = null;
            if (displayResponse == response)
                DisplayResponse = null;
        }

        private void Set<T>(ref T field, T value, string propertyName) where T : class
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
