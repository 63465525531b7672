// Simulated stand-in for a display with DDC-style controls: picture mode, backlight, brightness,
// contrast, gamma, RGB gains and offsets, CMS saturation and hue, eco, blue-only, name and a 1D
// LUT, all acting on the simulated panel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Cal.CalIO;

namespace Cal.SimulatedDevices
{
    /// <summary>
    /// Turns the shared panel's settings into display controls: CreateControls builds picture mode,
    /// backlight, brightness, contrast and gamma, then gain, offset, saturation and hue controls
    /// for each channel, with ranges taken from the key's suffix and defaults from the first
    /// picture mode. SetValue rounds the picture mode, which the panel clamps, and snaps gamma to
    /// the nearest of 2.0, 2.2 and 2.4. It stores 1 or 0 for keys without a range and clamps the
    /// rest, so an Offset of 70 is stored as 50.
    /// </summary>
    public class SimulatedDisplay : IDisplayDriver
    {
        internal const string UnitSerial = "SIM0001";
        private static readonly Dictionary<string, double[]> ranges = new Dictionary<string, double[]>
        {
            { "Backlight", new double[] { 0, 100 } }, { "Brightness", new double[] { 0, 100 } }, { "Contrast", new double[] { 0, 100 } },
            { "Gain", new double[] { 0, 100 } }, { "Offset", new double[] { -50, 50 } }, { "Saturation", new double[] { 0, 60 } }, { "Hue", new double[] { -30, 30 } }
        };
        private static readonly double[] gammas = { 2.0, 2.2, 2.4 };

        public virtual DisplayDeviceInfo Definition
        {
            get
            {
                var info = new DisplayDeviceInfo
                {
                    Key = "SIMULATED_DISPLAY", Value = 61, Manufacture = "Simulated", Model = "Display", Supports1DLut = true,
                    Memories = SimulatedPanel.Modes.Select((name, i) => new MemorySetting { Name = name, Index = i }).ToArray()
                };
                info.Setup.Notes = "Shown by the simulated source, measured by the simulated meter.";
                info.Setup.GridX = 3;
                info.Setup.GridY = 3;
                return info;
            }
        }

        public string SerialNumber { get { return UnitSerial; } }

        public virtual bool Open(DisplayInitObject init)
        {
            return true;
        }

        public IList<DynamicControl> CreateControls()
        {
            var controls = new List<DynamicControl>
            {
                new EnumDisplayControl("PictureMode", "Picture Mode", SimulatedPanel.Modes.Select((name, i) => new DisplayControlValue(name, i)).ToArray()),
                Ranged("Backlight"), Ranged("Brightness"), Ranged("Contrast"),
                new EnumDisplayControl("Gamma", "Gamma", gammas.Select(g => new DisplayControlValue(g.ToString("0.0", CultureInfo.InvariantCulture), g)).ToArray())
            };
            controls[1].Dependencies = new[] { new DisplayControlDependency { Key = "Eco", Value = 1, Enables = false } };
            foreach (string setting in new[] { "Gain", "Offset", "Saturation", "Hue" })
            {
                DisplayControlGroup group = setting == "Saturation" ? DisplayControlGroup.CMS : setting == "Hue" ? DisplayControlGroup.Hue : DisplayControlGroup.RGB;
                foreach (string channel in SimulatedPanel.Channels)
                {
                    RangedDisplayControl control = Ranged(channel + setting);
                    control.Group = group;
                    controls.Add(control);
                }
            }
            controls.Add(new BoolDisplayControl("Eco", "Eco Mode"));
            controls.Add(new ButtonDisplayControl("BlueOnly", "Blue Only", "Blue Only"));
            controls.Add(new TextDisplayControl("Name", "Display Name"));
            Dictionary<string, double> defaults = SimulatedPanel.Defaults(SimulatedPanel.Modes[0]);
            foreach (DynamicControl control in controls.Where(c => defaults.ContainsKey(c.Key)))
                control.Default = defaults[control.Key];
            return controls;
        }

        public double GetValue(string key)
        {
            return key == "PictureMode" ? SimulatedScreen.Panel.Mode : SimulatedScreen.Panel.Get(key);
        }

        public void SetValue(string key, double value)
        {
            double[] range = Range(key);
            if (key == "PictureMode")
                SimulatedScreen.Panel.Mode = (int)Math.Round(value);
            else if (key == "Gamma")
                SimulatedScreen.Panel.Set(key, gammas.OrderBy(g => Math.Abs(g - value)).First());
            else if (range == null)
                SimulatedScreen.Panel.Set(key, value != 0 ? 1 : 0);
            else
                SimulatedScreen.Panel.Set(key, Math.Max(range[0], Math.Min(range[1], value)));
        }

        public string GetText(string key)
        {
            return SimulatedScreen.Panel.Name;
        }

        public void SetText(string key, string text)
        {
            SimulatedScreen.Panel.Name = text;
        }

        public void Load1DLut(double[][] lut)
        {
            SimulatedScreen.Panel.LoadLut(lut);
        }

        public void Reset()
        {
            SimulatedScreen.Panel.Reset();
        }

        public void Dispose()
        {
        }

        private static double[] Range(string key)
        {
            return ranges.Where(r => key.EndsWith(r.Key)).Select(r => r.Value).FirstOrDefault();
        }

        private static RangedDisplayControl Ranged(string key)
        {
            double[] range = Range(key);
            return new RangedDisplayControl(key, Regex.Replace(key, "(\\B[A-Z])", " $1"), range[0], range[1], 1);
        }
    }
}
