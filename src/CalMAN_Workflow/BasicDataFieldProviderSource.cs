/*
 * Stores the application context, a data context and the app's active calibration session, all
 * fixed at construction, and offers a protected helper that raises property change notifications.
 */
using Cal.CalDB;
using Cal.CalIO;
using System.ComponentModel;

namespace CalMAN_Workflow
{
	public class BasicDataFieldProviderSource : IDataProviderPropSource, INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;

        public BasicDataFieldProviderSource(CalAppContext appContext, CalContext calData)
		{
			TheAppContext = appContext;
            ChildCalContext = calData;
            // Read once here, so a later change to the app context's active session does not show
            // in this property.
            CalibrationSessionInfo = appContext.ActiveCalibrationSession;
		}
		
		public CalAppContext TheAppContext { get; private set; }
        
		public bool IsInReport { get { return false; } }
		public IContextInfo ChildCalContext { get; private set; }
        public TemporaryCalibration CalibrationSessionInfo { get; private set; }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the null check and the call on the same delegate if a
            // handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
	}
}
