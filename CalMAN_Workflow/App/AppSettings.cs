using System;
using System.IO;
using System.Xml.Serialization;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The application's settings: the preferences, the hardware to reconnect at start-up and
    /// the state of a downloaded update, saved as XML in the user's settings file.
    /// </summary>
    public partial class AppSettings : SimpleDependencyObject
    {
        private Preferences preferences = new Preferences();

        public Preferences UI_Preferences
        {
            get { return preferences; }
            set
            {
                preferences = value ?? new Preferences();
                OnPropertyChanged("UI_Preferences");
            }
        }

        /// <summary>
        /// An update package was downloaded and can be installed.
        /// </summary>
        public bool UpdatePackageReady
        {
            get { return !string.IsNullOrEmpty(UpdatePackageName) && File.Exists(UpdatePackageName); }
        }

        /// <summary>
        /// Tells listeners that UpdatePackageReady may have changed (after a download).
        /// </summary>
        public void UpdatePackageReady_PropertyChanged()
        {
            OnPropertyChanged("UpdatePackageReady");
        }

        /// <summary>
        /// The path of the downloaded update package.
        /// </summary>
        public string UpdatePackageName { get; set; }

        /// <summary>
        /// The file these settings were read from and are saved to.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }

        /// <summary>
        /// Reads the settings file; a missing or unreadable file gives the defaults.
        /// </summary>
        public static AppSettings Load(string filePath)
        {
            AppSettings settings = null;
            if (File.Exists(filePath))
            {
                try
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        settings = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.WriteExceptionMessage(ex);
                }
            }
            settings = settings ?? new AppSettings();
            settings.FilePath = filePath;
            return settings;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            using (var stream = File.Create(FilePath))
            {
                new XmlSerializer(typeof(AppSettings)).Serialize(stream, this);
            }
        }
    }
}
