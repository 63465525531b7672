using System;
using System.Windows.Controls;
using System.Windows;

using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for SourceSettings.xaml
	/// </summary>
	public partial class SourceSettings : UserControl, IDisposable
    {
        SourceSettingsVM sourceVM;

        bool disposedValue = false;
		public string Title
		{
            get { return this.headerLabel.Text; }
		}

		public SourceSettings(ChildWindowBaseVM appContext)
		{
			InitializeComponent();

            sourceVM = new SourceSettingsVM(appContext);
            this.DataContext = sourceVM;
		}

		/// <summary>
		/// Passes straight through to the view model and raises no change notification.
		/// </summary>
		public ContextScopes contextscope 
		{
			get{return sourceVM.contextscope;}
			set{sourceVM.contextscope = value;}
		}

		#region Event Handlers
		private void DisconnectMeter(object sender, RoutedEventArgs e)
		{
			sourceVM.DisconnectCurrent();
		}

		private void ComportSelector_DropDownOpened(object sender, EventArgs e)
		{
			sourceVM.UpdateComPorts();
        }

		/// <summary>
		/// Resync the source with the meter. This is used because really long patch sets can cause the hardware drift
		/// and this forces it back in sync.
		/// </summary>
		private void ResyncSource_Click(object sender, RoutedEventArgs e)
		{
			// Syncing is only possible when the current IO context is a CalContext. For any other
			// context the click does nothing.
			if(sourceVM.CurrentIOContext is Cal.CalIO.CalContext)
				(sourceVM.CurrentIOContext as Cal.CalIO.CalContext).SyncSource();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			sourceVM.MainAppContext.ShowFindSource();
		}		
		#endregion


		#region IDisposable Support
		/// <summary>
		/// The view model is released only on an explicit Dispose. The finalizer just marks the
		/// object as disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					sourceVM.Dispose();
				}

			}
			disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~SourceSettings()
		{
			Dispose(false);
		}
		#endregion

    }
}
