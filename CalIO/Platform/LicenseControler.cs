using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using CalAppPlatform;

namespace CalAppPlatform
{
    /// <summary>
    /// The devices licences are bound to (this machine) and the connection to the licence server,
    /// whose address is the CALUI_LICENSE_SERVER environment setting.
    /// </summary>
    public class LicenseControler
    {
        public LicenseControler(string serverAddress)
        {
            ServerAddress = serverAddress;
            LicenseDevices = new List<string> { Environment.MachineName };
        }

        /// <summary>
        /// The IDs of the devices that hold licences.
        /// </summary>
        public List<string> LicenseDevices { get; private set; }

        /// <summary>
        /// The licence server's base address; null or empty when none is set.
        /// </summary>
        public string ServerAddress { get; private set; }

        /// <summary>
        /// The address of one of the server's operations, or null when no server is set.
        /// </summary>
        public Uri GetOperationUri(string operation)
        {
            return string.IsNullOrEmpty(ServerAddress) ? null : new Uri(new Uri(ServerAddress), operation);
        }

        /// <summary>
        /// Posts a form to a server operation and returns the server's answer. A refusal or an
        /// unreachable server throws WebException; no server set throws InvalidOperationException.
        /// </summary>
        public string SendRequest(string operation, NameValueCollection fields)
        {
            Uri address = GetOperationUri(operation);
            if (address == null)
            {
                throw new InvalidOperationException("No licence server is set (CALUI_LICENSE_SERVER).");
            }
            using (var client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(address, fields));
            }
        }
    }
}

namespace Cal.CalIO
{
    public partial class Bootstrapper
    {
        private LicenseControler licenseControler;

        /// <summary>
        /// The licence devices and server of the running program.
        /// </summary>
        public LicenseControler LicenseControler
        {
            get
            {
                return licenseControler ?? (licenseControler = new LicenseControler(Environment.GetEnvironmentVariable("CALUI_LICENSE_SERVER")));
            }
        }
    }
}
