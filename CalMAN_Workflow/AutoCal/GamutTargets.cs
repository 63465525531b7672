using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CalAppPlatform;

namespace CalAppPlatform
{
    /// <summary>
    /// The colours of a gamut target.
    /// </summary>
    public enum GamutColor
    {
        Red,
        Green,
        Blue,
        White
    }
}

namespace CalMAN_Workflow
{
    public partial class CalGamut
    {
        private GamutTargetColor[] colors;

        /// <summary>Target luminance of red, green, blue and white relative to white; null: that of the primaries.</summary>
        public double[] TargetY { get; set; }

        /// <summary>A row per colour, editing the gamut's chromaticities and target luminances.</summary>
        [XmlIgnore]
        public GamutTargetColor[] Colors
        {
            get { return colors ?? (colors = Enum.GetValues(typeof(GamutColor)).Cast<GamutColor>().Select(c => new GamutTargetColor(this, c)).ToArray()); }
        }

        /// <summary>The xy of a colour (its array in the gamut).</summary>
        internal double[] XY(GamutColor color)
        {
            return color == GamutColor.Red ? Red : color == GamutColor.Green ? Green : color == GamutColor.Blue ? Blue : White;
        }

        /// <summary>An editable copy under another key.</summary>
        internal CalGamut Copy(string key)
        {
            return new CalGamut { Key = key, Editable = true, Red = (double[])Red.Clone(), Green = (double[])Green.Clone(), Blue = (double[])Blue.Clone(), White = (double[])White.Clone(), TargetY = TargetY == null ? null : (double[])TargetY.Clone() };
        }
    }

    /// <summary>
    /// One colour of a gamut target: its chromaticity (X, Y are CIE x, y) and luminance relative
    /// to white. Only an editable gamut takes changes.
    /// </summary>
    public class GamutTargetColor : INotifyPropertyChanged
    {
        private readonly CalGamut gamut;

        internal GamutTargetColor(CalGamut gamut, GamutColor color)
        {
            this.gamut = gamut;
            Color = color;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public GamutColor Color { get; private set; }

        public double X
        {
            get { return gamut.XY(Color)[0]; }
            set { Set(0, value); }
        }

        public double Y
        {
            get { return gamut.XY(Color)[1]; }
            set { Set(1, value); }
        }

        public double Luminance
        {
            get { return gamut.TargetY != null ? gamut.TargetY[(int)Color] : Color == GamutColor.White ? 1 : gamut.ToXYZ(Color == GamutColor.Red ? 1 : 0, Color == GamutColor.Green ? 1 : 0, Color == GamutColor.Blue ? 1 : 0)[1]; }
            set
            {
                if (gamut.Editable)
                {
                    gamut.TargetY = gamut.TargetY ?? gamut.Colors.Select(c => c.Luminance).ToArray();
                    gamut.TargetY[(int)Color] = value;
                    Changed();
                }
            }
        }

        /// <summary>Sets the colour from a reading; its luminance relative to the white reading.</summary>
        internal void SetMeasured(double x, double y, double relativeY)
        {
            X = x;
            Y = y;
            Luminance = relativeY;
        }

        private void Set(int index, double value)
        {
            if (gamut.Editable)
            {
                gamut.XY(Color)[index] = value;
                Changed();
            }
        }

        private void Changed()
        {
            foreach (GamutTargetColor color in gamut.Colors)
            {
                PropertyChangedEventHandler handler = color.PropertyChanged;
                if (handler != null)
                {
                    handler(color, new PropertyChangedEventArgs(null));
                }
            }
        }
    }

    /// <summary>
    /// The gamut targets: the built-in ones, then the user's, kept in "GamutTargets.xml" of the
    /// user data folder; and the standard white points.
    /// </summary>
    public static class GamutTargets
    {
        public static readonly Dictionary<string, double[]> WhitePoints = new Dictionary<string, double[]>
        {
            { "D65", new[] { 0.3127, 0.3290 } }, { "D50", new[] { 0.3457, 0.3585 } }, { "D55", new[] { 0.3324, 0.3474 } },
            { "D75", new[] { 0.2990, 0.3149 } }, { "D93", new[] { 0.2848, 0.2932 } }, { "DCI", new[] { 0.314, 0.351 } }
        };

        /// <summary>The HD (BT.709) target with a D65 white.</summary>
        public static CalGamut HD()
        {
            CalGamut gamut = CalGamut.GetD65();
            gamut.Key = "HD";
            return gamut;
        }

        public static ObservableCollection<CalGamut> Load(string userDataDir)
        {
            var gamuts = new ObservableCollection<CalGamut>
            {
                HD(),
                new CalGamut { Key = "DCI_P3", Red = new[] { 0.68, 0.32 }, Green = new[] { 0.265, 0.69 }, Blue = new[] { 0.15, 0.06 }, White = WhitePoints["DCI"] },
                new CalGamut { Key = "UHDTV", Red = new[] { 0.708, 0.292 }, Green = new[] { 0.170, 0.797 }, Blue = new[] { 0.131, 0.046 }, White = WhitePoints["D65"] }
            };
            string path = Path.Combine(userDataDir, "GamutTargets.xml");
            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    foreach (CalGamut gamut in (CalGamut[])new XmlSerializer(typeof(CalGamut[])).Deserialize(stream))
                        gamuts.Add(gamut);
                }
            }
            return gamuts;
        }

        /// <summary>Writes the editable gamuts of the list.</summary>
        public static void Save(string userDataDir, IEnumerable<CalGamut> gamuts)
        {
            Directory.CreateDirectory(userDataDir);
            using (var stream = File.Create(Path.Combine(userDataDir, "GamutTargets.xml")))
                new XmlSerializer(typeof(CalGamut[])).Serialize(stream, gamuts.Where(g => g.Editable).ToArray());
        }
    }
}
