using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Cal.CalIO
{
    /// <summary>
    /// The code values a level family measures at one encoding (bit depth, video or PC range),
    /// as a mask over the code values.
    /// </summary>
    public class CalLevels
    {
        public int BitDepth { get; set; }
        public bool IsVideo { get; set; }

        [XmlIgnore]
        public BitArray PatternMask { get; set; }

        /// <summary>The mask as '0'/'1' text, as the levels file keeps it.</summary>
        [XmlAttribute("Mask")]
        public string MaskText
        {
            get { return Utility.BitArrayToString(PatternMask); }
            set { PatternMask = Utility.StringToBitArray(value); }
        }

        /// <summary>The family the levels belong to.</summary>
        [XmlIgnore]
        public CalLevelsFamily LevelFamily { get; internal set; }

        /// <summary>The stimuli (0..1) of the code values in the mask, ascending.</summary>
        public double[] Stimuli()
        {
            return Enumerable.Range(0, PatternMask.Length).Where(i => PatternMask[i]).Select(i => Utility.GetPercentActualFromBit(i, BitDepth == 8, IsVideo) / 100).ToArray();
        }

        public override string ToString()
        {
            return LevelFamily == null ? base.ToString() : LevelFamily.Name;
        }
    }

    /// <summary>
    /// A named set of levels (e.g. 0 to 100% in steps of 10), with its masks for each encoding.
    /// DisplayID 0 serves every display; Edit is false for the built-in families.
    /// </summary>
    public class CalLevelsFamily
    {
        private CalLevels[] levels = new CalLevels[0];

        public string Name { get; set; }
        public string Key { get; set; }
        public bool Edit { get; set; }
        public int DisplayID { get; set; }

        public CalLevels[] currentLevels
        {
            get { return levels; }
            set
            {
                levels = value ?? new CalLevels[0];
                foreach (CalLevels level in levels)
                    level.LevelFamily = this;
            }
        }

        /// <summary>A read-only family of the percentages, with 10/8-bit PC and video masks (10-bit PC, shown by the levels editor, first).</summary>
        internal static CalLevelsFamily FromPercentages(string name, IEnumerable<double> percentages)
        {
            var encodings = new[] { new { Bits = 10, Video = false }, new { Bits = 8, Video = false }, new { Bits = 10, Video = true }, new { Bits = 8, Video = true } };
            return new CalLevelsFamily
            {
                Name = name,
                Key = name,
                currentLevels = encodings.Select(e =>
                {
                    var mask = new BitArray(1 << e.Bits);
                    foreach (double p in percentages)
                        mask[Utility.GetBitFromPercent(p, e.Bits == 8, e.Video)] = true;
                    return new CalLevels { BitDepth = e.Bits, IsVideo = e.Video, PatternMask = mask };
                }).ToArray()
            };
        }
    }

    public partial interface IOptions
    {
        /// <summary>The levels of every family at the options' encoding.</summary>
        IEnumerable<CalLevels> AvailableGrayscaleLevels { get; }

        /// <summary>The code value of 0% stimulus at the options' encoding.</summary>
        int BlackLevel { get; }

        /// <summary>The levels grayscale is measured at.</summary>
        CalLevels SelectedGrayscaleLevels { get; set; }
    }

    public partial class ConfigurationManager
    {
        private ObservableCollection<CalLevelsFamily> levelOptions;

        /// <summary>
        /// The level families: the built-in ones, then the user's, kept in "Levels.xml" of the
        /// user data folder.
        /// </summary>
        public ObservableCollection<CalLevelsFamily> SupportedLevelOptions
        {
            get { return levelOptions ?? (levelOptions = LoadLevels()); }
        }

        private string LevelsFilePath
        {
            get { return Path.Combine(UsersFileInfo.UserDataDirPath, "Levels.xml"); }
        }

        /// <summary>Adds a family; it is written to disk on the next save.</summary>
        public void AddLevelFamily(CalLevelsFamily family)
        {
            SupportedLevelOptions.Add(family);
        }

        /// <summary>Removes a family and saves the rest.</summary>
        public void RemoveLevelFamily(CalLevelsFamily family)
        {
            SupportedLevelOptions.Remove(family);
            SaveLevelsToDisk();
        }

        /// <summary>Writes the editable families to the levels file.</summary>
        public void SaveLevelsToDisk()
        {
            Directory.CreateDirectory(UsersFileInfo.UserDataDirPath);
            using (var stream = File.Create(LevelsFilePath))
                new XmlSerializer(typeof(CalLevelsFamily[])).Serialize(stream, SupportedLevelOptions.Where(f => f.Edit).ToArray());
        }

        private ObservableCollection<CalLevelsFamily> LoadLevels()
        {
            var families = new ObservableCollection<CalLevelsFamily>
            {
                CalLevelsFamily.FromPercentages("10% Steps", Enumerable.Range(0, 11).Select(i => i * 10.0)),
                CalLevelsFamily.FromPercentages("5% Steps", Enumerable.Range(0, 21).Select(i => i * 5.0))
            };
            if (File.Exists(LevelsFilePath))
            {
                using (var stream = File.OpenRead(LevelsFilePath))
                {
                    foreach (CalLevelsFamily family in (CalLevelsFamily[])new XmlSerializer(typeof(CalLevelsFamily[])).Deserialize(stream))
                        families.Add(family);
                }
            }
            return families;
        }
    }
}
