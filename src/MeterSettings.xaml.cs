/*
 * Hosts meter settings: builds a MeterSettingsVM from the given child-window context, binds it as
 * DataContext and keeps the context to open the find-meter and meter-profile windows through its
 * main view model. The contextscope setter writes the view model's scope and raises
 * PropertyChanged only on a change; the constructor sets Group through it. Remove and cal-table
 * search go to the view model, while Calibrate initializes the meter held by the selected list
 * entry. Disposing the control disposes the view model once.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for MeterSettings.xaml
    /// </summary>
    public partial class MeterSettings : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Owned by this control and disposed in Dispose(true).
        /// </summary>
        MeterSettingsVM settingsVM;
        /// <summary>
        /// Used only for its TheAppContext, which the find-meter and profile handlers cast to
        /// Window1VM.
        /// </summary>
        CalMAN_Workflow.ChildWindowBaseVM childWindowContext;

        private bool disposedValue = false; // To detect redundant calls

        public event PropertyChangedEventHandler PropertyChanged;
        #region boiler plate code
        public MeterSettings(CalMAN_Workflow.ChildWindowBaseVM theAppContext)
        {
            InitializeComponent();
            this.settingsVM = new MeterSettingsVM(theAppContext);
            this.childWindowContext = theAppContext;

            DataContext= settingsVM;
			// Going through the property means PropertyChanged fires here only when the view
			// model's starting scope is not Group.
			contextscope = ContextScopes.Group;
			
        }
        public string Title
        {
            get { return this.headerLabel.Text; }
        }

        /// <summary>
        /// PropertyChanged is raised only when the scope actually changes, under the property's
        /// own name, so bindings to contextscope are notified by it.
        /// </summary>
        public ContextScopes contextscope
        {
            get { return settingsVM.contextscope; }
            set 
            {
                //if different, fire the event
                if(settingsVM.contextscope!=value)
                {
                    settingsVM.contextscope = value;
                    // Raised after the assignment, so handlers reading contextscope see the new
                    // value.
                    OnPropertyChange("contextscope");
                }
            }
        }
    
        public override string ToString()
        {
            // Same text as Title, so the control shows as its header wherever it is rendered
            // through ToString.
            return this.headerLabel.Text;
        }
        #endregion 

        #region EventHandlers
        private void FindMeter_Click(object sender, RoutedEventArgs e)
        {
            ((childWindowContext.TheAppContext as CalUI.Window1VM)).ShowFindMeter();
        }

        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless an item is selected and it is a MeterHardwareResponse.
            var meterAndResult = this.MeterListCB.SelectedItem as MeterHardwareResponse;
            if (meterAndResult == null)
                return;
            meterAndResult.Meter.Initialize(true, true);
        }
       
        /// <summary>
        /// Property modified helper
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChange(string propertyName)
        {
            //raise event if there are any subscribers
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region User Click Handlers
        private void RemoveMeter(object sender, RoutedEventArgs e)
        {
            settingsVM.RemoverCurrentMeter();
        }

        private void ShowMeterProfileWindow(object sender, RoutedEventArgs e)
        {
            ((childWindowContext.TheAppContext as Window1VM)).ShowMeterProfiler();
        }

        private void SearchForCalTable(object sender, RoutedEventArgs e)
        {
            settingsVM.SearchForCalTable();
        }
        #endregion

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                    settingsVM.Dispose();
            }
            // Set outside the check, so repeated Dispose calls dispose settingsVM only once.
            disposedValue = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MeterSettings()
        {
            // With false, settingsVM is left alone and only the flag is set.
            Dispose(false);
        }
        #endregion
    }
}
