using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using LocalServers;
using Xunit;

namespace CalUI.Tests
{
    /// <summary>
    /// Every licence path against the refusing licence-server stand-in, the evaluation
    /// permissions, and preferences kept through the settings file.
    /// </summary>
    [Collection("Simulated devices")]
    public class LicensingTests : IDisposable
    {
        private readonly Host server;
        private readonly string serverAddress;
        private readonly ApplicationLicensing licensing;

        public LicensingTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server = new Host(prefix, Path.GetTempPath());
            serverAddress = prefix + "license/";
            licensing = NewLicensing(serverAddress);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private static ApplicationLicensing NewLicensing(string address)
        {
            return new ApplicationLicensing(new LicenseControler(address), LicensePermissions.Evaluation(1, 2, "SimSource", 3, "SimDisplay"));
        }

        [Fact]
        public void OnlineActivationIsRefused()
        {
            Assert.False(licensing.AddLicense(1234, "secret"));
            Assert.False(licensing.LicNotInCatFile);
            Assert.True(licensing.CurrentPermissions.IsEval);
            Assert.Equal(0, licensing.CurrentBaseLicense.Value);
            Assert.Empty(licensing.Licenses);
        }

        [Fact]
        public void ActivationWithoutServerSettingIsRefused()
        {
            Assert.False(NewLicensing(null).AddLicense(1234, "secret"));
        }

        [Fact]
        public void RefreshIsRefused()
        {
            Assert.False(licensing.RefreshLicenses(licensing.Controler.LicenseDevices, true));
        }

        [Fact]
        public void ClientDisplayConnectsUnlicensedAndItsAuthorizationIsRefused()
        {
            var context = new TestAppContext();
            DisplayDeviceInfo info = DeviceDrivers.SupportedDisplays.Values.Single(d => d.SupportsCalmanDiscovery);
            DisplayHardwareResponse client = context.TheContextManager.AddDisplay(new DisplayInitObject(info.Key, 1, info) { IP = "127.0.0.1" });
            try
            {
                Assert.Equal(HardwareConnectionStatus.Unlicensed, client.Status);
                Assert.False(licensing.AddClientLicense("pool@example"));
                Assert.False(licensing.ClientLicenses.DoClientLicensing(client.Display));
                Assert.Equal(0, licensing.ClientLicenses.AvailableLics);
                Assert.Empty(licensing.ClientLicenses.IssuedLicenses);
            }
            finally
            {
                context.TheContextManager.RemoveDisplay(client);
            }
        }

        [Fact]
        public void OfflineResponseIsRefused()
        {
            Assert.False(licensing.ManualActivationFromResponse("<LicenseResponse><License Value=\"1\"/></LicenseResponse>"));
            Assert.True(licensing.CurrentPermissions.IsEval);
        }

        [Fact]
        public void OfflineRequestPostsToTheServer()
        {
            string html = licensing.GenerateLicenseRequesHtml(1234, "a<b&\"c");

            Assert.Contains("action=\"" + serverAddress + "activate\"", html);
            Assert.Contains("name=\"license\" value=\"1234\"", html);
            Assert.Contains("value=\"a&lt;b&amp;&quot;c\"", html);
            Assert.Contains("name=\"device\" value=\"" + Environment.MachineName + "\"", html);
        }

        [Fact]
        public void EvaluationPermitsOnlyTheSimulatedDevices()
        {
            LicensePermissions permissions = licensing.CurrentPermissions;

            Assert.True(permissions.IsEval);
            Assert.Equal(new[] { 1 }, permissions.Meters.LicensedMeters.Keys);
            Assert.Equal("SimSource", permissions.Sources.LicensedSources[2].Key);
            Assert.True(permissions.Sources.LicensedSources[2].Enabled);
            Assert.Equal("SimDisplay", permissions.Displays.LicensedDisplays[3].Key);
            Assert.Single(permissions.Sources.LicensedSources);
            Assert.Single(permissions.Displays.LicensedDisplays);
            Assert.Empty(permissions.Gammas.LicensedGammas);
            Assert.Empty(permissions.Gamuts.LicensedGamuts);
            Assert.False(permissions.Features.IsDeveloperLicense);
            Assert.False(permissions.Features.UserGamuts);
            Assert.False(permissions.DB_Features.IsVisibleClient);
        }

        [Fact]
        public void PreferencesSaveAndLoadThroughAppSettings()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var settings = AppSettings.Load(file);
                settings.UI_Preferences.SpecificWorkflowPath = @"C:\Workflows\Start.cwf";
                settings.UI_Preferences.SU_Reconnect_Source = false;
                settings.UI_Preferences.ExpandPatterns = true;
                settings.UI_Preferences.CurrentSaveImageType = Preferences.SaveImageTypeOptions.JPG;
                settings.Save();

                Preferences loaded = AppSettings.Load(file).UI_Preferences;

                Assert.Equal(@"C:\Workflows\Start.cwf", loaded.SpecificWorkflowPath);
                Assert.False(loaded.SU_Reconnect_Source);
                Assert.True(loaded.SU_Reconnect_Meter);
                Assert.True(loaded.ExpandPatterns);
                Assert.Equal(Preferences.SaveImageTypeOptions.JPG, loaded.CurrentSaveImageType);
                Assert.Equal(Cal.CalIO.ColorMatchingFunction.CIE1931StdObserver, loaded.UI_OptionsSource.SPD_ConversionMode);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
