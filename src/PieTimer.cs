using System;
using System.ComponentModel;
using System.Windows.Threading;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// How far a connected meter is through its warm-up: the share of WarmUp since it connected,
    /// raised each minute while it stays connected. A warmed-up meter is due a dark calibration.
    /// </summary>
    public class PieTimer : INotifyPropertyChanged
    {
        private static readonly TimeSpan WarmUp = TimeSpan.FromMinutes(30);
        private readonly DateTime connected = DateTime.Now;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };

        public PieTimer(MeterHardwareResponse meter)
        {
            Meter = meter;
            timer.Tick += (sender, e) =>
            {
                if (meter.Status != HardwareConnectionStatus.Connected)
                    timer.Stop();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Fraction"));
            };
            timer.Start();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MeterHardwareResponse Meter { get; private set; }

        public double Fraction
        {
            get { return Math.Min(1, (DateTime.Now - connected).TotalMinutes / WarmUp.TotalMinutes); }
        }
    }
}
