// Simulated stand-in for a network client (a player app with pattern and display control) on
// this machine: its source and display drive the simulated screen and panel, and it answers
// discovery surveys on loopback, on the port of the CALUI_DISCOVERY_PORT setting (default 3529).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CalAppPlatform;
using Cal.CalIO;

namespace Cal.SimulatedDevices
{
    /// <summary>
    /// Answers a survey "SURVEY service" for service 0 or the client's port with
    /// "CLIENT deviceType port name".
    /// </summary>
    public static class SimulatedClient
    {
        internal const int DeviceTypeID = 26;
        /// <summary>Read by the definitions, so the default listener starts with the driver search.</summary>
        internal static readonly int ServicePort = 5400;
        private static readonly IDisposable defaultListener = StartDefault();

        /// <summary>Answers surveys sent to the port on loopback until disposed.</summary>
        public static IDisposable Listen(int port)
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            new Thread(() => Answer(udp)) { IsBackground = true, Name = "SimulatedClient" }.Start();
            return udp;
        }

        /// <summary>The client is reached at a loopback address.</summary>
        internal static bool Answers(string ip)
        {
            IPAddress address;
            return IPAddress.TryParse(ip, out address) && IPAddress.IsLoopback(address);
        }

        private static IDisposable StartDefault()
        {
            int port;
            try
            {
                return Listen(int.TryParse(Environment.GetEnvironmentVariable("CALUI_DISCOVERY_PORT"), out port) ? port : 3529);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        private static void Answer(UdpClient udp)
        {
            byte[] reply = Encoding.UTF8.GetBytes("CLIENT " + DeviceTypeID + " " + ServicePort + " Simulated Network Client");
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    string[] request = Encoding.UTF8.GetString(udp.Receive(ref from)).Split(' ');
                    int service;
                    if (request.Length == 2 && request[0] == "SURVEY" && int.TryParse(request[1], out service) && (service == 0 || service == ServicePort))
                        udp.Send(reply, reply.Length, from);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }
    }

    /// <summary>The client's pattern source; it connects at a discovered address of this machine.</summary>
    public class SimulatedClientSource : SimulatedSource
    {
        public override SourceDeviceInfo Definition
        {
            get
            {
                SourceDeviceInfo info = base.Definition;
                info.Key = "SIMULATED_CLIENT_SOURCE";
                info.Value = info.DeviceTypeID = SimulatedClient.DeviceTypeID;
                info.Model = "Network Client";
                info.Socket = info.SupportsCalmanDiscovery = true;
                info.SocketPort = SimulatedClient.ServicePort;
                info.NetConfig = new SourceNetConfig { DeviceName = "Simulated Network Client", FQDN = "simclient.local" };
                return info;
            }
        }

        public override bool Open(SourceInitObject init)
        {
            return SimulatedClient.Answers(init.IP);
        }
    }

    /// <summary>The client's display control.</summary>
    public class SimulatedClientDisplay : SimulatedDisplay
    {
        public override DisplayDeviceInfo Definition
        {
            get
            {
                DisplayDeviceInfo info = base.Definition;
                info.Key = "SIMULATED_CLIENT_DISPLAY";
                info.Value = 38;
                info.Model = "Network Client Display";
                info.Socket = info.SupportsCalmanDiscovery = true;
                info.SocketPort = SimulatedClient.ServicePort;
                return info;
            }
        }

        public override bool Open(DisplayInitObject init)
        {
            return SimulatedClient.Answers(init.IP);
        }
    }
}
