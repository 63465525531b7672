// Stands in for the online version check's file (brand key VersionURL): serves version.xml from
// the stand-in's folder; edit it to announce another version.
using System.IO;

namespace LocalServers
{
    public static class VersionServer
    {
        public static string Answer(string folder)
        {
            return File.ReadAllText(Path.Combine(folder, "version.xml"));
        }
    }
}
