using System;

namespace Cal.CalIO
{
    /// <summary>
    /// Raised around each meter IO; names the meter.
    /// </summary>
    public class MeterIOEventArgs : EventArgs
    {
        public MeterIOEventArgs(MeterHardwareResponse response)
        {
            Response = response;
        }

        public MeterHardwareResponse Response { get; private set; }
    }

    /// <summary>
    /// Raised around each source IO; names the source.
    /// </summary>
    public class SourceIOEventArgs : EventArgs
    {
        public SourceIOEventArgs(SourceHardwareResponse response)
        {
            Response = response;
        }

        public SourceHardwareResponse Response { get; private set; }
    }

    /// <summary>
    /// Status of a long hardware operation, for the blocking IO splash.
    /// </summary>
    public class BlockingIOEventArg : EventArgs
    {
        public BlockingIOEventArg(string statusMessage, BlockingStatusTypes blockingType, bool canCancel)
        {
            StatusMessage = statusMessage;
            BlockingType = blockingType;
            CanCancel = canCancel;
        }

        public string StatusMessage { get; private set; }
        public BlockingStatusTypes BlockingType { get; private set; }
        public bool CanCancel { get; private set; }
        /// <summary>Shown in place of {t} for TimeRemaining messages.</summary>
        public TimeSpan TimeRemaining { get; set; }
        /// <summary>Shown in place of {r} for ReadTimeRemaining messages.</summary>
        public int ReadsRemaining { get; set; }
    }
}
