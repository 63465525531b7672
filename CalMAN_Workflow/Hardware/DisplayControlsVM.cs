using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The settings panel the hardware status strip shows below itself.
    /// </summary>
    public enum HardwareFlyoutType
    {
        Meter,
        Meter_Calibration,
        Source,
        Display,
        Display_DDC
    }

    /// <summary>
    /// Shows one display control as a visual. ControlValue writes the display; any change of the
    /// control is raised as a change of every property, so bound visuals follow the display.
    /// </summary>
    public abstract class BaseInteractiveDisplayControl : INotifyPropertyChanged
    {
        private readonly DynamicControl control;

        protected BaseInteractiveDisplayControl(DynamicControl control)
        {
            this.control = control;
            control.PropertyChanged += ControlPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DisplayControlTypes ControlType { get; protected set; }

        public double ControlValue
        {
            get { return control.Value; }
            set { control.Value = value; }
        }

        /// <summary>A new visual bound to this adapter.</summary>
        public abstract object GetVisuals();

        protected virtual void ControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(string.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Something that offers the display adjustment panels their view model.
    /// </summary>
    public interface I_DDC_Provider
    {
        DDC_VM DDC_VM { get; }
    }

    /// <summary>
    /// The adjustment panels' view of the current display: its controls by panel, and putting
    /// them back to their factory values, writing them again and reading them back.
    /// </summary>
    public class DDC_VM : INotifyPropertyChanged
    {
        private readonly IHardwareConsumer hardware;

        public DDC_VM(IHardwareConsumer hardware)
        {
            this.hardware = hardware;
            hardware.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "DisplayResponse" && PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DisplayHardwareResponse CurrentResponse { get { return hardware.DisplayResponse; } }

        public CalDisplay CurrentDisplay { get { return CurrentResponse == null ? null : CurrentResponse.Display; } }

        public DynamicControl[] RGB_Controls { get { return Group(DisplayControlGroup.RGB); } }
        public DynamicControl[] CMS_Controls { get { return Group(DisplayControlGroup.CMS); } }
        public DynamicControl[] Hue_Controls { get { return Group(DisplayControlGroup.Hue); } }

        /// <summary>Gives the display an identity 1D LUT and its RGB gains and offsets their factory values.</summary>
        public void Reset_1D_ToDefault()
        {
            CurrentDisplay.Reset1DLut();
            SetDefaults(RGB_Controls);
        }

        public void Reset_CMS_ToDefault()
        {
            SetDefaults(CMS_Controls.Concat(Hue_Controls));
        }

        public void CommitValues()
        {
            CurrentDisplay.CommitValues();
        }

        public void ReloadCMS_Controls()
        {
            CurrentDisplay.RefreshCache();
        }

        public void Reload1DLuts()
        {
            CurrentDisplay.RefreshCache();
        }

        private static void SetDefaults(IEnumerable<DynamicControl> controls)
        {
            foreach (DynamicControl control in controls)
                control.Value = control.Default;
        }

        private DynamicControl[] Group(DisplayControlGroup group)
        {
            CalDisplay display = CurrentDisplay;
            return display == null ? new DynamicControl[0] : display.Controls.Values.Where(c => c.Group == group).ToArray();
        }
    }

    /// <summary>
    /// The general (DDC) controls of a display that their dependencies leave enabled, kept up to
    /// date as values change. Changes are made on the thread that created the list.
    /// </summary>
    public class DDC_FilteredList : ObservableCollection<DynamicControl>
    {
        private readonly SynchronizationContext owner = SynchronizationContext.Current;
        private readonly Thread ownerThread = Thread.CurrentThread;
        private CalDisplay display;

        public CalDisplay Display
        {
            get { return display; }
            set
            {
                if (display != null)
                {
                    foreach (DynamicControl control in display.Controls.Values)
                        control.PropertyChanged -= ControlChanged;
                }
                display = value;
                if (display != null)
                {
                    foreach (DynamicControl control in display.Controls.Values)
                        control.PropertyChanged += ControlChanged;
                }
                Filter();
            }
        }

        /// <summary>
        /// True when each dependency is met: while the control it names has its Value the given
        /// control is enabled if Enables is true, otherwise if it is false.
        /// </summary>
        public bool IsEnabled(DynamicControl control)
        {
            DynamicControl other;
            return (control.Dependencies ?? new DisplayControlDependency[0]).All(d => !display.Controls.TryGetValue(d.Key, out other) || (other.Value == d.Value) == d.Enables);
        }

        private void ControlChanged(object sender, PropertyChangedEventArgs e)
        {
            Filter();
        }

        private void Filter()
        {
            if (owner != null && Thread.CurrentThread != ownerThread)
            {
                owner.Post(state => Filter(), null);
                return;
            }
            DynamicControl[] shown = display == null ? new DynamicControl[0] : display.Controls.Values.Where(c => c.Group == DisplayControlGroup.DDC && IsEnabled(c)).ToArray();
            if (!this.SequenceEqual(shown))
            {
                Clear();
                foreach (DynamicControl control in shown)
                    Add(control);
            }
        }
    }
}
