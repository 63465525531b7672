using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    public partial class ColorspaceOptions
    {
        private CalGamut targetGamut = GamutTargets.HD();
        private bool is8Bit = true;
        private bool videoLevels = true;
        private double gamma = 2.2;

        /// <summary>Patterns are 8-bit (else 10-bit) code values.</summary>
        public bool Is8Bit
        {
            get { return is8Bit; }
            set { is8Bit = value; }
        }

        /// <summary>Patterns are at video levels (else PC levels).</summary>
        public bool VideoLevels
        {
            get { return videoLevels; }
            set { videoLevels = value; }
        }

        /// <summary>The key of the level family grayscale is measured at.</summary>
        public string GrayscaleLevelsKey { get; set; }

        /// <summary>The colour space calibrated to: primaries and white.</summary>
        public CalGamut TargetGamut
        {
            get { return targetGamut; }
            set { targetGamut = value ?? GamutTargets.HD(); }
        }

        public GammaFormulas GammaFormula { get; set; }

        public double Gamma
        {
            get { return gamma; }
            set { gamma = value; }
        }

        [XmlIgnore]
        public IEnumerable<CalLevels> AvailableGrayscaleLevels
        {
            get
            {
                return Bootstrapper.Instance == null ? Enumerable.Empty<CalLevels>() : Bootstrapper.Instance.ConfigManager.SupportedLevelOptions
                    .SelectMany(f => f.currentLevels).Where(l => (l.BitDepth == 8) == Is8Bit && l.IsVideo == VideoLevels).ToList();
            }
        }

        [XmlIgnore]
        public int BlackLevel
        {
            get { return Utility.GetBitFromPercent(0, Is8Bit, VideoLevels); }
        }

        /// <summary>The levels of the chosen family at the options' encoding; the first family's when none is chosen.</summary>
        [XmlIgnore]
        public CalLevels SelectedGrayscaleLevels
        {
            get
            {
                IEnumerable<CalLevels> available = AvailableGrayscaleLevels;
                return available.FirstOrDefault(l => l.LevelFamily.Key == GrayscaleLevelsKey) ?? available.FirstOrDefault();
            }
            set
            {
                GrayscaleLevelsKey = value == null ? null : value.LevelFamily.Key;
                OnPropertyChanged("SelectedGrayscaleLevels");
            }
        }

        /// <summary>XYZ of a window of the stimuli (0..1) shown at these options' encoding (IO thread).</summary>
        internal double[] Read(CalContext context, double red, double green, double blue)
        {
            MeasureDataPoint p = context.ShowAndRead(red, green, blue, Is8Bit, VideoLevels);
            return new[] { p.X, p.Y, p.Z };
        }

        /// <summary>The target light, relative to white, of a stimulus (0..1) by the gamma formula.</summary>
        public double TargetTone(double stimulus)
        {
            return Math.Pow(Math.Max(0, stimulus), Gamma);
        }
    }
}
