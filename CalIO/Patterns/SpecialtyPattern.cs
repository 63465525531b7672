using System.Collections.Generic;

namespace CalAppPlatform
{
    /// <summary>
    /// A pattern a source shows by its command rather than its levels; its key is the pattern
    /// kind the program draws for it.
    /// </summary>
    public class SpecialtyPattern : Cal.CalIO.SourcePattern
    {
        /// <summary>The specialty patterns the pattern window draws.</summary>
        public static readonly IList<SpecialtyPattern> All = new[]
        {
            new SpecialtyPattern("9SHADES_BRIGHTNESS", "BRIGHTNESS", "Brightness"),
            new SpecialtyPattern("9SHADES_CONTRAST", "CONTRAST", "Contrast"),
            new SpecialtyPattern("GRADIENT", "GRADIENT", "Gradient"),
            new SpecialtyPattern("COLOR", "COLOR", "Color_Tint"),
            new SpecialtyPattern("BRIGHTNESS_RAMP", "BRIGHTNESS_RAMP", "Brightness_Ramps")
        };

        public SpecialtyPattern(string command, string key, string shortName)
        {
            Command = command;
            MetaCommand = key;
            ShortName = shortName;
        }

        public string Key
        {
            get { return MetaCommand; }
        }

        public string ShortName { get; private set; }

        public override string ToString()
        {
            return Localizer.LOC(ShortName);
        }
    }
}
