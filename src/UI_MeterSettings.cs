namespace CalUI
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.DataVisualization;
	using System.Windows.Controls.DataVisualization.Charting;
	using System.Windows.Resources;

	using Cal.CalIO;

	using Microsoft.Win32;

	using CalMAN_Workflow;
	using System.ComponentModel;

    /// <summary>
    /// Interaction logic for UI_MeterSettings.xaml
    /// </summary>
    public partial class UI_MeterSettings : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public UI_MeterSettings()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Button click handler for the find meters.
		/// Relaunches the find meters dialog window.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void FindMeter_Click(object sender, RoutedEventArgs e)
        {
			UI_MeterSettingsVM vm = this.DataContext as UI_MeterSettingsVM;

			if( vm != null )
			{
				Window1VM mainAppViewModel = vm.MainAppContext as Window1VM;

				if( mainAppViewModel != null )
				{
					mainAppViewModel.ShowFindMeter();
				}
			}
        }

        /// <summary>
        /// This expects the selected item to be a MeterHardwareResponse; with no selection or another
        /// item type, this does nothing.
        /// </summary>
        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            MeterHardwareResponse selectedResponse = MeterListCB.SelectedItem as MeterHardwareResponse;

            if( selectedResponse != null )
            {
                selectedResponse.Meter.Initialize( true, true );
            }
        }

        /// <summary>
        /// PropertyChanged is raised with this control as sender.
        /// </summary>
        protected void OnPropertyChange(string propertyName)
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

		/// <summary>
		///  Unselect the current meter from the list
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveMeter(object sender, RoutedEventArgs e)
		{
			UI_MeterSettingsVM vm = this.DataContext as UI_MeterSettingsVM;

			if( vm != null )
			{
				vm.RemoverCurrentMeter();
			}
		}

		/// <summary>
		/// Display the meter profile window.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowMeterProfileWindow( object sender, RoutedEventArgs e )
		{
			UI_MeterSettingsVM vm = this.DataContext as UI_MeterSettingsVM;

			// This assumes the main app context is a Window1VM; any other type throws here,
			// whereas FindMeter_Click checks first.
			if( vm != null )
			{
                (vm.MainAppContext as Window1VM).ShowMeterProfiler();
			}
		}
		
        /// <summary>
        /// Search for CAL tables.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchForCalTable( object sender, RoutedEventArgs e )
        {
      	   UI_MeterSettingsVM vm = this.DataContext as UI_MeterSettingsVM;
		   
		   if( vm != null )
		   {
			 vm.SearchForCalTable();
       	   }
        }

        /// <summary>
        /// Open the Meter Init dialog for the current meter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMeterInit( object sender, RoutedEventArgs e )
		{
			UI_MeterSettingsVM vm = this.DataContext as UI_MeterSettingsVM;
			
			if( vm != null )
			{
				// The meter init panel opens through the app action queue by its action name, so
				// it runs in queue order with other app actions; this cast assumes the current IO
				// context is a CalContext.
				AppActionQueue.Instance.EnqueueSyncCommand( new DecodedAppAction( "APPLICATION_SHELL.OpenMeterInitPanel", vm.MainAppContext, (CalContext)vm.CurrentIOContext, null ), -1 );
			}
        }
		
		/// <summary>
		/// ViewCert
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void ViewCert( object sender, RoutedEventArgs e )
		{
			UI_MeterSettingsVM vm = this.DataContext as UI_MeterSettingsVM;

			if( vm != null )
			{
                // The certificate viewer is modal, so this handler waits until it closes.
                var nist = new NIST_Viewer();
                nist.SetNIST_Path(vm.HardwareTarget.MeterResponse.NIST_Path);
                nist.ShowDialog();
            }
        }
	}
}
