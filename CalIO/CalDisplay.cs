using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Cal.CalIO
{
    /// <summary>
    /// A LUT file format.
    /// </summary>
    public class LutFormat
    {
        /// <summary>Text file, one line per step with the R, G and B outputs (0..1).</summary>
        public static readonly LutFormat Text1D = new LutFormat("1D LUT (*.txt)|*.txt");
        public static readonly LutFormat Cube = new LutFormat("3D LUT (*.cube)|*.cube");

        public LutFormat(string fileSearchFilter)
        {
            FileSearchFilter = fileSearchFilter;
        }

        /// <summary>File dialog filter, e.g. "1D LUT (*.txt)|*.txt".</summary>
        public string FileSearchFilter { get; private set; }
    }

    /// <summary>
    /// A connected display. Setting a control's value writes it to the display, after which every
    /// control is read back, since one setting (a picture mode) can change others.
    /// </summary>
    public partial class CalDisplay
    {
        private readonly ContextManager manager;
        private readonly DisplayHardwareResponse response;
        private bool refreshing;

        internal CalDisplay(ContextManager manager, DisplayHardwareResponse response, IDisplayDriver driver)
        {
            this.manager = manager;
            this.response = response;
            Driver = driver;
            Controls = driver.CreateControls().ToDictionary(control => control.Key);
            foreach (DynamicControl control in Controls.Values)
                control.PropertyChanged += ControlChanged;
            RefreshCache();
        }

        internal IDisplayDriver Driver { get; private set; }

        /// <summary>The display's settings by key.</summary>
        public Dictionary<string, DynamicControl> Controls { get; private set; }

        public string ClientSerialNumber { get { return Driver.SerialNumber; } }

        public IEnumerable<LutFormat> Available1DFormats
        {
            get { return response.DeviceInfo.Supports1DLut ? new[] { LutFormat.Text1D } : new LutFormat[0]; }
        }

        /// <summary>Reads every control's value back from the display.</summary>
        public void RefreshCache()
        {
            manager.DisplayIO(() =>
            {
                refreshing = true;
                try
                {
                    foreach (DynamicControl control in Controls.Values)
                    {
                        if (control is TextDisplayControl)
                            ((TextDisplayControl)control).TextValue = Driver.GetText(control.Key);
                        else
                            control.Value = Driver.GetValue(control.Key);
                    }
                }
                finally
                {
                    refreshing = false;
                }
            });
        }

        /// <summary>Loads a Text1D file into the display.</summary>
        public void Load1DLutFromFile(string path)
        {
            if (!response.DeviceInfo.Supports1DLut)
                throw new NotSupportedException(response.DisplayName + " takes no 1D LUT");
            var rows = new List<double[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                double r, g, b;
                if (parts.Length == 3 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out r)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out g)
                    && double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                    rows.Add(new[] { r, g, b });
            }
            if (rows.Count < 2)
                throw new InvalidDataException(path + " holds no 1D LUT");
            double[][] lut = Enumerable.Range(0, 3).Select(c => rows.Select(row => row[c]).ToArray()).ToArray();
            Drive(() => Driver.Load1DLut(lut));
        }

        internal void Reset()
        {
            Drive(Driver.Reset);
            RefreshCache();
        }

        private void ControlChanged(object sender, PropertyChangedEventArgs e)
        {
            if (refreshing || (e.PropertyName != "Value" && e.PropertyName != "TextValue"))
                return;
            var control = (DynamicControl)sender;
            var text = control as TextDisplayControl;
            Drive(() =>
            {
                if (text != null)
                    Driver.SetText(text.Key, text.TextValue);
                else
                    Driver.SetValue(control.Key, control.Value);
            });
            RefreshCache();
        }

        /// <summary>
        /// Writes to the display, unless it is Unlicensed (a client display without a client
        /// licence), which is not driven.
        /// </summary>
        private void Drive(Action write)
        {
            if (response.Status != HardwareConnectionStatus.Unlicensed)
                manager.DisplayIO(write);
        }
    }
}
