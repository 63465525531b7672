using System.Diagnostics;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Timers of the start-up steps, read when tuning start-up.
    /// </summary>
    public static class PerformanceCounters
    {
        public static readonly Stopwatch AppContextCreate = new Stopwatch();
        public static readonly Stopwatch WindowNew = new Stopwatch();
        public static readonly Stopwatch MeterConnect = new Stopwatch();
        public static readonly Stopwatch SourceConnect = new Stopwatch();
        public static readonly Stopwatch DisplayConnect = new Stopwatch();
    }
}
