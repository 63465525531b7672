using System;
using System.IO;
using System.Threading;
using CalAppPlatform;
using CalWinCOM;

namespace Cal.CalIO
{
    /// <summary>
    /// The folders of the user's data that dialogs open in.
    /// </summary>
    public enum CalMAN_Directories
    {
        LUT,
        LUT3D,
        CMS_Pro_HDMI_Log_Directory,
        AutoCal_Logs_Directory,
        Patterns
    }

    /// <summary>
    /// Loads the core: the platform start-up data, the configuration and the thread hardware
    /// callbacks are marshalled to.
    /// </summary>
    public partial class Bootstrapper
    {
        public Bootstrapper(WinCOM_Bootstrapper platform, SynchronizationContext uiContext)
        {
            Platform = platform;
            UIContext = uiContext;
            ConfigManager = new ConfigurationManager(platform.LoaderPaths);
            Instance = this;
        }

        /// <summary>
        /// The loader of the running program.
        /// </summary>
        public static Bootstrapper Instance { get; private set; }

        public WinCOM_Bootstrapper Platform { get; private set; }
        public SynchronizationContext UIContext { get; private set; }
        public ConfigurationManager ConfigManager { get; private set; }

        /// <summary>
        /// The user's folder for a kind of file, created when missing.
        /// </summary>
        public static string GetSpecialPath(CalMAN_Directories directory)
        {
            string root = Instance != null ? Instance.ConfigManager.UsersFileInfo.UserDataDirPath : UsersFileInfo.DefaultUserDataDirPath;
            string path = Path.Combine(root, directory.ToString());
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Where the user's own files are kept: the loader's "UserData" folder, else the user's
    /// documents folder.
    /// </summary>
    public class UsersFileInfo
    {
        public static string DefaultUserDataDirPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalUI"); }
        }

        public UsersFileInfo(string userDataDirPath)
        {
            UserDataDirPath = userDataDirPath ?? DefaultUserDataDirPath;
        }

        public string UserDataDirPath { get; private set; }
        public string SettingsFilePath { get { return Path.Combine(UserDataDirPath, "Settings.xml"); } }
        public string CustReportsDirPath { get { return Folder("Custom Reports"); } }
        public string ProfilesDirPath { get { return Folder("Profiles"); } }

        private string Folder(string name)
        {
            string path = Path.Combine(UserDataDirPath, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// The program's own configuration files, in the loader's "Config" folder.
    /// </summary>
    public class LoaderFileInfo
    {
        public LoaderFileInfo(string configDirPath)
        {
            ConfigDirPath = configDirPath ?? "Config";
        }

        public string ConfigDirPath { get; private set; }
        public string ImagesXmlPath { get { return Path.Combine(ConfigDirPath, "Images.xml"); } }
    }

    /// <summary>
    /// The program's configuration: its files and folders and the supported hardware.
    /// </summary>
    public partial class ConfigurationManager
    {
        public ConfigurationManager(ILoaderPaths loaderPaths)
        {
            LoaderPaths = loaderPaths;
            UsersFileInfo = new UsersFileInfo(loaderPaths.GetPath("UserData"));
            LoaderFileInfo = new LoaderFileInfo(loaderPaths.GetPath("Config"));
        }

        public ILoaderPaths LoaderPaths { get; private set; }
        public UsersFileInfo UsersFileInfo { get; private set; }
        public LoaderFileInfo LoaderFileInfo { get; private set; }
    }
}

namespace CalWinCOM
{
    /// <summary>
    /// The platform's start-up data: the loader's folders, the user and the time from the
    /// network (null when none could be had), which licence dates are checked against.
    /// </summary>
    public class WinCOM_Bootstrapper
    {
        public WinCOM_Bootstrapper(ILoaderPaths loaderPaths, string userName, DateTime? networkTime)
        {
            LoaderPaths = loaderPaths;
            UserName = userName;
            NetworkTime = networkTime;
        }

        public ILoaderPaths LoaderPaths { get; private set; }
        public string UserName { get; private set; }
        public DateTime? NetworkTime { get; private set; }
    }

    /// <summary>
    /// Asks a time server (SNTP, UDP port 123) for the current time. The server is the
    /// CALUI_TIME_SERVER environment setting; with none set, or no answer within a second, the
    /// time is unknown (null).
    /// </summary>
    public static class NetworkTime
    {
        public static DateTime? GetNetworkTime()
        {
            string server = Environment.GetEnvironmentVariable("CALUI_TIME_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return null;
            }
            try
            {
                var request = new byte[48];
                request[0] = 0x1B; // version 3, client mode
                using (var client = new System.Net.Sockets.UdpClient())
                {
                    client.Client.ReceiveTimeout = 1000;
                    client.Connect(server, 123);
                    client.Send(request, request.Length);
                    var remote = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                    byte[] reply = client.Receive(ref remote);
                    // Transmit timestamp: seconds since 1900 in bytes 40-43, big-endian.
                    ulong seconds = (ulong)reply[40] << 24 | (ulong)reply[41] << 16 | (ulong)reply[42] << 8 | reply[43];
                    return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
