using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using CalAppPlatform;

namespace Cal.CalIO
{
    /// <summary>
    /// Reads the loader file (Loader.ccfx): an XML list of named folders,
    /// &lt;Loader&gt;&lt;Path Name="Languages" Value="Languages"/&gt;...&lt;/Loader&gt;. Relative
    /// folders are taken from the loader file's own folder.
    /// </summary>
    public class LoaderInfo : ILoaderPaths
    {
        private readonly Dictionary<string, string> paths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public LoaderInfo(string loaderFile)
        {
            string fullName = Path.GetFullPath(loaderFile);
            string baseFolder = Path.GetDirectoryName(fullName);
            if (File.Exists(fullName))
            {
                foreach (XElement element in XDocument.Load(fullName).Root.Elements("Path"))
                {
                    paths[(string)element.Attribute("Name")] = Path.Combine(baseFolder, (string)element.Attribute("Value"));
                }
            }
        }

        public string GetPath(string name)
        {
            string path;
            return paths.TryGetValue(name, out path) ? path : null;
        }
    }

    /// <summary>
    /// Loads the language tables: one XML file per language in the loader's "Languages" folder,
    /// &lt;Language Name="English"&gt;&lt;Text Key="..."&gt;...&lt;/Text&gt;&lt;/Language&gt;.
    /// </summary>
    public static class LanguageManager
    {
        private static readonly Dictionary<string, Dictionary<string, string>> languageSets = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The language whose table is used; the first loaded one until set.
        /// </summary>
        public static string CurrentLanguage { get; set; }

        public static void LoadLanguageSets(ILoaderPaths loaderPaths)
        {
            languageSets.Clear();
            string folder = loaderPaths.GetPath("Languages");
            if (folder == null || !Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                XElement root = XDocument.Load(file).Root;
                string name = (string)root.Attribute("Name") ?? Path.GetFileNameWithoutExtension(file);
                var table = new Dictionary<string, string>();
                foreach (XElement text in root.Elements("Text"))
                {
                    table[(string)text.Attribute("Key")] = text.Value;
                }
                languageSets[name] = table;
                if (CurrentLanguage == null)
                {
                    CurrentLanguage = name;
                }
            }
        }

        internal static string Lookup(string key)
        {
            Dictionary<string, string> table;
            string text;
            if (CurrentLanguage != null && languageSets.TryGetValue(CurrentLanguage, out table) && table.TryGetValue(key, out text))
            {
                return text;
            }
            return null;
        }
    }

    /// <summary>
    /// The localizer over the loaded language tables.
    /// </summary>
    public class LanguageSetLocalizer : ILocalizer
    {
        private static readonly LanguageSetLocalizer instance = new LanguageSetLocalizer();

        public static object GetLocalizer()
        {
            return instance;
        }

        public string GetString(string key)
        {
            return LanguageManager.Lookup(key);
        }
    }
}
