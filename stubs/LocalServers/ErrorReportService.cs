// Stands in for the error-report web service (contract CalBugs.ErrorReportingSoap, SOAP 1.1):
// keeps each report it receives as a text file and answers TakeErrorReportResponse.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LocalServers
{
    public static class ErrorReportService
    {
        /// <summary>
        /// Saves the subject and error text of a TakeErrorReport envelope in the folder and
        /// returns the response envelope.
        /// </summary>
        public static string Answer(string envelope, string folder)
        {
            XDocument request = XDocument.Parse(envelope);
            Func<string, string> field = name => request.Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllText(file, field("subject") + Environment.NewLine + field("errorInfo"));
            Console.WriteLine("Error report saved: " + file);
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + "<TakeErrorReportResponse xmlns=\"https://errorreports.example/WebServices\"/></s:Body></s:Envelope>";
        }
    }
}
