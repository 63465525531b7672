using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Cal.CalIO;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The run the Meter actions read and the slider steps through: a point per grayscale level of
    /// the workflow's options, each channel following the level (active) or held at a code value
    /// (its index). RunValue picks a colour run (0 white, then red, green, blue, cyan, magenta,
    /// yellow): its channels follow, the others are held at black. The point picked
    /// (SelectedIndex) is the one the next read measures and the pattern the source shows.
    /// </summary>
    public class MeasureRun : INotifyPropertyChanged
    {
        private static readonly string[] runNames = { "White", "Red", "Green", "Blue", "Cyan", "Magenta", "Yellow" };
        /// <summary>The channels each run follows: bit 0 red, 1 green, 2 blue.</summary>
        private static readonly int[] runChannels = { 7, 1, 2, 4, 6, 5, 3 };
        private readonly CalAppContext app;
        private readonly bool[] active = { true, true, true };
        private readonly ushort[] held = new ushort[3];
        private int runValue;
        private int selectedIndex;

        internal MeasureRun(CalAppContext app)
        {
            this.app = app;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool RedActive { get { return active[0]; } set { Set(active, 0, value); } }
        public bool GreenActive { get { return active[1]; } set { Set(active, 1, value); } }
        public bool BlueActive { get { return active[2]; } set { Set(active, 2, value); } }
        public ushort RedIndex { get { return held[0]; } set { Set(held, 0, value); } }
        public ushort GreenIndex { get { return held[1]; } set { Set(held, 1, value); } }
        public ushort BlueIndex { get { return held[2]; } set { Set(held, 2, value); } }

        public int RunValue
        {
            get { return runValue; }
            set
            {
                runValue = Math.Max(0, Math.Min(value, runNames.Length - 1));
                for (int c = 0; c < 3; c++)
                {
                    active[c] = (runChannels[runValue] >> c & 1) == 1;
                    held[c] = (ushort)Options.BlackLevel;
                }
                Changed(string.Empty);
            }
        }

        /// <summary>The code values of the options' grayscale levels, ascending.</summary>
        public ushort[] AvailableIndexes
        {
            get
            {
                CalLevels levels = Options.SelectedGrayscaleLevels;
                return levels == null ? new ushort[0] : Enumerable.Range(0, levels.PatternMask.Length).Where(i => levels.PatternMask[i]).Select(i => (ushort)i).ToArray();
            }
        }

        /// <summary>The point picked; setting it shows its pattern.</summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = Math.Max(0, Math.Min(value, AvailableIndexes.Length - 1));
                Changed("SelectedIndex");
                app.ShowPoint(Read(selectedIndex, false));
            }
        }

        /// <summary>The points of the run, with their targets relative to white.</summary>
        public MeasureDataPoint[] Points
        {
            get { return Enumerable.Range(0, AvailableIndexes.Length).Select(i => Read(i, false).Point).ToArray(); }
        }

        private ColorspaceOptions Options
        {
            get { return app.CurrentWorkflow == null ? new ColorspaceOptions() : app.CurrentWorkflow.ColorspaceOptions; }
        }

        /// <summary>The read of point index (a grey window at its level for grayscale).</summary>
        internal PointRead Read(int index, bool grayscale)
        {
            ushort[] levels = AvailableIndexes;
            int level = levels.Length == 0 ? Options.BlackLevel : levels[Math.Max(0, Math.Min(index, levels.Length - 1))];
            return NewRead(grayscale ? 0 : runValue, index, level, c => grayscale || active[c] ? level : held[c]);
        }

        /// <summary>The read of a grey window at a percent stimulus.</summary>
        internal PointRead GrayRead(double percent)
        {
            int level = Utility.GetBitFromPercent(percent, Options.Is8Bit, Options.VideoLevels);
            return NewRead(0, Array.IndexOf(AvailableIndexes, (ushort)level), level, c => level);
        }

        /// <summary>
        /// A point labelled with its run and level, its target (relative to white: WhiteY 1) the
        /// options' gamut at their gamma, and the 10% window that shows it.
        /// </summary>
        private PointRead NewRead(int run, int index, int level, Func<int, int> code)
        {
            ColorspaceOptions options = Options;
            int[] codes = { code(0), code(1), code(2) };
            double[] tone = codes.Select(c => options.TargetTone(Utility.GetPercentActualFromBit(c, options.Is8Bit, options.VideoLevels) / 100)).ToArray();
            double[] target = options.TargetGamut.ToXYZ(tone[0], tone[1], tone[2]);
            string percent = Utility.GetPercentRoundedFromBit(level, options.Is8Bit, options.VideoLevels).ToString(CultureInfo.CurrentCulture);
            var point = new MeasureDataPoint { Label = Localizer.LOC(runNames[run]) + " " + percent + "%", PatternIndex = index, WhiteY = 1 };
            point.SetTarget(target[0], target[1], target[2]);
            return new PointRead(point, new RGB_SourcePattern { RedLevel = codes[0], GreenLevel = codes[1], BlueLevel = codes[2], Is8Bit = options.Is8Bit, IsVideoLevel = options.VideoLevels, CommandWindowSize = 10 });
        }

        private void Set<T>(T[] values, int channel, T value)
        {
            values[channel] = value;
            Changed(string.Empty);
        }

        private void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Shows a point's pattern on the context's source, when it has one, and, unless ShowOnly,
    /// reads the context's meter into Reading.
    /// </summary>
    internal class PointRead : IIOHardwareAction
    {
        public PointRead(MeasureDataPoint point, SourcePattern pattern)
        {
            Point = point;
            Pattern = pattern;
        }

        public MeasureDataPoint Point { get; private set; }
        public SourcePattern Pattern { get; set; }
        public bool ShowOnly { get; set; }
        public MeasureDataPoint Reading { get; private set; }

        public void Execute(CalContext context)
        {
            Reading = null;
            SourceHardwareResponse source = context.SourceResponse;
            if (source != null && source.Source != null)
            {
                source.Source.ShowPattern(Pattern);
            }
            if (ShowOnly)
            {
                return;
            }
            MeterHardwareResponse meter = context.MeterResponse;
            if (meter == null || meter.Meter == null)
            {
                throw new InvalidOperationException("No meter is connected");
            }
            Reading = meter.Meter.Read();
        }
    }
}
