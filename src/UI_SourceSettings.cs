namespace CalUI
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.DataVisualization;
	using System.Windows.Controls.DataVisualization.Charting;
	using System.Windows.Resources;
	using System.ComponentModel;
	using System.IO;

	using Cal.CalIO;

	using Microsoft.Win32;

	using CalMAN_Workflow;

	using CalAppPlatform;

	/// <summary>UI_SourceSettings</summary>
	public partial class UI_SourceSettings : UserControl
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public UI_SourceSettings()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Title control
		/// </summary>
		public String Title
		{
			get
			{
				return headerLabel.Text;
			}
		}

		/// <summary>
		/// contextscope
		/// </summary>
		public ContextScopes contextscope
		{
			get
			{
				if( DataContext is UI_SourceSettingsVM )
				{
					return (DataContext as UI_SourceSettingsVM).ContextScope;
				}
				// Without a UI_SourceSettingsVM data context the scope reads as the zero value of
				// ContextScopes, and setting it is silently ignored.
				return (ContextScopes)0;
			}
			set
			{
				if ( DataContext is UI_SourceSettingsVM )
				{
					(DataContext as UI_SourceSettingsVM).ContextScope = value;
				}
			}
		}

		/// <summary>
		/// Disconnects the current pattern source
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">routed event</param>
		private void DisconnectMeter( object sender, RoutedEventArgs e )
		{
			if (DataContext is UI_SourceSettingsVM)
			{
				(DataContext as UI_SourceSettingsVM).DisconnectCurrent();
			}
		}

		/// <summary>
		/// ComportSelector_DropDownOpened
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComportSelector_DropDownOpened( object sender, EventArgs e )
		{
			if ( this.DataContext is UI_SourceSettingsVM )
			{
				(this.DataContext as UI_SourceSettingsVM).UpdateComPorts();
			}
		}

		/// <summary>
		/// ResyncSource_Click
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">routed event</param>
		private void ResyncSource_Click( object sender, RoutedEventArgs e )
		{
			// The sync only runs when the current IO context is a CalContext; any other context
			// type makes the button do nothing.
			if ( this.DataContext is UI_SourceSettingsVM 
				&& (this.DataContext as UI_SourceSettingsVM).CurrentIOContext
				is CalContext )
			{
					((CalContext)(object)(this.DataContext as UI_SourceSettingsVM).CurrentIOContext).SyncSource();
			}
		}

		/// <summary>
		/// OpenPatternWindow
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OpenPatternWindow( object sender, RoutedEventArgs e )
		{
			if (DataContext is UI_SourceSettingsVM)
			{
				CalAppContext mainAppContext = (DataContext as UI_SourceSettingsVM).MainAppContext;
				if (mainAppContext is Window1VM)
				{
					(mainAppContext as Window1VM).AppPatternWindow.Show();
				}
			}
		}

		/// <summary>
		/// Shows the find source dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Click( object sender, RoutedEventArgs e )
		{
			if (DataContext is UI_SourceSettingsVM)
			{
				(DataContext as UI_SourceSettingsVM).MainAppContext.ShowFindSource();
			}
		}

		/// <summary>
		/// OptimizeDelay
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OptimizeDelay( object sender, RoutedEventArgs e )
		{
			if ( this.DataContext is UI_SourceSettingsVM )
			{
				CalAppContext mainAppContext = (this.DataContext as UI_SourceSettingsVM).MainAppContext;
				// The command targets whatever IO context the main app context holds at the moment
				// of the click.
				ContextIOCommand cmd = new ContextIOCommand( new OptimziePatternDelayCommand(), mainAppContext.CurrentIOContext );
				// The error handler's contexts are pointed at this command's contexts before it is
				// queued, so errors raised while it runs are tied to the right device.
				DllErrorHandler.theContexts = cmd.Contexts;
				IOManager.Instance.EnqueueSyncCommand( cmd );
			}
		}

		/// <summary>
		/// Update the software on the device
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Update( object sender, RoutedEventArgs e )
		{	
			// Each device button bails out quietly when there is no view model, no hardware
			// target, no source response, or the source lacks the feature, so a stale or hidden
			// button never throws.
			var vm = this.DataContext as UI_SourceSettingsVM;
			
			if( vm == null || vm.HardwareTarget == null || vm.HardwareTarget.SourceResponse == null || ! vm.HardwareTarget.SourceResponse.SupportsUpdate )
			{
				return;
			}

			// The update is started with the version the source reports as available, then the
			// source is disconnected straight away, since the device goes away while it updates.
			double availableUpdateVersion = vm.HardwareTarget.SourceResponse.DeviceUpdateAvailableStatus;
			vm.HardwareTarget.SourceResponse.InitiateUpdate( availableUpdateVersion );
			vm.DisconnectCurrent();
		}
		
		/// <summary>
		/// Confirm and issue a command to the signal generator to clear all non default patterns (ex. anything loaded externally).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Clear_User_Patterns( object sender, RoutedEventArgs e )
		{
			var vm = this.DataContext as UI_SourceSettingsVM;
			
			if( vm == null || vm.HardwareTarget == null || vm.HardwareTarget.SourceResponse == null || ! vm.HardwareTarget.SourceResponse.SupportsUserPatterns )
			{
				return;
			}

			// Format index 0 is the newline, so the three message parts appear on separate lines.
			string message = string.Format( "{1}{0}{2}{0}{3}", Environment.NewLine,
				"Are you sure you want to remove all User Patterns",
				"associated with this device?",
				"This action cannot be undone." );

			const string caption = "Clear User Patterns";
			var navResult = UI_IUserInteraction.GetUserResponse( message,
				caption,
				System.Windows.Forms.MessageBoxButtons.OKCancel,
				System.Windows.Forms.MessageBoxIcon.Warning );
			
			// Anything other than OK, including closing the dialog, cancels the clear.
			if( navResult != System.Windows.Forms.DialogResult.OK )
				return;

			CalAppContext mainAppContext = vm.MainAppContext;
			ContextIOCommand cmd = new ContextIOCommand( new ClearCustomPatternsBasicCommand(), mainAppContext.CurrentIOContext );
			DllErrorHandler.theContexts = cmd.Contexts;
			IOManager.Instance.EnqueueSyncCommand( cmd );
		}
		
		/// <summary>
		/// Issues a command to the pattern source to get its current EDID.  Saves to file in the config user's custom reports directory.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Get_Edid( object sender, RoutedEventArgs e )
		{
			var vm = this.DataContext as UI_SourceSettingsVM;
			
			if( vm == null || vm.HardwareTarget == null || vm.HardwareTarget.SourceResponse == null || ! vm.HardwareTarget.SourceResponse.SupportsGetEdid )
			{
				return;
			}
			
			// Reading the EDID is further restricted to developer licenses.
			if( ! vm.MainAppContext.LicensedFeatures.CurrentPermissions.Features.IsDeveloperLicense )
			{
				return;
			}

			CalAppContext mainAppContext = vm.MainAppContext;
			PatternSourceBasicCommand cmdObj = new GetEdidBasicCommand();
			// The command object is also passed as the callback state, so OnGetEdidCompleted can
			// read the EDID back from it.
			ContextIOCommand cmd = new ContextIOCommand( cmdObj, mainAppContext.CurrentIOContext, OnGetEdidCompleted, cmdObj );
			DllErrorHandler.theContexts = cmd.Contexts;
			IOManager.Instance.EnqueueSyncCommand( cmd );
		}
		
		/// <summary>
		/// Received the results from issuing command to the generator to get the device EDID.
		/// </summary>
		/// <param name="state"></param>
		private void OnGetEdidCompleted( object state )
		{
			var vm = this.DataContext as UI_SourceSettingsVM;
			
			// The checks are repeated on completion because the data context, hardware or license
			// may have changed while the command was queued.
			if( vm == null || vm.HardwareTarget == null || vm.HardwareTarget.SourceResponse == null || ! vm.HardwareTarget.SourceResponse.SupportsGetEdid )
			{
				return;
			}
			
			if( ! vm.MainAppContext.LicensedFeatures.CurrentPermissions.Features.IsDeveloperLicense )
			{
				return;
			}

			CalAppContext mainAppContext = vm.MainAppContext;
			var getEdidCmd = state as GetEdidBasicCommand;

			// A null state or an empty EDID saves nothing and shows no message.
			if( getEdidCmd != null )
			{
				string edidContents = getEdidCmd.Edid;

				if( ! string.IsNullOrEmpty( edidContents ) )
				{
					// The file is named after the source's display name, so a later read from the
					// same device overwrites the earlier file.
					string filename = string.Format( "{0}.edid", GetValidFileName( ((ContextHardwareResponse)vm.HardwareTarget.SourceResponse).DisplayName ) );
					string path = System.IO.Path.Combine( mainAppContext.ConfigManager.UsersFileInfo.CustReportsDirPath, filename );
					
					// Write failures are reported to the user rather than thrown, since this runs
					// as a command callback.
					try
					{
						File.WriteAllText( path, edidContents );
						System.Windows.MessageBox.Show( string.Format( "Successfully saved EDID to:{0}{1}", Environment.NewLine, path ), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information );
					}
					catch( Exception ex )
					{
						System.Windows.MessageBox.Show( string.Format( "Failed to save EDID to:{0}{1}{0}Error: {2}", Environment.NewLine, path, ex.Message ), string.Empty, MessageBoxButton.OK, MessageBoxImage.Error );
					}
				}
			}
		}
		
		/// <summary>
		/// Return a valid file name by replacing invalid file name characters with underscore.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private string GetValidFileName( string name )
		{
			// A null or empty name becomes "NO_NAME", so the file name never reduces to just
			// ".edid".
			if( string.IsNullOrEmpty( name ) )
				return "NO_NAME";

			char[] chars = System.IO.Path.GetInvalidFileNameChars();
			var sb = new StringBuilder();

			// Each invalid character is replaced one for one, so the length stays the same; for
			// example "A/B" becomes "A_B".
			for( int i = 0; i < name.Length; i++ )
			{
				if( chars.Contains( name[ i ] ) )
				{
					sb.Append( "_" );
				}
				else
				{
					sb.Append( name[ i ] );
				}
			}

			return sb.ToString();
		}
	}
}
