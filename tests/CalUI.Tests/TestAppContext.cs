using System.IO;
using Cal.CalIO;
using CalMAN_Workflow;
using CalWinCOM;

namespace CalUI.Tests
{
    /// <summary>
    /// An application context for tests: its user data lives in a fresh temporary folder, and
    /// the windows the UI would open are only counted.
    /// </summary>
    public class TestAppContext : CalAppContext
    {
        public TestAppContext() : base(NewLoader())
        {
            GlobalHardware = new AppContextAsHardwareConsumer(this);
        }

        /// <summary>
        /// The device ID of the simulated pattern source and display.
        /// </summary>
        public const int SimulatedDeviceID = 61;

        public int WindowsShown { get; private set; }

        /// <summary>
        /// Gives this context licences for the simulated source and display, which evaluation lacks.
        /// </summary>
        public TestAppContext LicenseSimulatedSourceAndDisplay()
        {
            LicensedFeatures.CurrentPermissions.Sources.LicensedSources[SimulatedDeviceID] = new SourceLicense("SIMULATED_SOURCE", true);
            LicensedFeatures.CurrentPermissions.Displays.LicensedDisplays[SimulatedDeviceID] = new ItemLicense("SIMULATED_DISPLAY", true);
            return this;
        }

        private static Bootstrapper NewLoader()
        {
            string folder = Path.Combine(Path.GetTempPath(), "CalUI.Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string loader = Path.Combine(folder, "Loader.ccfx");
            File.WriteAllText(loader, "<Loader><Path Name=\"UserData\" Value=\"UserData\"/><Path Name=\"Workflows\" Value=\"Workflows\"/></Loader>");
            return new Bootstrapper(new WinCOM_Bootstrapper(new LoaderInfo(loader), "test", null), null);
        }

        public override void ShowAboutWindow() { WindowsShown++; }
        public override void ShowPreferences() { WindowsShown++; }
        public override void ShowLicensing() { WindowsShown++; }
        public override void ShowLogging() { WindowsShown++; }
        public override void ShowLevelsEditor() { WindowsShown++; }
        public override void ShowDiscIR_Editor() { WindowsShown++; }
        public override void ShowGamutTargetEditor() { WindowsShown++; }
        public override void ShowMeterProfiler() { WindowsShown++; }
        public override void ShowFindSource() { WindowsShown++; }
        public override void ShowFindDisplay() { WindowsShown++; }
        public override void ShowStartCalibration() { WindowsShown++; }
        public override void ShowFindCalibration() { WindowsShown++; }
        public override void EditCalibration() { WindowsShown++; }
        protected override void ShowSaveCalibration() { WindowsShown++; }
        protected override void SaveCalibrationFile(string path) { WFLoadSave.SaveWorkflowToFile(CurrentWorkflow, path, WorkflowSaveRestoreTypes.Full, false); }
    }
}
