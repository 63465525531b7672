/*
 * Plays a sound file on each meter reading. The static constructor subscribes to
 * CalMeter.MeterRead when the class is first used. The handler reads ReadOnePath at every event,
 * so a new path applies from the next reading.
 */
using System;
using System.IO;
using System.Media;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The sound files the program plays; a reading plays ReadOnePath. Missing files are
    /// skipped.
    /// </summary>
    public static class Sounds
    {
        static Sounds()
        {
            CalMeter.MeterRead += (sender, e) => Play(ReadOnePath);
        }

        public static string ReadOnePath { get; set; }
        public static string SeriesCompletePath { get; set; }
        public static string ReadIncreasePath { get; set; }
        public static string ReadDecreasePath { get; set; }

        private static void Play(string path)
        {
            // A null or missing path is skipped silently, with nothing logged.
            if (path == null || !File.Exists(path))
            {
                return;
            }
            // Player errors are logged and swallowed, so they never reach the code that raised
            // MeterRead.
            try
            {
                new SoundPlayer(path).Play();
            }
            catch (Exception ex)
            {
                AppLogger.WriteExceptionMessage(ex);
            }
        }
    }
}
