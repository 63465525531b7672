/*
 * Tests source discovery and connection with simulated devices: a UDP survey on loopback against a
 * simulated client, the wrapper that ties a source description to a hardware response, and the
 * source settings view model. The class belongs to the "Simulated devices" collection, so xUnit
 * does not run it in parallel with other classes in that collection.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Cal.CalIO;
using Cal.SimulatedDevices;
using CalMAN_Workflow;
using UDP_Discovery;
using Xunit;

namespace CalUI.Tests
{
    [Collection("Simulated devices")]
    public class SourceTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick a free loopback port. The method reads that port
        /// number and then releases the socket by disposing it.
        /// </summary>
        private static int FreeUdpPort()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }

        private static SourceDeviceInfo Source(int id)
        {
            // Single throws unless exactly one supported source has this ID.
            return DeviceDrivers.SupportedSources.Values.Single(s => s.Value == id);
        }

        [Fact]
        public void SurveyOnLoopbackFindsTheClientOfferingTheService()
        {
            int surveyPort = FreeUdpPort();
            SourceDeviceInfo client = Source(26);
            using (SimulatedClient.Listen(surveyPort))
            using (var surveyor = new Surveyor(surveyPort, FreeUdpPort()) { ClientServiceID = client.SocketPort })
            {
                Assert.True(surveyor.FindDevices("127.0.0.1", 5000));
                DiscoveredClient found = surveyor.ClientsFound.Single();
                Assert.Equal(client.DeviceTypeID, found.ID);
                Assert.Equal(client.SocketPort, found.Port);
                Assert.Equal("127.0.0.1", found.Address);

                // When no client offers the service ID, or the host cannot be resolved,
                // FindDevices returns false. The found list is empty after such a survey.
                surveyor.ClientServiceID = client.SocketPort + 1;
                Assert.False(surveyor.FindDevices("127.0.0.1", 300));
                Assert.Empty(surveyor.ClientsFound);
                Assert.False(surveyor.FindDevices("no-such-host.invalid", 300));
            }
        }

        [Fact]
        public void WrapperKeepsOneConnectionMethodAndOnlyItsOwnDevicesResponse()
        {
            var manager = new ContextManager();
            // The network client source offers only the socket connection, so the wrapper selects
            // socket and no other method.
            var network = new SourceInitObjectWrapper(new SourceInitObject("SIMULATED_CLIENT_SOURCE", 1, Source(26)), 3);
            Assert.Equal(new[] { ConnectionMethod.Socket }, network.AvailableConnectionMethods);
            Assert.True(network.Socket && !network.COMM && !network.IR && !network.SourceInit.EXE);

            var simulated = new SourceInitObjectWrapper(new SourceInitObject("SIMULATED_SOURCE", 1, Source(61)), 3);
            SourceHardwareResponse response = manager.AddSource(simulated.SourceInit);
            // A response made for a different source is refused and the property stays null. Only
            // the simulated wrapper whose SourceInit produced the response accepts it.
            network.CurrentHardwareResponse = response;
            Assert.Null(network.CurrentHardwareResponse);
            simulated.CurrentHardwareResponse = response;
            Assert.True(simulated.IsHardwareConnected && simulated.SyncReady);
            // Delay is kept in step both ways: setting it on the wrapper changes the response, and
            // setting it on the response changes the wrapper.
            simulated.Delay = 0.25;
            Assert.Equal(0.25, response.Delay);
            response.Delay = 0.06;
            Assert.Equal(0.06, simulated.Delay);
        }

        [Fact]
        public void SettingsListOnlyLicensedSourcesAndDisconnectTheCurrentOne()
        {
            var app = new TestAppContext().LicenseSimulatedSourceAndDisplay();
            app.StartNewWorkFlow("Calibration");
            var window = new TextWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);
            SourceHardwareResponse response = app.TheContextManager.AddSource(new SourceInitObject("SIMULATED_SOURCE", 1, Source(61)));
            app.TheContextManager.SourceResponse = response;

            var vm = new SourceSettingsVM(new ChildWindowBaseVM(window));

            // Source 26 appears among all supported sources, but only the simulated source is
            // licensed, so LicensedSources holds ID 61 alone.
            Assert.Contains(SourceInitObjectWrapper.SupportedSources, s => s.SourceID == 26);
            Assert.Equal(61, vm.LicensedSources.Single().SourceID);
            Assert.True(vm.SelectedDeviceInfo.IsHardwareConnected);
            // Disconnecting the current source sets its status to Disconnected, empties the
            // connected list, and leaves the wrapper reporting no hardware.
            vm.DisconnectCurrent();
            Assert.Equal(HardwareConnectionStatus.Disconnected, response.Status);
            Assert.Empty(app.TheContextManager.ConnectedSourceResponses);
            Assert.False(vm.SelectedDeviceInfo.IsHardwareConnected);
        }
    }
}
