using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cal.CalIO;

namespace Cal.CalDB
{
    /// <summary>
    /// Finds the installed calibration database: the first class implementing ICalDB_Source, with
    /// a constructor taking the database folder, in the program's "*CalDB*.dll" assemblies.
    /// </summary>
    public static class CalDB_Finder
    {
        /// <summary>
        /// The database folder: the loader file's "CalDB" folder, else "CalDB" in the user's data
        /// folder.
        /// </summary>
        public static string Folder(ConfigurationManager config)
        {
            return config.LoaderPaths.GetPath("CalDB") ?? Path.Combine(config.UsersFileInfo.UserDataDirPath, "CalDB");
        }

        public static ICalDB_Source Open(string folder)
        {
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*CalDB*.dll"))
            {
                Type type = Assembly.Load(AssemblyName.GetAssemblyName(file)).GetTypes().FirstOrDefault(t =>
                    typeof(ICalDB_Source).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(string) }) != null);
                if (type != null)
                {
                    return (ICalDB_Source)Activator.CreateInstance(type, folder);
                }
            }
            return null;
        }
    }
}
