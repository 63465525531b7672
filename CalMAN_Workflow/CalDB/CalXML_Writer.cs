using System.IO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Reads and writes the program's XML files.
    /// </summary>
    public static partial class CalXML_Writer
    {
        /// <summary>
        /// The XML text of a file.
        /// </summary>
        public static string GetXmlString(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
