/*
 * Hosts display settings: builds a DisplaySettingsVM from the given child-window context, makes it
 * the DataContext and forwards button and drop-down events to it. The contextscope property reads
 * and writes the view model's scope directly. Disposing the control disposes the view model once;
 * the finalizer path leaves it alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for DisplaySettings.xaml
	/// </summary>
	public partial class DisplaySettings : UserControl, IDisposable
	{		
		DisplaySettingsVM displayVM;
		bool disposedValue = false;

		public DisplaySettings(ChildWindowBaseVM appContext)
		{
			InitializeComponent();
			displayVM = new DisplaySettingsVM(appContext);
			this.DataContext = displayVM;
		}

        public string Title
        {
            get { return this.headerLabel.Text; }
        }

        public ContextScopes contextscope
        {
            get { return displayVM.contextscope; }
            set { displayVM.contextscope = value; }
        }

        #region Event Handlers
		private void DisconnectDisplay(object sender, RoutedEventArgs e)
		{
			displayVM.DisconnectCurrent();
        }

        private void ComportSelector_DropDownOpened(object sender, EventArgs e)
        {
            displayVM.UpdateComPorts();
        }

		private void ReInitDisplay(object sender, RoutedEventArgs e)
		{
			displayVM.ReInitDisplay();
		}

		private void MemoriesSelector_DropDownOpened(object sender, EventArgs e)
		{
			// With no device selected, opening the memories list does nothing.
			if (displayVM.SelectedDeviceInfo != null)
				displayVM.SelectedDeviceInfo.UpdateMemoriesAvailable();
		}
		
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			displayVM.CurrentAppContext.ShowFindDisplay();
		}

		#endregion

		#region IDisposable Support
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					displayVM.Dispose();
				}
			}
			// Set after the check, so a second Dispose call skips displayVM.Dispose.
			disposedValue = true;
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~DisplaySettings()
		{
			// Passing false keeps the finalizer from touching displayVM.
			Dispose(false);
		}
		#endregion
	}
}
