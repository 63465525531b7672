using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UDP_Discovery
{
    /// <summary>
    /// A network client that answered a survey: its device type, the port of its service, its address.
    /// </summary>
    public class DiscoveredClient
    {
        public int ID { get; set; }
        public int Port { get; set; }
        public string Address { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name + " (" + Address + ")";
        }
    }

    /// <summary>
    /// Finds network clients. A survey "SURVEY service" goes from the response port to the survey
    /// port of a host, and each client there offering the service (any service for 0) answers
    /// "CLIENT deviceType port name" to the response port. StartSurvey asks the host of the
    /// CALUI_DISCOVERY_ADDRESS setting, this machine by default; CALUI_DISCOVERY_PORT sets the survey port.
    /// </summary>
    public class Surveyor : IDisposable
    {
        private readonly UdpClient udp = new UdpClient();
        private readonly int surveyPort;
        private readonly ManualResetEvent answered = new ManualResetEvent(false);

        public Surveyor(int surveyPort, int responsePort)
        {
            int port;
            this.surveyPort = int.TryParse(Environment.GetEnvironmentVariable("CALUI_DISCOVERY_PORT"), out port) ? port : surveyPort;
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, responsePort));
            udp.EnableBroadcast = true;
            ClientsFound = new ObservableCollection<DiscoveredClient>();
            new Thread(Receive) { IsBackground = true, Name = "Surveyor" }.Start();
        }

        /// <summary>The service looked for: the socket port of the client's device; 0 for any.</summary>
        public int ClientServiceID { get; set; }

        /// <summary>The clients that answered the last survey. Changed on the survey's thread, under a lock on itself.</summary>
        public ObservableCollection<DiscoveredClient> ClientsFound { get; private set; }

        /// <summary>Surveys the survey address; the answers arrive in ClientsFound.</summary>
        public void StartSurvey()
        {
            string address = Environment.GetEnvironmentVariable("CALUI_DISCOVERY_ADDRESS");
            Survey(string.IsNullOrEmpty(address) ? IPAddress.Loopback.ToString() : address);
        }

        /// <summary>Surveys one host (name or address); true when a client answers within the time.</summary>
        public bool FindDevices(string host, int milliseconds)
        {
            return Survey(host) && answered.WaitOne(milliseconds);
        }

        public void Dispose()
        {
            udp.Close();
        }

        private bool Survey(string host)
        {
            lock (ClientsFound)
                ClientsFound.Clear();
            answered.Reset();
            byte[] request = Encoding.UTF8.GetBytes("SURVEY " + ClientServiceID);
            try
            {
                IPAddress address;
                if (!IPAddress.TryParse(host, out address))
                    address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
                udp.Send(request, request.Length, new IPEndPoint(address, surveyPort));
                return true;
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException || e is ArgumentException)
            {
                // An unknown or unreachable host has no client to answer.
                return false;
            }
        }

        private void Receive()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                string[] reply;
                try
                {
                    reply = Encoding.UTF8.GetString(udp.Receive(ref from)).Split(new[] { ' ' }, 4);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // Windows reports a survey that reached no listener on the next receive.
                    continue;
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                int id, port;
                if (reply.Length < 3 || reply[0] != "CLIENT" || !int.TryParse(reply[1], out id) || !int.TryParse(reply[2], out port))
                    continue;
                var client = new DiscoveredClient { ID = id, Port = port, Address = from.Address.ToString(), Name = reply.Length > 3 ? reply[3] : from.Address.ToString() };
                lock (ClientsFound)
                {
                    if (!ClientsFound.Any(c => c.Address == client.Address && c.Port == client.Port))
                        ClientsFound.Add(client);
                }
                answered.Set();
            }
        }
    }
}
