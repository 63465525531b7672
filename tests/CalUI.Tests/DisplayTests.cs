/*
 * Exercises the display layer against the display driver whose value is 61. The constructor adds
 * that driver to a private ContextManager and initialises it. Each fact then drives controls, view
 * models and windows through that manager, or through a fresh TestAppContext that reuses the same
 * init object. The Collection attribute puts this class in one xUnit collection with the other
 * device test classes, so their facts never run in parallel. That matters because they share
 * drivers and the static UI_IUserInteraction.Interaction hook.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    [Collection("Simulated devices")]
    public class DisplayTests
    {
        /// <summary>
        /// Answers every prompt with OK and discards every message, so the matching workflow's
        /// prompts return at once instead of waiting for a person.
        /// </summary>
        private class Yes : IUserInteraction
        {
            public void ShowUserMessage(string message, string caption, MessageBoxIcon boxIcon)
            {
            }

            public DialogResult GetUserResponse(string message, string caption, MessageBoxButtons buttonOptions, MessageBoxIcon boxIcon)
            {
                return DialogResult.OK;
            }
        }

        /// <summary>
        /// xUnit builds a new instance of the class for each fact, so every test gets its own
        /// manager and a freshly initialised display.
        /// </summary>
        private readonly ContextManager manager = new ContextManager();
        private readonly DisplayHardwareResponse display;

        public DisplayTests()
        {
            // Single throws if no supported display, or more than one, has value 61, so the
            // constructor fails instead of picking an arbitrary driver.
            DisplayDeviceInfo info = DeviceDrivers.SupportedDisplays.Values.Single(d => d.Value == 61);
            display = manager.AddDisplay(new DisplayInitObject(info.Key, 1, info));
            display.InitDisplay();
        }

        [Fact]
        public void FilteredListHidesControlsTheirDependenciesDisable()
        {
            // The same list instance is checked before and after the Eco change, so the test
            // expects it to reflect control dependencies live rather than only at construction.
            var list = new DDC_FilteredList { Display = display.Display };
            DynamicControl backlight = display.Display.Controls["Backlight"];
            Assert.Contains(backlight, list);
            Assert.DoesNotContain(display.Display.Controls["RedGain"], list);

            // Setting BoolValue through the interactive wrapper writes to the display's Eco
            // control; with Eco on, Backlight must drop out of the list, and it must come back
            // once Eco is off.
            var eco = new BoolInteractiveDisplayControl((BoolDisplayControl)display.Display.Controls["Eco"]);
            eco.BoolValue = true;
            Assert.DoesNotContain(backlight, list);
            eco.BoolValue = false;
            Assert.Contains(backlight, list);
        }

        [Fact]
        public void AdapterFollowsTheDisplayAndResetsPutFactoryValuesBack()
        {
            var consumer = manager.GetNewContext(null);
            manager.DisplayResponse = display;
            var ddc = new DDC_VM(consumer);
            // The wrapper takes RedGain from the adapter's RGB list, so it is bound to the same
            // control that the reset methods below act on.
            var gain = new RangeInteractiveDisplayControl((RangedDisplayControl)ddc.RGB_Controls.First(c => c.Key == "RedGain"));
            string changed = null;
            gain.PropertyChanged += (s, e) => changed = e.PropertyName;

            // A request of 140 comes back as 100, so out-of-range values are clamped.
            // PropertyChanged then carries an empty name, which by INotifyPropertyChanged
            // convention means every property changed.
            gain.ControlValue = 140;
            Assert.Equal(100, gain.ControlValue);
            Assert.Equal(string.Empty, changed);
            gain.ControlValue = 60;
            ddc.CMS_Controls[0].Value = 20;
            ddc.Hue_Controls[0].Value = -10;

            // Reset_1D_ToDefault restores only the 1D gains: RedGain returns to 100 while the CMS
            // value set to 20 stays put. Reset_CMS_ToDefault then resets CMS to 50 and hue to 0.
            ddc.Reset_1D_ToDefault();
            Assert.Equal(100, gain.ControlValue);
            Assert.Equal(20, ddc.CMS_Controls[0].Value);
            ddc.Reset_CMS_ToDefault();
            Assert.Equal(new[] { 50.0, 0 }, new[] { ddc.CMS_Controls[0].Value, ddc.Hue_Controls[0].Value });

            // Removing the display from the manager empties the adapter's RGB list, so the adapter
            // follows the manager's current display.
            manager.RemoveDisplay(display);
            Assert.Empty(ddc.RGB_Controls);
        }

        [Fact]
        public void SettingsOpenWithNoDisplayAndFollowTheConnectedOne()
        {
            var app = new TestAppContext();
            app.StartNewWorkFlow("Calibration");
            var window = new TextWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);

            // With no display connected, the settings view model starts on the first entry of the
            // shared supported-display list.
            var vm = new DisplaySettingsVM(new ChildWindowBaseVM(window));
            Assert.Same(DisplayInitObjectWrapper.SupportedDisplays.First(), vm.SelectedDeviceInfo);

            DisplayInitObjectWrapper simulated = vm.SupportedDisplays.Single(d => d.DisplayID == 61);
            DisplayInitObjectWrapper client = vm.SupportedDisplays.Single(d => d.DisplayID == 38);
            DisplayHardwareResponse response = app.TheContextManager.AddDisplay(simulated.DisplayInitObject);
            app.TheContextManager.DisplayResponse = response;
            // The response was built from the device with ID 61, so assigning it to the wrapper
            // for ID 38 is refused and the property stays null.
            client.CurrentHardwareResponse = response;
            Assert.Null(client.CurrentHardwareResponse);
            vm.SelectedDeviceInfo = simulated;
            Assert.Same(response, vm.HardwareTarget.DisplayResponse);
            // The test expects nine wall segments. MonitorIDs holds -1 at index 0, and 1 through 9
            // at indexes 1 through 9.
            Assert.Equal(9, response.WallSegments.Count);
            Assert.Equal(new[] { -1.0, 1, 9 }, new[] { response.MonitorIDs[0].Value, response.MonitorIDs[1].Value, response.MonitorIDs[9].Value });

            // Disconnecting clears both the wrapper's connected flag and the manager's current
            // display.
            vm.DisconnectCurrent();
            Assert.False(simulated.IsHardwareConnected);
            Assert.Null(app.TheContextManager.DisplayResponse);
        }
    

        [Fact]
        public void DisplayDataGridWindowListsTheControlsOfTheConnectedDisplay()
        {
            var app = new TestAppContext().LicenseSimulatedSourceAndDisplay();
            app.StartNewWorkFlow("Calibration");
            var window = new DisplayDataGridWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);
            // The window is added before any display is connected, so its list starts empty and
            // must fill itself when DisplayResponse is assigned.
            Assert.Empty(window.ControlsList);

            app.TheContextManager.DisplayResponse = app.TheContextManager.AddDisplay(display.XMLInit);

            Assert.Contains(app.TheContextManager.DisplayResponse.Display.Controls["Backlight"], window.ControlsList);
        }

        [Fact]
        public void MatchingTargetsTheDimmestWhiteAndComparesEachDisplay()
        {
            var app = new TestAppContext();
            app.StartNewWorkFlow("Calibration");
            ContextManager devices = app.TheContextManager;
            // The matching window needs a meter, a source and a display all current in the app's
            // manager before it is created, because its view model builds its rows from them.
            devices.MeterResponse = devices.GetMetersUSB().Single();
            devices.MeterResponse.Meter.Initialize(true, true);
            SourceDeviceInfo source = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == 61);
            devices.SourceResponse = devices.AddSource(new SourceInitObject(source.Key, 1, source));
            devices.DisplayResponse = devices.AddDisplay(display.XMLInit);
            var window = new DisplayMatchingWindow();
            app.CurrentWorkflow.LayoutCategories[0].Layouts[0].ChildWindows.Add(window);
            DisplayMatchingVM vm = window.MatchingVM;
            UI_IUserInteraction.Interaction = new Yes();
            try
            {
                // Ten rows are expected, and the last one is the total row checked below.
                Assert.Equal(10, vm.DisplaysInfo.Count);
                Measure(vm, vm.DisplaysInfo[0]);
                // Row 0 is measured at the initial backlight and row 1 after Backlight is lowered
                // to 25. That makes row 1 the dimmer white, which CalcTargets(false) is expected
                // to pick as the target.
                devices.DisplayResponse.Display.Controls["Backlight"].Value = 25;
                Measure(vm, vm.DisplaysInfo[1]);
                vm.CalcTargets(false);
                vm.SaveTargets();
            }
            finally
            {
                // The finally block clears the static hook so that later tests do not get
                // automatic OK answers, and it reinitialises the constructor's display whatever
                // the outcome.
                UI_IUserInteraction.Interaction = null;
                display.InitDisplay();
            }

            WorkstationDisplayInfo total = vm.DisplaysInfo.Last();
            Assert.True(total.IsTotalRow);
            // The total row carries row 1's Y to six places. Row 0 shows a luminance error of
            // about 100 and a chroma error under 0.001. Row 2, never measured, has a null error.
            // SaveTargets copies the total XYZ into the window's Targets.
            Assert.Equal(vm.DisplaysInfo[1].Readings[0].Y, total.Readings[0].Y, 6);
            Assert.Equal(100, vm.DisplaysInfo[0].LuminanceError.Value, 0);
            Assert.True(vm.DisplaysInfo[0].ChromaError < 0.001);
            Assert.Null(vm.DisplaysInfo[2].LuminanceError);
            Assert.Equal(new[] { total.Readings[0].X, total.Readings[0].Y, total.Readings[0].Z }, window.Targets);
        }

        /// <summary>
        /// Starts a measurement of one row and blocks until its completion callback sets the event.
        /// WaitOne returns false after 5000 ms, which fails the test instead of hanging it.
        /// </summary>
        private static void Measure(DisplayMatchingVM vm, WorkstationDisplayInfo row)
        {
            var done = new ManualResetEvent(false);
            vm.MeasureDisplay(row, () => done.Set());
            Assert.True(done.WaitOne(5000));
        }
    }
}
