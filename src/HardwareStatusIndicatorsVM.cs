/*
 * Shows whether meter, source and display hardware I/O is in progress and gives a pie timer for
 * each connected meter, for the WPF hardware status view. The constructor builds the five settings
 * view models, binds CurrentHardware to the app context, and subscribes to the context manager's
 * paired start/end I/O events. Each pair drives an in-flight counter behind an
 * Is…Updating/IsMeterReading flag. A weak PropertyChanged listener on the context manager keeps
 * the meterTimers dictionary in step with the connected meters. CurrentPieTimer reads that
 * dictionary.
 */
using Cal.CalIO;
using CalMAN_Workflow;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CalUI
{
    /// <summary>
    /// Derives from DependencyObject so CurrentHardware can be a binding target. It also raises
    /// INotifyPropertyChanged for its plain CLR properties.
    /// </summary>
    public class HardwareStatusIndicatorsVM : DependencyObject, IDisposable, INotifyPropertyChanged, IWeakEventListener
    {
        #region Member Variables

        public UI_MeterSettingsVM MeterVM { get; private set; }
        public UI_SourceSettingsVM SourceVM { get; private set; }
        public UI_DisplaySettingsVM DisplayVM { get; private set; }
        public UI_MeterCalVM MeterCalVM { get; private set; }
        public UI_DDC_VM DDC_ControlsVM { get; private set; }
        private CalAppContext MainAppContext = null;
        /// <summary>
        /// Holds one timer per connected meter response. The timer for a meter is kept for as long
        /// as it stays connected, so CurrentPieTimer returns the same instance across reads.
        /// </summary>
        private Dictionary<MeterHardwareResponse, PieTimer> meterTimers = new Dictionary<MeterHardwareResponse, PieTimer>();
        private Visibility _SettingsFlyoutVisibility = Visibility.Collapsed;
        private HardwareFlyoutType _CurrentFlyOut;
        #endregion
        #region CTOR

        public HardwareStatusIndicatorsVM(CalAppContext mainAppContext)
        {
            MeterVM = new UI_MeterSettingsVM(mainAppContext);
            MeterCalVM = new UI_MeterCalVM(mainAppContext);
            SourceVM = new UI_SourceSettingsVM(mainAppContext);
            DisplayVM = new UI_DisplaySettingsVM(mainAppContext);
            DDC_ControlsVM = new UI_DDC_VM(mainAppContext);
            this.MainAppContext = mainAppContext;
            // Keeps CurrentHardware following the app context's GlobalHardware without manual
            // change handling.
            BindingOperations.SetBinding(this, CurrentHardwareProperty, new Binding("GlobalHardware") { Source = mainAppContext });

            this.MainAppContext.TheContextManager.StartMeterIO += onMeterIOStarted;
            this.MainAppContext.TheContextManager.EndMeterIO += onMeterIOEnded;
            this.MainAppContext.TheContextManager.StartDisplayIO += DisplayIOStarting;
            this.MainAppContext.TheContextManager.EndDisplayIO += DisplayIOEnded;
            this.MainAppContext.TheContextManager.StartSourceIO += SourceIOStarting;
            this.MainAppContext.TheContextManager.EndSourceIO += OnSourceIOEnded;
            // this works because UI.exe actually uses a single instance context manager and the behavior of CM is stateful in that it does not tear down hardware and reset this if that case changes
            VerifyPieTimers();
            // An empty property name subscribes to every property change of the context manager.
            // The filtering happens in AppContextPropChanged.
            PropertyChangedEventManager.AddListener(this.MainAppContext.TheContextManager, this,string.Empty);

        }

        /// <summary>
        /// Only PropertyChanged events raised by the context manager are handled. Any other manager
        /// or sender throws, so a stray registration shows up at once.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager) && sender == MainAppContext.TheContextManager)
            {
                PropertyChangedEventArgs pe = e as PropertyChangedEventArgs;
                AppContextPropChanged(pe);
                return true;
            }
            else
                throw new Exception("Unhandled weak event in type '" + this.GetType()?.ToString() + "'");
        }

        /// <summary>
        /// A change reported with an empty property name matches neither branch, so it updates
        /// nothing here.
        /// </summary>
        private void AppContextPropChanged(PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "MeterResponse")
            {
                // The current meter changed, so the view must re-read CurrentPieTimer and pick
                // that meter's timer.
                OnPropertyChanged(nameof(this.CurrentPieTimer));
            }
            if (e.PropertyName == "ConnectedMeterResponses")
            {
                // Invoke runs the rebuild on this object's UI thread and blocks the raising thread
                // until it finishes. Binding readers of meterTimers therefore always see it from
                // one thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    VerifyPieTimers();
                }));
            }
        }
        #endregion
        #region Properties and Property Changes
        /// <summary>
        /// Registered without metadata, so the value is null until the binding set in the
        /// constructor supplies GlobalHardware.
        /// </summary>
        public static DependencyProperty CurrentHardwareProperty = DependencyProperty.Register("CurrentHardware", typeof(IHardwareConsumer), typeof(HardwareStatusIndicatorsVM));

        public IHardwareConsumer CurrentHardware
        {
            get { return (IHardwareConsumer)GetValue(CurrentHardwareProperty); }
            set { SetValue(CurrentHardwareProperty, value); }
        }
        public PieTimer CurrentPieTimer
        {
            get
            {
                // A null CurrentIOContext means there is no active meter, so the view gets no
                // timer.
                if (this.MainAppContext.CurrentIOContext != null)
                {
                    if (meterTimers.Keys.Contains(this.MainAppContext.CurrentIOContext.MeterResponse))
                    {

                        return meterTimers[this.MainAppContext.CurrentIOContext.MeterResponse];
                    }
                    else
                    {
                        // Reached when the current meter response has no entry in meterTimers,
                        // that is, it is not among the responses VerifyPieTimers last saw.
                        throw new Exception("Pie Timer was not created on load");
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public Visibility SettingsFlyoutVisibility
        {
            get { return _SettingsFlyoutVisibility; }
            set
            {
                if (_SettingsFlyoutVisibility != value)
                {
                    _SettingsFlyoutVisibility = value;
                    OnPropertyChanged(nameof(SettingsFlyoutVisibility));
                }
            }
        }
        public HardwareFlyoutType CurrentFlyOut
        {
            get { return _CurrentFlyOut; }
            set
            {
                if (_CurrentFlyOut != value)
                {
                    _CurrentFlyOut = value;
                    OnPropertyChanged(nameof(CurrentFlyOut));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Internal Methods
        private void VerifyPieTimers()//Quick and dirty. Stolen from TDRGClientUI. Weakness is that this never gets "unsubscribed," but this is a singleton, so go for it.
        {
            // First pass: adds a timer for each newly connected response. Existing timers are left
            // alone so their state is kept.
            foreach (MeterHardwareResponse resp in this.MainAppContext.TheContextManager.ConnectedMeterResponses)
            {
                if (!meterTimers.Keys.Contains(resp))
                {
                    meterTimers.Add(resp, new PieTimer(resp));
                }
            }
            // Removals are collected first because removing from a dictionary while enumerating
            // its Keys throws InvalidOperationException. Example: connected {A,B} with timers
            // {B,C} gives A added, C collected, then C removed, ending with {A,B}.
            List<MeterHardwareResponse> toRemove = new List<MeterHardwareResponse>();
            foreach (MeterHardwareResponse resp in meterTimers.Keys)
            {
                if (!this.MainAppContext.TheContextManager.ConnectedMeterResponses.Contains(resp))
                {
                    toRemove.Add(resp);
                }
            }
            foreach (MeterHardwareResponse resp in toRemove)
            {
                meterTimers.Remove(resp);
            }

        }

        private int meterIOInFlight = 0; //there cannot be negative IO in flight. 
        public bool IsMeterReading { get { return meterIOInFlight != 0; } }
        /// <summary>
        /// Handle BOTH completions to end the update and completions to start the update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onMeterIOEnded(object sender, MeterIOEventArgs e)
        {
            // Notification fires only when the count returns to zero. Example: two overlapping
            // reads go 0→1→2, then end 2→1 with no event, then 1→0 and IsMeterReading is raised as
            // false.
            meterIOInFlight--;

            if(meterIOInFlight == 0)
            {
                OnPropertyChanged(nameof(IsMeterReading));
            }
          
        }

        private void onMeterIOStarted(object sender, MeterIOEventArgs e)
        {
            meterIOInFlight++;
            // For a counter that was at zero or above, this test holds after every increment. So
            // each start raises IsMeterReading, even when it was already true.
            if (meterIOInFlight > 0)
            {
                OnPropertyChanged(nameof(IsMeterReading));
            }
        }

        private int sourceIOInFlight = 0; //there cannot be negative IO in flight. 
        public bool IsSourceUpdating { get { return sourceIOInFlight != 0; } }
        /// <summary>
        /// Handle BOTH completions to end the update and completions to start the update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSourceIOEnded(object sender, SourceIOEventArgs e)
        {
            sourceIOInFlight--;
            // Clamped so that an end with no matching start cannot leave the counter below zero,
            // which would make IsSourceUpdating true with nothing running.
            if(sourceIOInFlight < 0)
            {
                sourceIOInFlight = 0; //this shouldn't happen but it does sometimes. this is some sort of bug where start gets called multiple times perhaps?
            }
            if(sourceIOInFlight == 0)
            {
                OnPropertyChanged(nameof(IsSourceUpdating));
            }
        }

        private void SourceIOStarting(object sender, SourceIOEventArgs e)
        {
            sourceIOInFlight++;
                 
            if (sourceIOInFlight > 0)
            {
                OnPropertyChanged(nameof(IsSourceUpdating));
            }
        }

        private int displayIOInFlight = 0; //there cannot be negative IO in flight. 
        /// <summary>
        /// Uses &gt; 0 rather than != 0.
        /// </summary>
        public bool IsDisplayUpdating { get { return displayIOInFlight > 0; } }
        /// <summary>
        /// Handle BOTH completions to end the update and completions to start the update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayIOEnded(object sender, EventArgs e)
        {
            displayIOInFlight--;
 
            if (displayIOInFlight == 0)
            {
                OnPropertyChanged(nameof(IsDisplayUpdating));


            }
            
        }

        private void DisplayIOStarting(object sender, EventArgs e)
        {
            displayIOInFlight++;

            if(displayIOInFlight > 0)
            {
                OnPropertyChanged(nameof(IsDisplayUpdating));
            }
        }


        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a subscriber leaving between the null check
            // and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion
        #region IDisposable

        /// <summary>
        /// Set after the first Dispose run so later calls, and the finalizer, do nothing.
        /// </summary>
        bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The context manager's events are detached only on an explicit Dispose. The
                // finalizer path must not touch other managed objects, which may already be
                // finalized.
                if (disposing)
                {
                    MainAppContext.TheContextManager.StartMeterIO -= onMeterIOStarted;
                    MainAppContext.TheContextManager.EndMeterIO -= onMeterIOEnded;
                    MainAppContext.TheContextManager.StartDisplayIO -= DisplayIOStarting;
                    MainAppContext.TheContextManager.EndDisplayIO -= DisplayIOEnded;
                    MainAppContext.TheContextManager.StartSourceIO -= SourceIOStarting;
                    MainAppContext.TheContextManager.EndSourceIO -= OnSourceIOEnded;
                }

                disposedValue = true;
            }
        }

        ~HardwareStatusIndicatorsVM()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Dispose has already run, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        #endregion 
    }

}
