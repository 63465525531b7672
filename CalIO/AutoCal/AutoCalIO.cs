using System;

namespace Cal.CalIO
{
    public partial class CalContext
    {
        /// <summary>
        /// Shows a window of the stimuli (0..1 per channel, at the given encoding) on the
        /// context's source and reads it on its meter; stops once the IO is cancelled.
        /// </summary>
        public MeasureDataPoint ShowAndRead(double red, double green, double blue, bool is8Bit, bool isVideo)
        {
            if (!Proceed())
                throw new OperationCanceledException();
            RequireMeterAndSource();
            Func<double, int> code = s => Utility.GetBitFromPercent(Math.Max(0, Math.Min(1, s)) * 100, is8Bit, isVideo);
            SourceResponse.Source.ShowPattern(new RGB_SourcePattern { RedLevel = code(red), GreenLevel = code(green), BlueLevel = code(blue), Is8Bit = is8Bit, IsVideoLevel = isVideo, CommandWindowSize = 10 });
            return MeterResponse.Meter.Read();
        }

        /// <summary>Throws unless the context has a meter and a pattern source to read with.</summary>
        public void RequireMeterAndSource()
        {
            if (SourceResponse == null || SourceResponse.Source == null || MeterResponse == null || MeterResponse.Meter == null)
                throw new InvalidOperationException("No meter or pattern source is connected");
        }
    }

    public partial class CalDisplay
    {
        /// <summary>Loads per-channel curves (output 0..1 at evenly spaced inputs) into the display.</summary>
        public void Load1DLut(double[][] lut)
        {
            Drive(() => Driver.Load1DLut(lut));
        }
    }
}
