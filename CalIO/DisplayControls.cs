using System;
using System.ComponentModel;

namespace Cal.CalIO
{
    /// <summary>
    /// One adjustable setting of a display. Setting Value writes it to the display.
    /// </summary>
    public class DynamicControl : INotifyPropertyChanged
    {
        private double _Value;

        public DynamicControl(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; private set; }
        public string Name { get; private set; }
        /// <summary>Other controls' values that enable or disable this one.</summary>
        public DisplayControlDependency[] Dependencies { get; set; }
        /// <summary>The adjustment panel the control is shown in.</summary>
        public DisplayControlGroup Group { get; set; }
        /// <summary>The factory value.</summary>
        public double Default { get; set; }

        public double Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A numeric setting with limits.
    /// </summary>
    public class NumericDynamicControl : DynamicControl
    {
        public NumericDynamicControl(string key, string name, double min, double max) : base(key, name)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
    }

    /// <summary>
    /// A numeric setting moved in steps, shown as a slider.
    /// </summary>
    public class RangedDisplayControl : NumericDynamicControl
    {
        public RangedDisplayControl(string key, string name, double min, double max, double increment) : base(key, name, min, max)
        {
            Increment = increment;
        }

        public double Increment { get; private set; }
    }

    /// <summary>
    /// An on/off setting; Value is 1 or 0.
    /// </summary>
    public class BoolDisplayControl : DynamicControl
    {
        public BoolDisplayControl(string key, string name) : base(key, name)
        {
        }

        public bool BoolValue
        {
            get { return Value == 1; }
            set { Value = value ? 1 : 0; }
        }
    }

    /// <summary>
    /// An on/off setting shown as a labelled toggle button.
    /// </summary>
    public class ButtonDisplayControl : DynamicControl
    {
        public ButtonDisplayControl(string key, string name, string label) : base(key, name)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }

    /// <summary>
    /// A setting chosen from named values.
    /// </summary>
    public class EnumDisplayControl : DynamicControl
    {
        private DisplayControlValue[] _AvailableValues;

        public EnumDisplayControl(string key, string name, DisplayControlValue[] availableValues) : base(key, name)
        {
            _AvailableValues = availableValues;
        }

        public DisplayControlValue[] AvailableValues
        {
            get { return _AvailableValues; }
            set
            {
                _AvailableValues = value;
                OnPropertyChanged("AvailableValues");
            }
        }
    }

    /// <summary>
    /// A text setting.
    /// </summary>
    public class TextDisplayControl : DynamicControl
    {
        private string _TextValue;

        public TextDisplayControl(string key, string name) : base(key, name)
        {
        }

        public string TextValue
        {
            get { return _TextValue; }
            set
            {
                if (_TextValue != value)
                {
                    _TextValue = value;
                    OnPropertyChanged("TextValue");
                }
            }
        }
    }

    /// <summary>
    /// A named value of an EnumDisplayControl.
    /// </summary>
    public class DisplayControlValue
    {
        public DisplayControlValue(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public double Value { get; private set; }
    }

    /// <summary>
    /// While control Key has Value the dependent control is enabled if Enables is true; otherwise if it is false.
    /// </summary>
    public class DisplayControlDependency
    {
        public string Key { get; set; }
        public double Value { get; set; }
        public bool Enables { get; set; }
    }

    /// <summary>
    /// One display of a video wall and the monitor ID assigned to it.
    /// </summary>
    public class DisplayWallSegment
    {
        /// <summary>The ID of a segment that has none assigned.</summary>
        public static readonly DisplayControlValue NotSet = new DisplayControlValue("-", -1);

        private DisplayControlValue _MonitorID = NotSet;

        /// <summary>The segment's monitor ID; NotSet when cleared.</summary>
        public DisplayControlValue MonitorID
        {
            get { return _MonitorID; }
            set { _MonitorID = value ?? NotSet; }
        }
    }

    /// <summary>
    /// A row of display matching: one display of the workstation or wall, or the total row, which
    /// holds the targets. Readings are white, then red, green and blue when the gamut is matched.
    /// </summary>
    public class WorkstationDisplayInfo : INotifyPropertyChanged
    {
        private MeasureDataPoint[] readings;

        public event PropertyChangedEventHandler PropertyChanged;

        public DisplayWallSegment SegmentInfo { get; set; }
        public bool IsTotalRow { get; set; }

        public MeasureDataPoint[] Readings
        {
            get { return readings; }
            set
            {
                readings = value;
                Changed();
            }
        }

        /// <summary>White's luminance, in percent above the target white's.</summary>
        public double? LuminanceError { get; private set; }

        /// <summary>The distance of white's chromaticity from the target white's, in u'v'.</summary>
        public double? ChromaError { get; private set; }

        /// <summary>Compares white with the target white; no errors without both.</summary>
        public void Compare(MeasureDataPoint target)
        {
            MeasureDataPoint white = readings == null ? null : readings[0];
            bool both = white != null && target != null;
            LuminanceError = both ? 100 * (white.Y / target.Y - 1) : (double?)null;
            ChromaError = both ? Math.Sqrt(Math.Pow(UV(white, 4, white.X) - UV(target, 4, target.X), 2) + Math.Pow(UV(white, 9, white.Y) - UV(target, 9, target.Y), 2)) : (double?)null;
            Changed();
        }

        private static double UV(MeasureDataPoint point, double factor, double value)
        {
            return factor * value / (point.X + 15 * point.Y + 3 * point.Z);
        }

        private void Changed()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
