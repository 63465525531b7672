/*
 * Starts a local Host on a free loopback port with a temporary folder, and points an evaluation
 * ApplicationLicensing at the host's license/ path. Each licensing fact then checks that the call
 * is refused and that the evaluation permissions stay in force. The version and error-report facts
 * use the same host: they either write the file it serves into the folder or read back the report
 * it stores there. Facts that swap static hooks (Util.navBrandInfo,
 * UI_IUserInteraction.Interaction) restore them in finally blocks. Dispose runs after every fact,
 * stopping the host and deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml.XPath;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using CalUI.CalBugs;
using LocalServers;
using Xunit;

namespace CalUI.Tests
{
    /// <summary>
    /// Every licence path against the refusing licence-server stand-in, the evaluation
    /// permissions, preferences kept through the settings file, the online version check and
    /// error reports against their stand-ins.
    /// </summary>
    [Collection("Simulated devices")]
    public class LicensingTests : IDisposable
    {
        private readonly Host server;
        private readonly string prefix;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string serverAddress;
        private readonly ApplicationLicensing licensing;

        public LicensingTests()
        {
            // Binding to port 0 makes the OS choose a free port. The listener is stopped again so
            // that Host can bind the same port under the HTTP prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            prefix = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Directory.CreateDirectory(folder);
            server = new Host(prefix, folder);
            serverAddress = prefix + "license/";
            licensing = NewLicensing(serverAddress);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        private static ApplicationLicensing NewLicensing(string address)
        {
            // Evaluation(1) matches the single licensed meter key, 1, that the evaluation fact
            // expects.
            return new ApplicationLicensing(new LicenseControler(address), LicensePermissions.Evaluation(1));
        }

        [Fact]
        public void OnlineActivationIsRefused()
        {
            // A refused activation must leave everything as before: evaluation permissions, a base
            // licence of 0, no stored licences, and LicNotInCatFile false.
            Assert.False(licensing.AddLicense(1234, "secret"));
            Assert.False(licensing.LicNotInCatFile);
            Assert.True(licensing.CurrentPermissions.IsEval);
            Assert.Equal(0, licensing.CurrentBaseLicense.Value);
            Assert.Empty(licensing.Licenses);
        }

        [Fact]
        public void ActivationWithoutServerSettingIsRefused()
        {
            // With a null server address there is nowhere to activate, and the call must return
            // false instead of throwing.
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
                // The client display connects in the Unlicensed state. A client licence cannot be
                // added, it cannot be licensed for the display, and the pool stays empty.
                Assert.Equal(HardwareConnectionStatus.Unlicensed, client.Status);
                Assert.False(licensing.AddClientLicense("pool@example"));
                Assert.False(licensing.ClientLicenses.DoClientLicensing(client.Display));
                Assert.Equal(0, licensing.ClientLicenses.AvailableLics);
                Assert.Empty(licensing.ClientLicenses.IssuedLicenses);
            }
            finally
            {
                // The client display is removed in finally, so later tests never see a leftover
                // connection.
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
            // The password argument contains HTML-special characters: a<b&"c must appear as
            // a&lt;b&amp;&quot;c in the form. The form posts to the server's activate path,
            // together with the licence number and the machine name.
            string html = licensing.GenerateLicenseRequesHtml(1234, "a<b&\"c");

            Assert.Contains("action=\"" + serverAddress + "activate\"", html);
            Assert.Contains("name=\"license\" value=\"1234\"", html);
            Assert.Contains("value=\"a&lt;b&amp;&quot;c\"", html);
            Assert.Contains("name=\"device\" value=\"" + Environment.MachineName + "\"", html);
        }

        [Fact]
        public void EvaluationPermitsOnlyTheSimulatedMeter()
        {
            LicensePermissions permissions = licensing.CurrentPermissions;

            Assert.True(permissions.IsEval);
            // Evaluation allows only meter key 1 and no sources, displays, gammas or gamuts. All
            // the feature flags checked here are off.
            Assert.Equal(new[] { 1 }, permissions.Meters.LicensedMeters.Keys);
            Assert.Empty(permissions.Sources.LicensedSources);
            Assert.Empty(permissions.Displays.LicensedDisplays);
            Assert.Empty(permissions.Gammas.LicensedGammas);
            Assert.Empty(permissions.Gamuts.LicensedGamuts);
            Assert.False(permissions.Features.IsDeveloperLicense);
            Assert.False(permissions.Features.UserGamuts);
            Assert.False(permissions.DB_Features.IsVisibleClient);
        }

        [Fact]
        public void PreferencesSaveAndLoadThroughAppSettings()
        {
            // A unique temporary file keeps this round trip apart from other runs, and the finally
            // block deletes it even if an assertion fails.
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
                // SU_Reconnect_Meter was never set, so it must load as true. The default SPD
                // conversion must load as the CIE 1931 observer.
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

        [Fact]
        public void VersionCheckComparesWithTheOnlineVersion()
        {
            // The host serves files from the folder, so this file is reachable at the prefix plus
            // version.xml. The brand info swapped in below points the check at that address under
            // the CalUI key.
            File.WriteAllText(Path.Combine(folder, "version.xml"), "<VersionRoot><Items><Item Key=\"calui\" Version=\"2.1.0.0\" VersionInformation=\"http://localhost/news\"/></Items></VersionRoot>");
            XPathNavigator previous = Util.navBrandInfo;
            Util.navBrandInfo = new XPathDocument(new StringReader("<BrandInfo ProductKey=\"CalUI\" VersionURL=\"" + prefix + "version.xml\"/>")).CreateNavigator();
            try
            {
                bool parsed;
                Version latest;
                string infoURL;

                Assert.True(VersionCheck.IsVersionOutdated(new Version(2, 0, 9, 9), out parsed, out latest, out infoURL));
                Assert.True(parsed);
                Assert.Equal(new Version(2, 1, 0, 0), latest);
                Assert.Equal("http://localhost/news", infoURL);
                Assert.False(VersionCheck.IsVersionOutdated(new Version(2, 1, 0, 0), out parsed, out latest, out infoURL));
                Assert.True(parsed);
            }
            finally
            {
                Util.navBrandInfo = previous;
            }
        }

        [Fact]
        public void VersionFileWithoutTheProductIsReported()
        {
            // The version file has no entry for the CalUI key. The check must return false with
            // parsed false and show exactly one message containing that text key.
            File.WriteAllText(Path.Combine(folder, "version.xml"), "<VersionRoot><Items><Item Key=\"Other\" Version=\"9.0.0.0\" VersionInformation=\"x\"/></Items></VersionRoot>");
            XPathNavigator previous = Util.navBrandInfo;
            IUserInteraction previousInteraction = UI_IUserInteraction.Interaction;
            var interaction = new StartTests.RecordingInteraction();
            Util.navBrandInfo = new XPathDocument(new StringReader("<BrandInfo ProductKey=\"CalUI\" VersionURL=\"" + prefix + "version.xml\"/>")).CreateNavigator();
            UI_IUserInteraction.Interaction = interaction;
            try
            {
                bool parsed;
                Version latest;
                string infoURL;

                Assert.False(VersionCheck.IsVersionOutdated(new Version(1, 0), out parsed, out latest, out infoURL));
                Assert.False(parsed);
                Assert.Contains("NO_PRODUCT_UPGRADE_AVAILABLE", interaction.Messages.Single());
            }
            finally
            {
                Util.navBrandInfo = previous;
                UI_IUserInteraction.Interaction = previousInteraction;
            }
        }

        [Fact]
        public void ErrorReportReachesTheService()
        {
            // The SOAP call goes to the host's ErrorReporting path. The host stores exactly one
            // file, containing the second argument, a newline, then the first argument.
            var client = new ErrorReportingSoapClient(new BasicHttpBinding(), new EndpointAddress(prefix + "ErrorReporting"));
            client.TakeErrorReport("System.Exception: broken", "CalUI 1.0: broken");
            client.Close();

            string report = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "ErrorReports")).Single());
            Assert.Equal("CalUI 1.0: broken" + Environment.NewLine + "System.Exception: broken", report);
        }

        [Fact]
        public void PreferencesShowTheIlluminantAsTheObserverSeesIt()
        {
            double x, y;
            // D65 seen through the CIE 1931 observer must round to the standard chromaticity
            // 0.3127, 0.3290 at four decimals.
            Formulas.Illuminant_To_xy(Formulas.GetColorMatchingFunction(ColorMatchingFunction.CIE1931StdObserver), Illuminants.GetIlluminant(IlluminatTypes.D65), out x, out y);

            Assert.Equal(0.3127, x, 4);
            Assert.Equal(0.3290, y, 4);
        }

        [Fact]
        public void ChildOptionsAreACopyTheJobMayChange()
        {
            new TestAppContext();
            var options = new ColorspaceOptions { LumaUnits = LumaUnits.ftL };
            CalLevels[] levels = options.AvailableGrayscaleLevels.ToArray();
            options.SelectedGrayscaleLevels = levels[1];
            BaseOptions[] grayscale = { BaseOptions.SelectedGrayscaleLevelsProp };

            // Both child options share the parent's grayscale property. The child whose final
            // array also names it keeps the parent's selection (levels[1]), while the child with
            // an empty final array starts from levels[0] but still inherits ftL.
            ColorspaceOptions copy = options.GetChildOptions("test", grayscale, grayscale);
            ColorspaceOptions own = options.GetChildOptions("test", grayscale, new BaseOptions[0]);

            Assert.Same(levels[1].LevelFamily, copy.SelectedGrayscaleLevels.LevelFamily);
            Assert.Same(levels[0].LevelFamily, own.SelectedGrayscaleLevels.LevelFamily);
            Assert.Equal(LumaUnits.ftL, own.LumaUnits);
            // Changing the copy's selection must leave the parent on levels[1], so children do not
            // write back to their parent.
            copy.SelectedGrayscaleLevels = levels[0];
            Assert.Same(levels[1].LevelFamily, options.SelectedGrayscaleLevels.LevelFamily);
        }
    }
}
