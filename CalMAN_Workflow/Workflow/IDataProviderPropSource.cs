using System.ComponentModel;
using Cal.CalDB;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Where a data provider takes its values from: the application, the data set of a window,
    /// the calibration session, and whether it is shown in a report.
    /// </summary>
    public interface IDataProviderPropSource : INotifyPropertyChanged
    {
        CalAppContext TheAppContext { get; }

        bool IsInReport { get; }

        IContextInfo ChildCalContext { get; }

        TemporaryCalibration CalibrationSessionInfo { get; }
    }
}
