using System.Collections.Generic;

namespace CalAppPlatform
{
    /// <summary>
    /// Gives the text shown to the user for a key.
    /// </summary>
    public interface ILocalizer
    {
        /// <summary>
        /// The text for the key, or null when the language table has none.
        /// </summary>
        string GetString(string key);
    }

    /// <summary>
    /// The folders the program loads its files from, as named by the loader file.
    /// </summary>
    public interface ILoaderPaths
    {
        /// <summary>
        /// The full path of a folder the loader names (e.g. "Languages", "Config", "Workflows"),
        /// or null when it names none.
        /// </summary>
        string GetPath(string name);
    }

    /// <summary>
    /// Looks up user-facing text in the language table the program loaded.
    /// </summary>
    public static class Localizer
    {
        /// <summary>
        /// The localizer installed at start-up; until then every key stands for itself.
        /// </summary>
        public static ILocalizer LocalizerObj { get; set; }

        /// <summary>
        /// The text for the key, falling back to the key itself.
        /// </summary>
        public static string LOC(string key)
        {
            string text = (LocalizerObj == null || key == null) ? null : LocalizerObj.GetString(key);
            return text ?? key;
        }

        /// <summary>
        /// The description of an error key: the table's "&lt;key&gt;_DESC" entry, else the key's
        /// own text.
        /// </summary>
        public static string GetErrorDescription(string errorKey)
        {
            string text = LocalizerObj == null ? null : LocalizerObj.GetString(errorKey + "_DESC");
            return text ?? LOC(errorKey);
        }
    }
}
