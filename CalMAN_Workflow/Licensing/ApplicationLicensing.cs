using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Cal.CalIO;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The licences the program holds, what they permit, and their activation through the licence
    /// server. A licence is the server's signed answer; no key to check a signature with may be
    /// made, so no answer is ever installed and the program runs as an evaluation.
    /// </summary>
    public partial class ApplicationLicensing
    {
        private readonly LicensePermissions evaluation;
        private readonly License evaluationLicense;

        public ApplicationLicensing(LicenseControler controler, LicensePermissions evaluation)
        {
            Controler = controler;
            this.evaluation = evaluation;
            evaluationLicense = new License(0, Localizer.LOC("EVALUATION"), null);
            Licenses = new List<License>();
            ClientLicenses = new ClientLicensing(this);
        }

        public LicenseControler Controler { get; private set; }

        /// <summary>
        /// The licences installed.
        /// </summary>
        public List<License> Licenses { get; private set; }

        /// <summary>
        /// The licence the program runs under: the first installed, else the evaluation.
        /// </summary>
        public License CurrentBaseLicense
        {
            get { return Licenses.FirstOrDefault() ?? evaluationLicense; }
        }

        /// <summary>
        /// What the licences held permit; with none, the evaluation permissions.
        /// </summary>
        public LicensePermissions CurrentPermissions
        {
            get { return evaluation; }
        }

        public ClientLicensing ClientLicenses { get; private set; }

        /// <summary>
        /// The last licence installed is missing from the licence catalogue. False while no licence
        /// can be installed.
        /// </summary>
        public bool LicNotInCatFile
        {
            get { return false; }
        }

        /// <summary>
        /// Activates a licence ID online for this machine. False when the server refuses.
        /// </summary>
        public bool AddLicense(int licenseID, string password)
        {
            return Request("activate", ActivationFields(licenseID, password));
        }

        /// <summary>
        /// Asks the server for the current licences of the devices (online), or re-reads those
        /// installed. True when any licence was found.
        /// </summary>
        public bool RefreshLicenses(List<string> devices, bool online)
        {
            bool found = false;
            if (online)
            {
                foreach (string device in devices)
                {
                    found |= Request("refresh", RequestFields(device));
                }
            }
            return found || Licenses.Count > 0;
        }

        /// <summary>
        /// Removes every licence from the devices; online, the server is told to release them too.
        /// </summary>
        public void ClearAllLicenses(List<string> devices, bool online)
        {
            if (online)
            {
                foreach (string device in devices)
                {
                    Send("release", RequestFields(device));
                }
            }
            Licenses.Clear();
        }

        /// <summary>
        /// Adds a pool of client licences by its ID. False when the server refuses.
        /// </summary>
        public bool AddClientLicense(string clientLicenseID)
        {
            var fields = RequestFields();
            fields["client"] = clientLicenseID;
            return Request("client", fields);
        }

        /// <summary>
        /// Installs the licences of a server answer (online, or a response file brought from
        /// another computer). Refused: the answer's signature cannot be checked without the
        /// server's key.
        /// </summary>
        public bool ManualActivationFromResponse(string response)
        {
            AppLogger.LogMessage(LoggingCategory.Internals, "Licence response refused: its signature cannot be verified.");
            return false;
        }

        /// <summary>
        /// An HTML page that posts an activation request for this machine to the licence server,
        /// for a computer that is online; the server's answer is then loaded as a response file.
        /// </summary>
        public string GenerateLicenseRequesHtml(int licenseID, string password)
        {
            Uri action = Controler.GetOperationUri("activate");
            var fields = ActivationFields(licenseID, password);
            string inputs = string.Concat(fields.AllKeys.Select(key => string.Format("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>",
                key, WebUtility.HtmlEncode(fields[key]))));
            return string.Format("<html><body><form method=\"post\" action=\"{0}\">{1}<input type=\"submit\"/></form></body></html>",
                action == null ? string.Empty : WebUtility.HtmlEncode(action.AbsoluteUri), inputs);
        }

        /// <summary>
        /// The fields every request carries: the device the licence is for (this machine by default).
        /// </summary>
        internal NameValueCollection RequestFields(string device = null)
        {
            return new NameValueCollection { { "device", device ?? Controler.LicenseDevices.First() } };
        }

        private NameValueCollection ActivationFields(int licenseID, string password)
        {
            var fields = RequestFields();
            fields["license"] = licenseID.ToString();
            fields["password"] = password;
            return fields;
        }

        /// <summary>
        /// Sends a request to the licence server and installs its answer. False when the server
        /// refuses or cannot be reached, or the answer is refused.
        /// </summary>
        internal bool Request(string operation, NameValueCollection fields)
        {
            string answer = Send(operation, fields);
            return answer != null && ManualActivationFromResponse(answer);
        }

        private string Send(string operation, NameValueCollection fields)
        {
            try
            {
                return Controler.SendRequest(operation, fields);
            }
            catch (Exception ex)
            {
                AppLogger.LogMessage(LoggingCategory.Internals, "Licence server refused " + operation + ": " + ex.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// A licence: its product value, the name shown and the workflow opened on first run.
    /// </summary>
    public class License
    {
        public License(int value, string displayString, string introWorkflow)
        {
            Value = value;
            DisplayString = displayString;
            IntroWorkflow = introWorkflow;
        }

        public int Value { get; private set; }
        public string DisplayString { get; private set; }
        public string IntroWorkflow { get; private set; }
    }

    /// <summary>
    /// Licences for client displays, issued from a pool the server grants.
    /// </summary>
    public class ClientLicensing
    {
        private readonly ApplicationLicensing licensing;

        public ClientLicensing(ApplicationLicensing licensing)
        {
            this.licensing = licensing;
            IssuedLicenses = new List<IssuedClientLicense>();
        }

        /// <summary>
        /// The clients licensed so far.
        /// </summary>
        public List<IssuedClientLicense> IssuedLicenses { get; private set; }

        /// <summary>
        /// Client licences left in the pool.
        /// </summary>
        public int AvailableLics { get; private set; }

        /// <summary>
        /// Asks the server to license a client display by its serial number. False when it refuses.
        /// </summary>
        public bool DoClientLicensing(CalDisplay display)
        {
            var fields = licensing.RequestFields();
            fields["serial"] = display.ClientSerialNumber;
            return licensing.Request("authorize", fields);
        }
    }

    /// <summary>
    /// A client licence issued to one client display.
    /// </summary>
    public class IssuedClientLicense
    {
        public string ClientSerialNumber { get; set; }
    }

    /// <summary>
    /// The prompt shown when an unlicensed client display connects.
    /// </summary>
    public interface IClientLicenseWindow
    {
        void Show();
    }
}
