/*
 * A process-wide object whose Stopwatch can be shared by any code timing startup. It is created
 * lazily, and the lock with a second null check makes concurrent first calls produce one instance.
 */
using System.Diagnostics;

namespace CalUI
{
    public class PerfTimer
    {
        private static PerfTimer _Instance;
        private static object instanceLocker = new object();

        public readonly Stopwatch StartupTimer = new Stopwatch();

        private PerfTimer()
        {
        }

        public static PerfTimer Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (instanceLocker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new PerfTimer();
                        }
                    }
                }
                return _Instance;
            }
        }
    }
}
