using System.ComponentModel;
using System.Linq;
using Cal.CalIO;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class DisplayTests
    {
        private readonly ContextManager manager = new ContextManager();
        private readonly DisplayHardwareResponse display;

        public DisplayTests()
        {
            DisplayDeviceInfo info = DeviceDrivers.SupportedDisplays.Values.Single(d => d.Value == 61);
            display = manager.AddDisplay(new DisplayInitObject(info.Key, 1, info));
            display.InitDisplay();
        }

        [Fact]
        public void FilteredListHidesControlsTheirDependenciesDisable()
        {
            var list = new DDC_FilteredList { Display = display.Display };
            DynamicControl backlight = display.Display.Controls["Backlight"];
            Assert.Contains(backlight, list);
            Assert.DoesNotContain(display.Display.Controls["RedGain"], list);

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
            var gain = new RangeInteractiveDisplayControl((RangedDisplayControl)ddc.RGB_Controls.First(c => c.Key == "RedGain"));
            string changed = null;
            gain.PropertyChanged += (s, e) => changed = e.PropertyName;

            gain.ControlValue = 140;
            Assert.Equal(100, gain.ControlValue);
            Assert.Equal(string.Empty, changed);
            gain.ControlValue = 60;
            ddc.CMS_Controls[0].Value = 20;
            ddc.Hue_Controls[0].Value = -10;

            ddc.Reset_1D_ToDefault();
            Assert.Equal(100, gain.ControlValue);
            Assert.Equal(20, ddc.CMS_Controls[0].Value);
            ddc.Reset_CMS_ToDefault();
            Assert.Equal(new[] { 50.0, 0 }, new[] { ddc.CMS_Controls[0].Value, ddc.Hue_Controls[0].Value });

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

            var vm = new DisplaySettingsVM(new ChildWindowBaseVM(window));
            Assert.Same(DisplayInitObjectWrapper.SupportedDisplays.First(), vm.SelectedDeviceInfo);

            DisplayInitObjectWrapper simulated = vm.SupportedDisplays.Single(d => d.DisplayID == 61);
            DisplayInitObjectWrapper client = vm.SupportedDisplays.Single(d => d.DisplayID == 38);
            DisplayHardwareResponse response = app.TheContextManager.AddDisplay(simulated.DisplayInitObject);
            app.TheContextManager.DisplayResponse = response;
            client.CurrentHardwareResponse = response;
            Assert.Null(client.CurrentHardwareResponse);
            vm.SelectedDeviceInfo = simulated;
            Assert.Same(response, vm.HardwareTarget.DisplayResponse);
            Assert.Equal(9, response.WallSegments.Count);
            Assert.Equal(new[] { -1.0, 1, 9 }, new[] { response.MonitorIDs[0].Value, response.MonitorIDs[1].Value, response.MonitorIDs[9].Value });

            vm.DisconnectCurrent();
            Assert.False(simulated.IsHardwareConnected);
            Assert.Null(app.TheContextManager.DisplayResponse);
        }
    }
}
