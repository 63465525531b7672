using Cal.CalIO;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The meter-calibration flyout: dark-calibrates the meter of the hardware in scope.
    /// </summary>
    public class UI_MeterCalVM : UI_HardwareVMBase
    {
        private bool notCalibrating = true;

        public UI_MeterCalVM(CalAppContext appContext) : base(appContext)
        {
        }

        /// <summary>False while the dark calibration runs.</summary>
        public bool NotCalibrating
        {
            get { return notCalibrating; }
            private set
            {
                notCalibrating = value;
                OnPropertyChanged("NotCalibrating");
            }
        }

        /// <summary>Starts the dark calibration of the meter in scope; nothing happens without one or while one runs.</summary>
        public void Calibrate()
        {
            MeterHardwareResponse meter = HardwareTarget.MeterResponse;
            if (meter == null || meter.Meter == null || !NotCalibrating)
                return;
            NotCalibrating = false;
            IOManager.Instance.ExecuteAsyncCommand(new DirectHardwareCommand(new DoDarkCalCommand(meter), state => NotCalibrating = true, null));
        }
    }
}
