// Stands in for the servers the program talks to that can't be had here: the licence server
// (LicenseServer.cs), the online version file (VersionServer.cs) and the error-report web service
// (ErrorReportService.cs), all on one HTTP listener on this machine.
// Usage: LocalServers [prefix], default http://localhost:8790/
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LocalServers
{
    /// <summary>
    /// Listens on a prefix and hands each request to the stand-in its path names.
    /// </summary>
    public class Host : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        /// <summary>
        /// Starts listening; folder holds version.xml and receives the ErrorReports folder.
        /// </summary>
        public Host(string prefix, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8790/";
            using (new Host(prefix, AppDomain.CurrentDomain.BaseDirectory))
            {
                Console.WriteLine("Serving on " + prefix + " (license/, version.xml, ErrorReporting); Enter stops.");
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string reply;
            if (path.Contains("/license/"))
            {
                context.Response.StatusCode = LicenseServer.Answer(path.Substring(path.LastIndexOf('/') + 1), out reply);
            }
            else if (path.EndsWith("/version.xml"))
            {
                reply = VersionServer.Answer(folder);
                context.Response.ContentType = "text/xml";
            }
            else if (path.EndsWith("/ErrorReporting"))
            {
                reply = ErrorReportService.Answer(body, Path.Combine(folder, "ErrorReports"));
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            else
            {
                context.Response.StatusCode = 404;
                reply = "Not found: " + path;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
