using System.Windows;
using CalAppPlatform;

namespace CalUI
{
    public partial class Window1VM
    {
        /// <summary>
        /// Shows the meter profiler in a window of its own; closing it disposes the profiler.
        /// </summary>
        public override void ShowMeterProfiler()
        {
            var profiler = new MeterProfiler { TheAppContext = this };
            var window = new Window { Title = Localizer.LOC("Meter Profiler"), Content = profiler, SizeToContent = SizeToContent.WidthAndHeight, Owner = Application.Current.MainWindow };
            window.Closed += (s, e) => profiler.Dispose();
            window.Show();
        }
    }
}
