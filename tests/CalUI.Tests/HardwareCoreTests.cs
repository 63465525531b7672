/*
 * Runs the meter, source and display drivers end to end in one ContextManager. The constructor
 * takes the single USB meter, adds the source and display drivers with value 61, makes all three
 * current and initialises the display and the meter. ReadY shows an 8-bit pattern on the source
 * and returns the meter's Y, and most facts compare such readings as ratios. The other facts cover
 * the IOManager queue, with its IO events and cancellation, the EDID contents, the route from the
 * settings to a workflow's reads, and meter removal. Some facts change display controls and call
 * InitDisplay afterwards to restore them.
 */
using System;
using System.Linq;
using System.Threading;
using Cal.CalIO;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    [Collection("Simulated devices")]
    public class HardwareCoreTests
    {
        /// <summary>
        /// A minimal concrete pattern: every instance is 8-bit with CommandWindowSize 10, and only
        /// the three levels vary.
        /// </summary>
        private class Pattern : SourcePattern
        {
            public Pattern(int red, int green, int blue)
            {
                RedLevel = red;
                GreenLevel = green;
                BlueLevel = blue;
                Is8Bit = true;
                CommandWindowSize = 10;
            }
        }

        private readonly ContextManager manager = new ContextManager();
        private readonly MeterHardwareResponse meter;
        private readonly SourceHardwareResponse source;
        private readonly DisplayHardwareResponse display;

        public HardwareCoreTests()
        {
            // Single fails unless the USB search returns exactly one meter. The same response is
            // expected again on a later search, as the first fact checks.
            meter = manager.GetMetersUSB().Single();
            manager.MeterResponse = meter;
            SourceDeviceInfo sourceInfo = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == 61);
            source = manager.AddSource(new SourceInitObject(sourceInfo.Key, 1, sourceInfo));
            manager.SourceResponse = source;
            DisplayDeviceInfo displayInfo = DeviceDrivers.SupportedDisplays.Values.Single(d => d.Value == 61);
            display = manager.AddDisplay(new DisplayInitObject(displayInfo.Key, 1, displayInfo));
            display.InitDisplay();
            meter.Meter.Initialize(true, true);
        }

        /// <summary>
        /// The pattern must be shown before Read, because the meter reading depends on what the
        /// source currently displays.
        /// </summary>
        private double ReadY(int red, int green, int blue)
        {
            source.Source.ShowPattern(new Pattern(red, green, blue));
            return meter.Meter.Read().Y;
        }

        [Fact]
        public void SearchFindsAndConnectsTheSimulatedDevicesOnce()
        {
            Assert.True(meter.IsSimulated);
            Assert.Equal(HardwareConnectionStatus.Connected, meter.Status);
            Assert.Equal(HardwareConnectionStatus.Connected, source.Status);
            Assert.Equal(HardwareConnectionStatus.Connected, display.Status);
            // A second search returns the same response object, and FindSource resolves the source
            // from its own init object, so neither lookup reconnects the device.
            Assert.Same(meter, manager.GetMetersUSB().Single());
            Assert.Same(source, manager.FindSource(source.XMLInit));
            Assert.True(display.BasedOnDeviceInfo(display.XMLInit.DisplayInfo));
        }

        [Fact]
        public void UnlicensedClientDisplayTakesNoControlChangeCommitOrLut()
        {
            // This client display lives in a separate TestAppContext and connects over the
            // loopback address. The test expects it to ignore control writes, LUT loads and
            // commits.
            DisplayDeviceInfo info = DeviceDrivers.SupportedDisplays.Values.Single(d => d.SupportsCalmanDiscovery);
            CalDisplay client = new TestAppContext().TheContextManager.AddDisplay(new DisplayInitObject(info.Key, 1, info) { IP = "127.0.0.1" }).Display;
            double white = ReadY(255, 255, 255);

            // Contrast stays at 50 despite the write of 25, and a LUT that halves every channel
            // leaves white unchanged to two decimals.
            client.Controls["Contrast"].Value = 25;
            client.Load1DLut(new[] { new[] { 0, 0.5 }, new[] { 0, 0.5 }, new[] { 0, 0.5 } });
            Assert.Equal(50, client.Controls["Contrast"].Value);
            Assert.Equal(1, ReadY(255, 255, 255) / white, 2);

            // The licensed display dims white with Contrast 25. CommitValues on the client must
            // not undo that, so the ratio to the dimmed reading stays 1.
            display.Display.Controls["Contrast"].Value = 25;
            double dimmed = ReadY(255, 255, 255);
            client.CommitValues();
            Assert.Equal(1, ReadY(255, 255, 255) / dimmed, 2);
        }

        [Fact]
        public void ReadingFollowsThePatternAndTheDisplayControls()
        {
            // With black removed, grey follows a 2.2 power law: (128/255)^2.2 = 0.50196^2.2 ≈
            // 0.2195 of the black-to-white range.
            double black = ReadY(0, 0, 0);
            double white = ReadY(255, 255, 255);
            double grey = ReadY(128, 128, 128);
            Assert.Equal(Math.Pow(128 / 255.0, 2.2), (grey - black) / (white - black), 2);

            source.Source.ShowPattern(new Pattern(255, 0, 0));
            MeasureDataPoint red = meter.Meter.Read();
            // The red primary's chromaticity must round to x 0.64 and y 0.33.
            Assert.Equal(0.64, red.x, 2);
            Assert.Equal(0.33, red.y, 2);

            display.Display.Controls["Contrast"].Value = 25;
            Assert.Equal(25, display.Display.Controls["Contrast"].Value);
            // At Contrast 25, white reads like a half-level signal: 0.5^2.2 ≈ 0.2176 of the
            // original black-to-white range.
            Assert.Equal(Math.Pow(0.5, 2.2), (ReadY(255, 255, 255) - black) / (white - black), 2);

            // Picture mode 1 is expected to set Backlight to 30. White then reads 0.6 of the first
            // white reading, not of the contrast-dimmed one.
            display.Display.Controls["PictureMode"].Value = 1;
            Assert.Equal(30, display.Display.Controls["Backlight"].Value);
            Assert.Equal(0.6, ReadY(255, 255, 255) / white, 2);
        }

        [Fact]
        public void ReadingCarriesTheSpectrumOfItsXYZ()
        {
            double[][] cmf = Formulas.GetColorMatchingFunction(ColorMatchingFunction.CIE1931StdObserver);
            // RedHue is shifted, so the spectrum check also covers a non-default colour state.
            // Both white and pure red must integrate back to the reported XYZ within 0.2 percent.
            display.Display.Controls["RedHue"].Value = 20;
            foreach (Pattern pattern in new[] { new Pattern(255, 255, 255), new Pattern(255, 0, 0) })
            {
                source.Source.ShowPattern(pattern);
                MeasureDataPoint point = meter.Meter.Read();
                // Each reading carries 81 spectral samples, and Spectrum_To_XYZ folds them with
                // the CIE 1931 observer table.
                Assert.Equal(81, point.Spectrum.Length);
                double[] xyz = Formulas.Spectrum_To_XYZ(cmf, point.Spectrum);
                Assert.InRange(xyz[0] / point.X, 0.998, 1.002);
                Assert.InRange(xyz[1] / point.Y, 0.998, 1.002);
                Assert.InRange(xyz[2] / point.Z, 0.998, 1.002);
            }
            // Resets RedHue for later facts; this line is skipped if an assertion above fails.
            display.InitDisplay();
        }

        [Fact]
        public void QueuedMeterCommandReadsInTheContextAndReportsIO()
        {
            int started = 0, ended = 0;
            // The handlers count IO start and end events, so the test can check that one queued
            // command raises exactly one pair.
            manager.StartMeterIO += (s, e) => started++;
            manager.EndMeterIO += (s, e) => ended++;
            CalContext context = manager.GetNewContext(null);
            source.Source.ShowPattern(new Pattern(255, 255, 255));
            var read = new MeterCommand(RunType.Measure, MeterCommandTypes.ReadAmbientDarkAdaptationY);
            var done = new ManualResetEvent(false);
            // The callback only sets the event, and WaitOne blocks the test thread for at most
            // 5000 ms until the IOManager has run the command.
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(read, context, state => done.Set(), null));

            Assert.True(done.WaitOne(5000));
            // This command type is expected to fill only Y, so X stays 0 while white gives a Y
            // above 100. Both HardwareInIO flags must be cleared once the command ends.
            Assert.True(read.Reading.Y > 100);
            Assert.Equal(0, read.Reading.X);
            Assert.Equal(1, started);
            Assert.Equal(1, ended);
            Assert.False(context.HardwareInIO);
            Assert.False(manager.HardwareInIO);
        }

        [Fact]
        public void CancelDropsTheCommandsOfAPausedContext()
        {
            CalContext context = manager.GetNewContext(null);
            // The context is paused before either command is queued, so the commands are still
            // pending when Cancel runs.
            context.PauseRequested = true;
            var read = new MeterCommand(RunType.Measure, MeterCommandTypes.ReadAmbientDarkAdaptationXYZ);
            var first = new ContextIOCommand(read, context);
            var second = new ContextIOCommand(new MeterCommand(RunType.Measure, MeterCommandTypes.ReadAmbientDarkAdaptationXYZ), context);
            IOManager.Instance.EnqueueSyncCommand(first);
            IOManager.Instance.EnqueueSyncCommand(second);
            // SpinUntil's result is not checked: Cancel runs after the context enters IO or after
            // 5000 ms, whichever comes first.
            SpinWait.SpinUntil(() => context.HardwareInIO, 5000);

            IOManager.Instance.Cancel(context);

            // Both queued commands must end with OperationCanceledException, the meter command
            // gets no reading, and the context leaves IO.
            Assert.True(SpinWait.SpinUntil(() => first.Error != null && !context.HardwareInIO, 5000));
            Assert.IsType<OperationCanceledException>(first.Error);
            Assert.IsType<OperationCanceledException>(second.Error);
            Assert.Null(read.Reading);
        }

        [Fact]
        public void EdidCarriesTheDisplayNameAndChecksum()
        {
            ((TextDisplayControl)display.Display.Controls["Name"]).TextValue = "Bench TV";
            var command = new GetEdidBasicCommand();
            var done = new ManualResetEvent(false);
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(command, manager.GetNewContext(null), state => done.Set(), null));

            Assert.True(done.WaitOne(5000));
            // The EDID arrives as whitespace-separated hex text. Each token is parsed in base 16,
            // giving one 128-byte block whose bytes sum to 0 modulo 256, as EDID checksums
            // require. The display name appears in it as ASCII.
            byte[] edid = command.Edid.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray();
            Assert.Equal(128, edid.Length);
            Assert.Equal(0, edid.Sum(b => b) % 256);
            Assert.Contains("Bench TV", System.Text.Encoding.ASCII.GetString(edid));
        }

        [Fact]
        public void MeterAndSourcePickedInTheSettingsAreTheOnesTheWorkflowReadsWith()
        {
            var app = new TestAppContext().LicenseSimulatedSourceAndDisplay();
            IHardwareConsumer global = app.GlobalHardware;
            ContextManager devices = app.TheContextManager;
            MeterHardwareResponse first = devices.GetMetersUSB().Single();
            // The second meter reuses the first meter's type and device info with a different
            // serial number, so the two differ only in that number.
            MeterHardwareResponse second = devices.AddMeter(new MeterInitObject(first.XMLInit.MeterTypeID, "87654321", first.XMLInit.MeterDeviceInfo));
            app.StartNewWorkFlow("Measure");
            var window = new TextWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);
            SourceDeviceInfo sourceInfo = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == TestAppContext.SimulatedDeviceID);
            SourceHardwareResponse connected = devices.AddSource(new SourceInitObject(sourceInfo.Key, 1, sourceInfo));
            var settings = new SourceSettingsVM(new ChildWindowBaseVM(window));
            MeterHardwareResponse readWith = null;
            SourceHardwareResponse shownOn = null;
            // The IO event handlers record which source and meter the workflow action actually
            // uses.
            devices.StartSourceIO += (s, e) => shownOn = e.Response;
            devices.StartMeterIO += (s, e) => readWith = e.Response;

            // The meter is chosen on the global hardware and the source through the settings view
            // model. The action must then read with the second meter and show on the connected
            // source, and GlobalHardware must remain the same object.
            global.MeterResponse = second;
            settings.SelectedDeviceInfo = settings.LicensedSources.Single();
            AppActions.PerformAction("Meter.ReadSingleGrayscale(100)", app, null);

            Assert.True(SpinWait.SpinUntil(() => readWith != null, 30000));
            Assert.Same(global, app.GlobalHardware);
            Assert.Same(second, readWith);
            Assert.Same(connected, shownOn);
        }

        [Fact]
        public void SerialPortsAreNumberedByTheirNames()
        {
            // Every port key must be "COM" followed by its number, e.g. value 3 gives "COM3". With
            // no serial ports the loop checks nothing.
            foreach (var port in new TestAppContext().ConfigManager.SerialPorts(false))
                Assert.Equal("COM" + port.Value, port.Key);
        }

        [Fact]
        public void RemovedMeterIsDisconnectedAndLeavesTheContexts()
        {
            CalContext context = manager.GetNewContext(null);
            context.MeterResponse = meter;

            // Removal disconnects the meter and clears it from the manager's list, from the
            // manager's current meter and from any context that held it.
            manager.RemoveMeter(meter);

            Assert.Equal(HardwareConnectionStatus.Disconnected, meter.Status);
            Assert.Empty(manager.ConnectedMeterResponses);
            Assert.Null(manager.MeterResponse);
            Assert.Null(context.MeterResponse);
        }
    }
}
