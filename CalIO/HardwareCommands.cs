using System;

namespace Cal.CalIO
{
    /// <summary>
    /// A meter operation on the context's meter. A read leaves its result in Reading.
    /// </summary>
    public class MeterCommand : IIOHardwareAction
    {
        public MeterCommand(RunType runType, MeterCommandTypes commandType)
        {
            RunType = runType;
            CommandType = commandType;
        }

        public RunType RunType { get; private set; }
        public MeterCommandTypes CommandType { get; private set; }
        public MeasureDataPoint Reading { get; private set; }

        public void Execute(CalContext context)
        {
            MeterHardwareResponse response = context.MeterResponse;
            if (response == null || response.Meter == null)
                throw new InvalidOperationException("No meter is connected");
            if (CommandType == MeterCommandTypes.DarkCal)
            {
                response.Meter.Initialize(false, true);
                return;
            }
            Reading = response.Meter.Read();
            if (CommandType == MeterCommandTypes.ReadAmbientDarkAdaptationY)
                Reading.SetMeasured(0, Reading.Y, 0);
        }
    }

    /// <summary>
    /// Dark-calibrates the given meter.
    /// </summary>
    public class DoDarkCalCommand : IIOHardwareAction
    {
        private readonly MeterHardwareResponse response;

        public DoDarkCalCommand(MeterHardwareResponse response)
        {
            this.response = response;
        }

        public void Execute(CalContext context)
        {
            response.Meter.Initialize(false, true);
        }
    }

    /// <summary>
    /// An operation on the context's pattern source.
    /// </summary>
    public abstract class PatternSourceBasicCommand : IIOHardwareAction
    {
        public void Execute(CalContext context)
        {
            SourceHardwareResponse response = context.SourceResponse;
            if (response == null || response.Source == null)
                throw new InvalidOperationException("No pattern source is connected");
            Execute(response.Source, context);
        }

        protected abstract void Execute(CalPatternSource source, CalContext context);
    }

    /// <summary>
    /// Reads the EDID the source sees into Edid.
    /// </summary>
    public class GetEdidBasicCommand : PatternSourceBasicCommand
    {
        public string Edid { get; private set; }

        protected override void Execute(CalPatternSource source, CalContext context)
        {
            Edid = source.GetEdid();
        }
    }

    /// <summary>
    /// Removes the patterns loaded into the source by the user.
    /// </summary>
    public class ClearCustomPatternsBasicCommand : PatternSourceBasicCommand
    {
        protected override void Execute(CalPatternSource source, CalContext context)
        {
            source.ClearUserPatterns();
        }
    }

    /// <summary>
    /// Measures how long a pattern change takes to show on the context's meter and sets the source's delay.
    /// </summary>
    public class OptimziePatternDelayCommand : PatternSourceBasicCommand
    {
        protected override void Execute(CalPatternSource source, CalContext context)
        {
            MeterHardwareResponse meter = context.MeterResponse;
            if (meter == null || meter.Meter == null)
                throw new InvalidOperationException("No meter is connected");
            source.OptimizeDelay(meter.Meter, context);
        }
    }

    /// <summary>
    /// Shows a pattern stored in the source.
    /// </summary>
    public class PatternSourceSpecialtyCommand : PatternSourceBasicCommand
    {
        public PatternSourceSpecialtyCommand(string command, string key, string shortName, PatternShowTypes showType)
        {
            Command = command;
            Key = key;
            ShortName = shortName;
            ShowType = showType;
        }

        public string Command { get; private set; }
        public string Key { get; private set; }
        public string ShortName { get; private set; }
        public PatternShowTypes ShowType { get; private set; }

        protected override void Execute(CalPatternSource source, CalContext context)
        {
            source.ShowSpecialtyPattern(Command, Key);
        }
    }
}
