/*
 * Exercises meter handling against the simulated meter and a test network meter: removing a meter
 * in local scope, downloading a profile and reconnecting, a profile search with no meter, dark
 * calibration, and creating and keeping meter profiles. The constructor connects the simulated USB
 * meter and source globally and starts a Calibration workflow. NewChildContext adds a hardware
 * settings window to get the child context that the settings view models are built from.
 * ConnectSkewed connects SkewedMeter, whose readings differ from the simulated meter's by a fixed
 * 3×3 mix, so profiling can be checked against the simulated meter as the reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cal.CalIO;
using Cal.SimulatedDevices;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    /// <summary>
    /// Same collection as the other device tests, so these never run in parallel with them.
    /// </summary>
    [Collection("Simulated devices")]
    public class MeterTests
    {
        /// <summary>
        /// A network meter that answers only at this machine's address and reads the simulated
        /// screen through a colour error: a target for profiling.
        /// </summary>
        public class SkewedMeter : IMeterDriver
        {
            /// <summary>
            /// Dark calibration and raw readings come from an inner simulated meter.
            /// </summary>
            private readonly SimulatedMeter inner = new SimulatedMeter();

            public MeterDeviceInfo Definition
            {
                get
                {
                    // Value 90 is the type ID that ConnectSkewed looks for. The profile test uses
                    // the second mode (LED). A new definition object is built on each get.
                    return new MeterDeviceInfo { Key = "TEST_SKEWED", Value = 90, Manufacture = "Test", Model = "Skewed", SerialMask = 4, UsesIPAddress = true,
                        Modes = new[] { new MeterMode("Emissive"), new MeterMode("LED") } };
                }
            }

            public string CertificatePath { get { return null; } }
            public double[] Spectrum { get { return null; } }
            public string[] FindUSB() { return new string[0]; }
            public bool Open(MeterInitObject init) { return init.IpAddress == "127.0.0.1"; }
            public void DarkCalibrate() { inner.DarkCalibrate(); }
            public void Dispose() { }

            public double[] ReadXYZ()
            {
                double[] v = inner.ReadXYZ();
                // Each output is its own channel scaled (1.05, 0.97, 1.1) plus a small share of
                // another. For any non-negative X, Z reads at least 10% high, which the profiler
                // test needs to exceed 5%.
                return new[] { 1.05 * v[0] + 0.02 * v[1], 0.97 * v[1] + 0.01 * v[2], 0.01 * v[0] + 1.1 * v[2] };
            }
        }

        private readonly TestAppContext app = new TestAppContext();
        private readonly ContextManager manager;
        private readonly MeterHardwareResponse simulated;

        public MeterTests()
        {
            manager = app.TheContextManager;
            // Kept in a field so that tests can check that the global meter is left alone.
            simulated = manager.GetMetersUSB().Single();
            manager.MeterResponse = simulated;
            SourceDeviceInfo sourceInfo = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == TestAppContext.SimulatedDeviceID);
            manager.SourceResponse = manager.AddSource(new SourceInitObject(sourceInfo.Key, 1, sourceInfo));
            app.StartNewWorkFlow("Calibration");
        }

        private ChildWindowBaseVM NewChildContext()
        {
            var window = new HardwareSettingsWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);
            // The window is added to the first layout and its child context is returned for the
            // view models.
            return window.childContextForVMS;
        }

        private MeterHardwareResponse ConnectSkewed()
        {
            manager.GetMetersIpAddress(4, "127.0.0.1");
            // The address search connects the meter, which is then found among the connected
            // responses by its type ID 90.
            return manager.ConnectedMeterResponses.Single(m => m.XMLInit.MeterTypeID == 90);
        }

        private double[] ReadWhite(MeterHardwareResponse meter)
        {
            // Shows full 8-bit white before taking a single reading.
            manager.SourceResponse.Source.ShowPattern(new SourcePattern { RedLevel = 255, GreenLevel = 255, BlueLevel = 255, Is8Bit = true, CommandWindowSize = 10 });
            MeasureDataPoint p = meter.Meter.Read();
            return new[] { p.X, p.Y, p.Z };
        }

        [Fact]
        public void MeterSettings_InLocalScopeRemovesTheLocalMeterNotTheGlobalOne()
        {
            ChildWindowBaseVM child = NewChildContext();
            // A second simulated meter with another serial, set only on the child's context.
            MeterHardwareResponse local = manager.AddMeter(new MeterInitObject(simulated.XMLInit.MeterTypeID, "87654321", simulated.XMLInit.MeterDeviceInfo));
            ((CalContext)child.ChildCalContext).MeterResponse = local;
            var vm = new MeterSettingsVM(child);

            // With the local meter set, removal acts on it.
            vm.RemoverCurrentMeter();

            Assert.Equal(HardwareConnectionStatus.Disconnected, local.Status);
            Assert.Same(simulated, manager.MeterResponse);
            // The global meter stays the same object and stays connected.
            Assert.Equal(HardwareConnectionStatus.Connected, simulated.Status);
        }

        [Fact]
        public void MeterSettings_DownloadedEnhancedProfileComesWithTheReconnectedMeter()
        {
            string server = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(server);
            // A temporary folder stands in for the profile server. The profile's matrix has nine
            // values, and the last one is 1.5 instead of the identity's 1.
            File.WriteAllText(Path.Combine(server, "12345678f.xml"), "<MeterProfiles><Profile Name=\"Enhanced\" Mode=\"Emissive\" Matrix=\"1 0 0 0 1 0 0 0 1.5\"/></MeterProfiles>");
            // The trailing slash makes file names resolve inside the folder rather than replacing
            // its last segment.
            app.CurrentAppSettings.Connections = new List<Connection> { new Connection { Type = ConnectionTypes.Argyll, URI = new Uri(server + "/").AbsoluteUri } };
            var vm = new MeterSettingsVM(NewChildContext());

            vm.SearchForCalTable();

            // The search replaces the meter response asynchronously, so the test waits up to 5 s
            // for a response that differs from the simulated one.
            Assert.True(SpinWait.SpinUntil(() => vm.HardwareTarget.MeterResponse != null && vm.HardwareTarget.MeterResponse != simulated, 5000));
            MeterHardwareResponse reconnected = vm.HardwareTarget.MeterResponse;
            Assert.NotSame(simulated, reconnected);
            Assert.Equal(HardwareConnectionStatus.Connected, reconnected.Status);
            // The reconnected meter is also the global one and carries the downloaded profile.
            Assert.Same(reconnected, manager.MeterResponse);
            Assert.Equal(1.5, reconnected.Meter.Profiles.Single(p => p.Name == "Enhanced").Matrix[8]);
        }

        /// <summary>
        /// Keeps what is posted to it, to be run on the test thread as the UI dispatcher would.
        /// </summary>
        private class UiThreadContext : SynchronizationContext
        {
            /// <summary>
            /// A blocking collection lets the test wait for a posted callback with a timeout.
            /// </summary>
            public readonly System.Collections.Concurrent.BlockingCollection<Action> Posted = new System.Collections.Concurrent.BlockingCollection<Action>();
            /// <summary>
            /// Only Post is overridden: each callback is queued here instead of running.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { Posted.Add(() => d(state)); }
        }

        /// <summary>
        /// Starts a profile search as the UI thread does, then runs its completion on this thread.
        /// </summary>
        private static void SearchOnUiThread(Action search)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            var ui = new UiThreadContext();
            SynchronizationContext.SetSynchronizationContext(ui);
            try { search(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
            Action completed;
            // Takes the first callback posted within 5 s and runs it on the test thread, as a
            // dispatcher would.
            Assert.True(ui.Posted.TryTake(out completed, 5000));
            completed();
        }

        [Fact]
        public void MeterSettings_ProfileSearchWithNoMeterEndsWithoutThrowing()
        {
            app.CurrentAppSettings.Connections = new List<Connection> { new Connection { Type = ConnectionTypes.Argyll, URI = "http://localhost/profiles/" } };
            var vm = new MeterSettingsVM(NewChildContext());
            // The meter is removed first, so the search runs with no meter.
            vm.RemoverCurrentMeter();

            SearchOnUiThread(vm.SearchForCalTable);

            // Running the completion clears the checking flag.
            Assert.False(vm.IsCheckingForProfiles);
            Assert.Null(vm.HardwareTarget.MeterResponse);
        }

        [Fact]
        public void MeterSettings_ScopeChangeIsRaisedUnderThePropertyName()
        {
            var vm = new MeterSettingsVM(NewChildContext());
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            vm.contextscope = ContextScopes.Global;
            // The change is raised under the property's own lower-case name, contextscope.
            Assert.Contains("contextscope", raised);
        }

        [Fact]
        public void HardwareSettingsWindow_KeepsItsPanelKindAndGivesPanelsItsLayoutsData()
        {
            var window = new HardwareSettingsWindow();
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            layout.ChildWindows.Add(window);
            window.SubTypeProps.SelectedSubType = ChartSubType.LightControl;

            // The subtype is set and then round-tripped through the window's XML data.
            var restored = (HardwareSettingsWindow)window.GetXMLData().Restore();

            Assert.Equal(ChartSubType.LightControl, restored.SubTypeProps.SelectedSubType);
            Assert.Contains(window.SubTypeProps, window.PropertyList);
            // The panels' child context is the CalContext of the layout's selected history.
            Assert.Same(((DataHistory)layout.SelectedHistory).calContext, window.childContextForVMS.ChildCalContext);
        }

        [Fact]
        public void DarkCal_RemovesTheMetersZeroOffset()
        {
            var vm = new DarkCalVM(NewChildContext()) { contextscope = ContextScopes.Source };
            // Only the bit depth and window size are set on this pattern.
            manager.SourceResponse.Source.ShowPattern(new SourcePattern { Is8Bit = true, CommandWindowSize = 10 });
            Thread.Sleep(100);
            double before = simulated.Meter.Read().X;

            vm.Calibrate();

            Assert.True(SpinWait.SpinUntil(() => vm.NotCalibrating, 5000));
            // After calibration a reading falls by 0.005 (to 3 decimals), so that offset is gone.
            Assert.Equal(0.005, before - simulated.Meter.Read().X, 3);
        }

        [Fact]
        public void Profiler_SinglePassMakesTheTargetReadLikeTheReference()
        {
            MeterHardwareResponse skewed = ConnectSkewed();
            var vm = new MeterProfilerVM(app);
            vm.TargetContext.MeterResponse = skewed;
            vm.ReferenceContext.MeterResponse = simulated;
            double[] reference = ReadWhite(simulated);
            // Before profiling, the skewed meter's Z differs from the reference by more than 5%.
            Assert.True(Math.Abs(ReadWhite(skewed)[2] / reference[2] - 1) > 0.05);

            vm.SinglePassCreation();

            Assert.True(SpinWait.SpinUntil(() => vm.NotProfiling, 5000));
            // Profiling creates a new profile instead of changing the meter's first one.
            Assert.NotSame(skewed.Meter.Profiles[0], vm.CurrentProfile);
            double[] corrected = ReadWhite(skewed);
            // Each of X, Y and Z must match the reference to 2 decimals.
            for (int i = 0; i < 3; i++)
                Assert.Equal(1, corrected[i] / reference[i], 2);
        }

        [Fact]
        public void Profiler_KeepsTheDefaultProfileAndSavesTheOthers()
        {
            MeterHardwareResponse skewed = ConnectSkewed();
            var vm = new MeterProfilerVM(app);
            vm.TargetContext.MeterResponse = skewed;
            var modes = new List<MeterMode>();
            vm.ProfileModeChanged += (s, e) => modes.Add(e.NewMode);
            MeterMode led = skewed.Meter.Modes[1];

            // The default profile refuses a mode change, is not removed, and does not enter name
            // editing, so the meter still has one profile.
            Assert.False(vm.SetProfileMode(led));
            vm.RemoveProfile();
            vm.IsEditingName = true;
            Assert.False(vm.IsEditingName);
            Assert.Single(skewed.Meter.Profiles);

            vm.AddProfile();
            // The mode must be one of the meter's own mode objects; a new instance with the same
            // name is refused.
            Assert.False(vm.SetProfileMode(new MeterMode("LED")));
            Assert.True(vm.SetProfileMode(led));
            vm.IsEditingName = true;
            vm.CurrentProfile.Name = "Bench";
            // The rename happens between setting the editing flag on and off.
            vm.IsEditingName = false;
            Assert.Same(led, modes.Last());

            manager.RemoveMeter(skewed);
            // After removing and reconnecting, the added profile is read back with its name and
            // mode, so it was kept beyond the old response.
            MeterProfile restored = ConnectSkewed().Meter.Profiles.Last();
            Assert.Equal("Bench", restored.Name);
            Assert.Equal("LED", restored.ModeUsed.Name);
        }
    }
}
