// Stands in for the licence server, which can't be had: it refuses every request (activate,
// refresh, release, client, authorize), so nothing is ever licensed.
using System;

namespace LocalServers
{
    public static class LicenseServer
    {
        /// <summary>
        /// The HTTP status and text of the answer to an operation: always 403, licence not found.
        /// </summary>
        public static int Answer(string operation, out string reply)
        {
            Console.WriteLine("Licence server: refused " + operation);
            reply = "LICENSE_NOT_FOUND";
            return 403;
        }
    }
}
