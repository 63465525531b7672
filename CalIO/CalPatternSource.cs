using System;
using System.Diagnostics;
using System.Threading;

namespace Cal.CalIO
{
    /// <summary>
    /// A connected pattern source.
    /// </summary>
    public partial class CalPatternSource
    {
        /// <summary>Settle time, in seconds, before the reference readings of the delay optimization.</summary>
        private const double SettleSeconds = 1;
        private const double MaxDelaySeconds = 5;
        private readonly ContextManager manager;
        private readonly SourceHardwareResponse response;

        internal CalPatternSource(ContextManager manager, SourceHardwareResponse response, ISourceDriver driver)
        {
            this.manager = manager;
            this.response = response;
            Driver = driver;
        }

        /// <summary>Raised after a pattern is shown, so pattern windows redraw.</summary>
        public static event EventHandler PatternRedrawRequest;

        internal ISourceDriver Driver { get; private set; }

        /// <summary>Shows the pattern, then waits the source's delay.</summary>
        public void ShowPattern(ISourcePattern pattern)
        {
            Send(pattern.RedLevel, pattern.GreenLevel, pattern.BlueLevel, pattern.Is8Bit, pattern.IsVideoLevel, pattern.CommandWindowSize);
            Shown(pattern);
        }

        /// <summary>
        /// Records the pattern shown. Pattern windows redraw on the UI thread before this returns,
        /// so a reading that follows sees the pattern drawn.
        /// </summary>
        private void Shown(ISourcePattern pattern)
        {
            SynchronizationContext ui = Bootstrapper.Instance == null ? null : Bootstrapper.Instance.UIContext;
            SendOrPostCallback show = state =>
            {
                response.LastPattern = pattern;
                EventHandler handler = PatternRedrawRequest;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            };
            if (ui == null)
                show(null);
            else
                ui.Send(show, null);
        }

        /// <summary>Shows the last pattern again.</summary>
        internal void Resync()
        {
            if (response.LastPattern == null)
                return;
            if (response.LastPattern.Command != null)
                ShowSpecialtyPattern(response.LastPattern.Command, response.LastPattern.MetaCommand);
            else
                ShowPattern(response.LastPattern);
        }

        internal void ShowSpecialtyPattern(string command, string key)
        {
            bool shown = false;
            manager.SourceIO(response, () => shown = Driver.ShowSpecialtyPattern(command, key));
            if (!shown)
                throw new InvalidOperationException(response.DisplayName + " has no pattern " + key);
            Shown(new SourcePattern { Command = command, MetaCommand = key });
        }

        internal string GetEdid()
        {
            string edid = null;
            manager.SourceIO(response, () => edid = Driver.GetEdid());
            return edid;
        }

        internal void ClearUserPatterns()
        {
            manager.SourceIO(response, Driver.ClearUserPatterns);
        }

        internal void InitiateUpdate(double version)
        {
            manager.SourceIO(response, () => Driver.InitiateUpdate(version));
        }

        /// <summary>
        /// Sets the delay to the time a black-to-white change takes to reach 90% on the meter, plus a
        /// fifth. Reads white and black after a long settle first; shows the last pattern again after.
        /// </summary>
        internal void OptimizeDelay(CalMeter meter, CalContext context)
        {
            double delay = response.Delay;
            response.Delay = 0;
            try
            {
                if (context != null)
                    context.ReportStatus(new BlockingIOEventArg("Optimizing pattern delay", BlockingStatusTypes.Simple, true));
                Send(255, 255, 255, true, false, 10);
                Thread.Sleep(TimeSpan.FromSeconds(SettleSeconds));
                double white = meter.Read().Y;
                Send(0, 0, 0, true, false, 10);
                Thread.Sleep(TimeSpan.FromSeconds(SettleSeconds));
                double threshold = meter.Read().Y;
                threshold += 0.9 * (white - threshold);
                Stopwatch watch = Stopwatch.StartNew();
                Send(255, 255, 255, true, false, 10);
                while (meter.Read().Y < threshold && watch.Elapsed.TotalSeconds < MaxDelaySeconds)
                {
                    if (context != null && !context.Proceed())
                        throw new OperationCanceledException();
                }
                delay = watch.Elapsed.TotalSeconds * 1.2;
            }
            finally
            {
                response.Delay = delay;
                Resync();
            }
        }

        private void Send(int red, int green, int blue, bool is8Bit, bool isVideoLevel, double windowSize)
        {
            manager.SourceIO(response, () =>
            {
                Driver.ShowPattern(red, green, blue, is8Bit, isVideoLevel, windowSize);
                if (response.Delay > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(response.Delay));
            });
        }
    }
}
