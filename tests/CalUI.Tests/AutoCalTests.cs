/*
 * Tests for grey-level families, the display model and auto-calibration runs on simulated devices.
 * LevelsTests converts level lists between percent, 8-bit video and 8-bit PC codes, and checks
 * that editor changes to families reach disk: a second ConfigurationManager over the same paths
 * reads them back. DisplayModelTests builds a synthetic Profile and checks its 1D LUT, inverse
 * mapping, .cube output and ICC bytes against the target. AutoCalRunTests wires a simulated meter,
 * source and display into one context in the constructor. Its tests run each auto-cal and then
 * measure the display through that context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class LevelsTests
    {
        [Fact]
        public void StringsToBitsConvertsListsBetweenPercentVideoAndPcCodes()
        {
            // The separator comes from StringsToBits, so the expected strings match whatever list
            // separator the code joins with.
            string sep = StringsToBits.DefaultListSeparator;
            string percent = string.Join(sep, "0", "50", "100");
            // Video codes map 0–100% onto 16–235: 50% gives 16 + 0.5 × 219 = 125.5, which becomes
            // 126.
            Assert.Equal(string.Join(sep, "16", "126", "235"), StringsToBits.Get8BitVideoString(percent, ViewEditType.Percentage));
            // Video to PC stretches 16–235 to 0–255: (126 − 16) / 219 × 255 ≈ 128.1, which becomes
            // 128.
            Assert.Equal(string.Join(sep, "0", "128", "255"), StringsToBits.Get8BitPC_String(string.Join(sep, "16", "126", "235"), ViewEditType._8Bit_Video));
            // PC to percent divides by 255: 128 / 255 × 100 ≈ 50.196, kept to one decimal as 50.2.
            Assert.Equal(string.Join(sep, "0", "50.2", "100"), StringsToBits.GetPercentageString(string.Join(sep, "0", "128", "255"), ViewEditType._8Bit_PC));
            // Text that does not parse survives a view switch unchanged.
            Assert.Equal("ten, 20", StringsToBits.Get8BitVideoString("ten, 20", ViewEditType.Percentage));
        }

        [Fact]
        public void LevelsEditorShowsFamiliesInEachViewAddsAndRemovesOnDisk()
        {
            var app = new TestAppContext();
            var vm = new LevelsEditorVM(app.Loader);
            // The first family is selected and is listed in the default Percentage view.
            Assert.Equal("10% Steps", vm.CurrentLevelFamily.Name);
            Assert.Equal("0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100", vm.LevelsAsString);
            vm.CurrentViewEditOption = vm.ViewEditOptions.Single(o => o.Type == ViewEditType._8Bit_Video);
            // The same family re-rendered in video codes: 10% gives 16 + 21.9 ≈ 38, and 30% gives
            // 16 + 65.7 ≈ 82.
            Assert.Equal(string.Join(StringsToBits.DefaultListSeparator, 16, 38, 60, 82, 104, 126, 147, 169, 191, 213, 235), vm.LevelsAsString);

            // A new family is editable, named Untitled and has no levels.
            vm.AddNewLevelsFamily();
            CalLevelsFamily added = vm.CurrentLevelFamily;
            Assert.True(added.Edit);
            Assert.Equal("Untitled", vm.EditLevelsName);
            Assert.Equal("", vm.LevelsAsString);
            vm.ConfigManager.SaveLevelsToDisk();
            // A fresh ConfigurationManager reads only what is on disk, so finding Untitled there
            // proves that SaveLevelsToDisk wrote it.
            Assert.Contains(new ConfigurationManager(app.ConfigManager.LoaderPaths).SupportedLevelOptions, f => f.Key == "Untitled");

            // Removing the family takes it out of memory and off disk, and selection falls back to
            // the first family.
            vm.RemoveCurrentLevel();
            Assert.DoesNotContain(added, vm.ConfigManager.SupportedLevelOptions);
            Assert.Equal("10% Steps", vm.CurrentLevelFamily.Name);
            Assert.DoesNotContain(new ConfigurationManager(app.ConfigManager.LoaderPaths).SupportedLevelOptions, f => f.Key == "Untitled");
        }

        [Fact]
        public void LevelsEditorRemovesTheLastFamily()
        {
            var vm = new LevelsEditorVM(new TestAppContext().Loader);
            // The loop ends only once the list is empty, so the test passes only if removing the
            // last remaining family succeeds.
            while (vm.ConfigManager.SupportedLevelOptions.Count > 0)
                vm.RemoveCurrentLevel();
            Assert.Empty(vm.ConfigManager.SupportedLevelOptions);
        }

        [Fact]
        public void SavedFamilyReloadsWithItsMasksAndOptionsPickTheLevelsOfTheirEncoding()
        {
            var app = new TestAppContext();
            ConfigurationManager config = app.ConfigManager;
            // The mask has one bit per 10-bit code. In 10-bit video, 64 is black and 502 lies
            // halfway to white 940: (502 − 64) / 876 = 0.5.
            var mask = new System.Collections.BitArray(1024);
            mask[64] = mask[502] = true;
            config.AddLevelFamily(new CalLevelsFamily { Name = "Mine", Key = "Mine", Edit = true, currentLevels = new[] { new CalLevels { BitDepth = 10, IsVideo = true, PatternMask = mask } } });
            config.SaveLevelsToDisk();
            // The family is read back through a new manager, so the mask survives the save and
            // load.
            CalLevels reloaded = new ConfigurationManager(config.LoaderPaths).SupportedLevelOptions.Single(f => f.Key == "Mine").currentLevels.Single();
            Assert.Equal("Mine", reloaded.LevelFamily.Name);
            // The two set bits come back as stimuli 0 and 0.5, shown here as percents.
            Assert.Equal(new[] { 0.0, 50.0 }, reloaded.Stimuli().Select(s => Math.Round(s * 100, 1)));

            // Is8Bit false makes the options 10-bit, whose video black is code 64.
            var options = new ColorspaceOptions { Is8Bit = false };
            Assert.Equal(64, options.BlackLevel);
            // Only levels of the options' current encoding are offered.
            Assert.All(options.AvailableGrayscaleLevels, l => Assert.True(l.BitDepth == 10 && l.IsVideo));
            // After the switch to 8-bit PC, the selection keeps its family but holds that family's
            // 8-bit PC levels. Its mask has both the new black level and code 255 set.
            options.SelectedGrayscaleLevels = options.AvailableGrayscaleLevels.First(l => l.LevelFamily.Key == "5% Steps");
            options.Is8Bit = true;
            options.VideoLevels = false;
            Assert.Equal("5% Steps", options.SelectedGrayscaleLevels.LevelFamily.Key);
            Assert.True(options.SelectedGrayscaleLevels.PatternMask[options.BlackLevel] && options.SelectedGrayscaleLevels.PatternMask[255]);
        }
    }

    public class DisplayModelTests
    {
        /// <summary>
        /// A synthetic display: black and full-drive primaries as XYZ, 11 drive levels from 0 to 1,
        /// and a power curve per channel with gammas 2.4, 2.3 and 2.5. The primaries' Y adds up to
        /// 150.
        /// </summary>
        private static Profile Display()
        {
            double[] levels = Enumerable.Range(0, 11).Select(i => i / 10.0).ToArray();
            Func<double, double[]> curve = g => levels.Select(l => Math.Pow(l, g)).ToArray();
            return new Profile
            {
                Black = new[] { 0.1, 0.1, 0.12 },
                Primaries = new[] { new[] { 61.9, 31.9, 2.9 }, new[] { 53.6, 107.3, 17.9 }, new[] { 27.1, 10.8, 142.6 } },
                Levels = levels,
                Curves = new[] { curve(2.4), curve(2.3), curve(2.5) }
            };
        }

        [Fact]
        public void LutsBringTheDisplaysGraysAndColoursToTheTarget()
        {
            Profile display = Display();
            Profile target = Profile.FromTarget(new ColorspaceOptions(), display, 256);
            // The result is indexed [channel][code]: the drive each channel needs for each of the
            // 256 input codes.
            double[][] lut = display.Build1DLut(target, 256);
            // For each sampled grey, the display driven through the LUT must give the target's XYZ
            // to one decimal place.
            foreach (int i in new[] { 64, 128, 230 })
            {
                double[] shown = display.ToXYZ(lut[0][i], lut[1][i], lut[2][i]);
                double[] wanted = target.ToXYZ(i / 255.0, i / 255.0, i / 255.0);
                Assert.All(Enumerable.Range(0, 3), k => Assert.Equal(wanted[k], shown[k], 1));
            }
            // The target's white is as bright as the display gets at D65: one channel is full.
            Assert.Equal(1, lut.Max(c => c[255]), 3);
            // ToDevice inverts ToXYZ. A half-red target colour turned into drive values and back
            // gives the same X.
            double[] red = display.ToDevice(target.ToXYZ(0.5, 0, 0));
            Assert.Equal(target.ToXYZ(0.5, 0, 0)[0], display.ToXYZ(red[0], red[1], red[2])[0], 1);

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cube");
            display.WriteCube(path, target, 5, false);
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("LUT_3D_SIZE 5", lines[1]);
            // The file has a two-line header followed by 5³ = 125 data rows.
            Assert.Equal(2 + 125, lines.Length);
        }

        [Fact]
        public void TargetLuminanceSetInTheGamutEditorIsThePrimarysTarget()
        {
            var options = new ColorspaceOptions { TargetGamut = new CalGamut { Key = "Mine", Editable = true, Red = new[] { 0.64, 0.33 }, Green = new[] { 0.30, 0.60 }, Blue = new[] { 0.15, 0.06 }, White = new[] { 0.3127, 0.3290 } } };
            options.TargetGamut.Colors[(int)GamutColor.Blue].Luminance = 0.08;
            // The gamut's luminance values are fractions of the white, here 100. Blue's 0.08
            // becomes Y = 8, and red keeps its computed share of 0.2126 × 100 = 21.26.
            Profile target = Profile.FromTarget(options, new double[3], 100, 2);
            Assert.Equal(8, target.Primaries[2][1], 6);
            Assert.Equal(21.26, target.Primaries[0][1], 2);
        }

        [Fact]
        public void IccProfileHoldsTheModelAdaptedToD50()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".icc");
            ICC_Manager.WriteICC(Display(), path, "Test display");
            byte[] icc = File.ReadAllBytes(path);
            // Reads a big-endian uint32, the byte order ICC files use.
            Func<int, uint> u32 = o => (uint)(icc[o] << 24 | icc[o + 1] << 16 | icc[o + 2] << 8 | icc[o + 3]);
            // The header begins with the profile's size, and byte 36 holds the acsp signature.
            Assert.Equal((uint)icc.Length, u32(0));
            Assert.Equal("acsp", System.Text.Encoding.ASCII.GetString(icc, 36, 4));
            // Byte 128 holds the tag count, here 9. Entries of 12 bytes follow from 132:
            // signature, offset, size.
            Assert.Equal(9u, u32(128));
            // Finds the entry with the given signature among the nine and returns its offset
            // field, at entry + 4.
            Func<string, int> tag = sig => (int)u32(132 + 12 * Enumerable.Range(0, 9).First(i => System.Text.Encoding.ASCII.GetString(icc, 132 + 12 * i, 4) == sig) + 4);
            // The adapted colorants add up to the D50 connection white.
            double[] sum = Enumerable.Range(0, 3).Select(k => new[] { "rXYZ", "gXYZ", "bXYZ" }.Sum(s => (int)u32(tag(s) + 8 + 4 * k) / 65536.0)).ToArray();
            Assert.Equal(0.9642, sum[0], 3);
            Assert.Equal(1, sum[1], 3);
            Assert.Equal(0.8249, sum[2], 3);
            int curve = tag("gTRC");
            // A curv tag holds its entry count at +8, then 16-bit entries from +12. Entry 255, at
            // +12 + 510, is the full 65535.
            Assert.Equal(256u, u32(curve + 8));
            Assert.Equal(65535, icc[curve + 12 + 510] << 8 | icc[curve + 12 + 511]);
        }
    }

    /// <summary>
    /// xUnit runs no tests of one collection in parallel. These tests share the simulated devices
    /// and the IO queue.
    /// </summary>
    [Collection("Simulated devices")]
    public class AutoCalRunTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own app and context from
        /// the constructor and is disposed after.
        /// </summary>
        private readonly TestAppContext app = new TestAppContext();
        private readonly ContextManager manager;
        private readonly CalContext context;
        private readonly DisplayHardwareResponse display;

        public AutoCalRunTests()
        {
            manager = app.TheContextManager;
            // Single expects exactly one USB meter, the simulated one.
            manager.MeterResponse = manager.GetMetersUSB().Single();
            manager.MeterResponse.Meter.Initialize(true, true);
            SourceDeviceInfo sourceInfo = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == TestAppContext.SimulatedDeviceID);
            manager.SourceResponse = manager.AddSource(new SourceInitObject(sourceInfo.Key, 1, sourceInfo));
            manager.SourceResponse.Delay = 0.06;
            DisplayDeviceInfo displayInfo = DeviceDrivers.SupportedDisplays.Values.Single(d => d.Value == TestAppContext.SimulatedDeviceID);
            manager.DisplayResponse = display = manager.AddDisplay(new DisplayInitObject(displayInfo.Key, 1, displayInfo));
            // Dispose calls InitDisplay again, after tests have changed controls such as
            // PictureMode and RedGain.
            display.InitDisplay();
            app.StartNewWorkFlow("AutoCal");
            // The context measures with the meter and devices set above and targets the AutoCal
            // workflow's colour-space options.
            context = manager.GetNewContext(app.CurrentWorkflow.ColorspaceOptions);
        }

        public void Dispose()
        {
            display.InitDisplay();
            context.Dispose();
        }

        /// <summary>
        /// Shows a grey at level s on all three channels and returns the measured XYZ.
        /// </summary>
        private double[] Read(double s)
        {
            MeasureDataPoint p = context.ShowAndRead(s, s, s, true, true);
            return new[] { p.X, p.Y, p.Z };
        }

        private double ReadY(double s)
        {
            return Read(s)[1];
        }

        [Fact]
        public void GrayscaleAutoCalReportsItsStepsAndMakesA24GammaDisplayFollowTheTarget()
        {
            display.Display.Controls["PictureMode"].Value = 1;
            // The default levels are 10% Steps, so the run measures 11 levels.
            var settings = (GrayscaleAutoCalSettings)new MasterAutoCalSetting(AutoCalTypes.Grayscale, context).Setting;
            Assert.Equal("10% Steps", settings.Levels.LevelFamily.Key);
            var steps = new System.Collections.Generic.List<BlockingIOEventArg>();
            int reads = 0;
            EventHandler count = (s, e) => reads++;
            // Every blocking status the run raises is collected, to check its order and cancel
            // flags below.
            context.BlockingIOStatus += (s, e) => steps.Add(e);
            // MeterRead is static, so the handler is removed in finally, or it would keep counting
            // reads in later tests.
            CalMeter.MeterRead += count;
            try
            {
                settings.Run();
            }
            finally
            {
                CalMeter.MeterRead -= count;
            }
            // The LUT uploads can't be cancelled; the measurement announces every read it takes.
            Assert.Equal(new[] { BlockingStatusTypes.Simple, BlockingStatusTypes.ReadTimeRemaining, BlockingStatusTypes.Simple }, steps.Select(e => e.BlockingType).ToArray());
            Assert.Equal(new[] { false, true, false }, steps.Select(e => e.CanCancel).ToArray());
            // 3 × 11 + 1 = 34 reads are announced up front.
            Assert.Equal(1 + 3 * 11, steps[1].ReadsRemaining);
            Assert.Equal(steps[1].ReadsRemaining, reads);
            Assert.Contains("{r}", steps[1].StatusMessage);
            Assert.True(File.Exists(display.OutputPath1D + ".txt"));
            // Each grey's share of the range should be s^2.2. Gamma is log(share) / log(s): at s =
            // 0.5 the share should be about 0.218.
            double white = ReadY(1), black = ReadY(0);
            foreach (double s in new[] { 0.3, 0.5, 0.8 })
                Assert.Equal(2.2, Math.Log((ReadY(s) - black) / (white - black)) / Math.Log(s), 1);
        }

        [Fact]
        public void LuminanceAndTwoPointAutoCalsTurnTheDisplaysControlsToTheirTargets()
        {
            var luminance = (LuminanceAutoCalSettings)new MasterAutoCalSetting(AutoCalTypes.Luminance, context).Setting;
            luminance.Run();
            // Luminance auto-cal brings full white to within 1 of 100.
            Assert.InRange(ReadY(1), 99, 101);

            // The offsets set at 20% move 100% off target again, so the gains need another turn.
            display.Display.Controls["RedGain"].Value = 92;
            display.Display.Controls["BlueOffset"].Value = -8;
            display.Display.Controls["GreenOffset"].Value = 8;
            new MasterAutoCalSetting(AutoCalTypes.TwoPoint, context).Setting.Run();
            // Both end within the tolerance, 0.001, give or take the meter's noise in this read and the run's last.
            foreach (double s in new[] { 1, 0.2 })
            {
                double[] xyz = Read(s);
                // Chromaticity x = X / (X + Y + Z), checked against the D65 white 0.3127, 0.3290.
                Assert.InRange(xyz[0] / xyz.Sum(), 0.3127 - 0.0015, 0.3127 + 0.0015);
                Assert.InRange(xyz[1] / xyz.Sum(), 0.3290 - 0.0015, 0.3290 + 0.0015);
            }
            // Red is what the white needs most, so its gain stays.
            Assert.Equal(92, display.Display.Controls["RedGain"].Value);
        }

        [Fact]
        public void GrayscaleAutoCalWithoutASourceFailsBeforeTouchingTheDisplay()
        {
            var steps = new List<BlockingIOEventArg>();
            context.BlockingIOStatus += (s, e) => steps.Add(e);
            // With no source, Run throws, and no blocking status is raised before it does.
            manager.SourceResponse = null;
            Assert.Throws<InvalidOperationException>(() => new MasterAutoCalSetting(AutoCalTypes.Grayscale, context).Setting.Run());
            Assert.Empty(steps);
        }

        /// <summary>The UI of the setup windows, each answered OK, and of the run's blocking window.</summary>
        private class SetupUI : RealProxy, IAutoCalSetupWindow, IDisposable
        {
            public readonly List<AutoCalTypes> Prepared = new List<AutoCalTypes>();

            public SetupUI() : base(typeof(IUI_Provider)) { }

            /// <summary>
            /// Stands in for IUI_Provider. Each call returns this object, which serves as the setup
            /// window (ShowDialog gives OK) or as a disposable. Calls to NewAutoCalSetupWindow also
            /// record the kind of auto-cal being prepared.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == "NewAutoCalSetupWindow")
                    Prepared.Add(((MasterAutoCalSetting)call.Args[0]).Type);
                return new ReturnMessage(this, null, 0, call.LogicalCallContext, call);
            }

            public DialogResult ShowDialog() { return DialogResult.OK; }
            public void Dispose() { }
        }

        [Fact]
        public void EachAutoCalKindIsADisplayActionOfTheActionDialogAndRuns()
        {
            // As in the gamut editor test, results are set on the IO thread, so the dark-cal
            // command queued last completes only after the auto-cal commands before it.
            SynchronizationContext.SetSynchronizationContext(null);
            var ui = new SetupUI();
            var interaction = new StartTests.RecordingInteraction();
            // Both globals are reset in finally, so later tests don't get these fakes.
            UI_Provider.Provider = (IUI_Provider)ui.GetTransparentProxy();
            UI_IUserInteraction.Interaction = interaction;
            try
            {
                // Performs every action of the Display agent, by the same "Display." command name
                // the UI uses.
                foreach (aoAction action in ActionableObject.GetActions().Single(a => a.Command == ActionAgents.Display.ToString()).FilteredObjectActions)
                    AppActions.PerformAction("Display." + action.Command, app, null);
                var done = new ManualResetEventSlim();
                IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(new DoDarkCalCommand(manager.MeterResponse), context, s => done.Set(), null));
                // Waits up to two minutes for the IO queue to reach the dark cal.
                Assert.True(done.Wait(120000));
            }
            finally
            {
                UI_Provider.Provider = null;
                UI_IUserInteraction.Interaction = null;
            }
            // Each AutoCalTypes value got a setup window. The order is ignored.
            Assert.Equal(Enum.GetValues(typeof(AutoCalTypes)).Cast<AutoCalTypes>().OrderBy(t => t), ui.Prepared.OrderBy(t => t));
            // One completion message per run, and no other messages.
            Assert.Equal(Enumerable.Repeat(Localizer.LOC("AUTOCAL_COMPLETE"), ui.Prepared.Count), interaction.Messages);
        }

        [Fact]
        public void CubeAutoCalLogRetargetsToAnotherGamut()
        {
            var cube = (CalMAN_Workflow.CubeAutoCalSetup)new MasterAutoCalSetting(AutoCalTypes.Cube, context).Setting;
            Assert.Contains("Standard65_2", cube.AvailableCubeCalTypes);
            // PointsCount 5 is set, but the 3x3 type overrides it.
            cube.PointsCount = 5;
            cube.ProfilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // A 3x3 matrix type names no cube size: it keeps 17 points.
            cube.SelectedCubeCalType = CubeCalibrationTypes.Linear3x3.ToString();
            cube.Run();
            Assert.Equal("LUT_3D_SIZE 17", File.ReadAllLines(display.OutputPath3D + ".cube")[1]);

            // The profile log is read from the XML written next to ProfilePath.
            var retarget = new RetargetLUTSettings(display) { DisplayInfo = cube.ProfilePath + ".xml" };
            retarget.Options.TargetGamut = retarget.Gamuts.Single(g => g.Key == "UHDTV");
            // A new output path keeps the retargeted cube apart from the first one.
            display.OutputPath3D = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            display.RetargetLUT_FromLog(retarget.DisplayInfo, retarget.Options);
            string[] lut = File.ReadAllLines(display.OutputPath3D + ".cube");
            // Two header lines and 33³ rows.
            Assert.Equal(2 + 33 * 33 * 33, lut.Length);
            // Pure red of the wider gamut is beyond the display: its green and blue clip to 0.
            Assert.Equal("1.000000 0.000000 0.000000", lut[2 + 32]);
        }

        [Fact]
        public void GamutTargetEditorReadsColoursAndGammaIntoAUserGamutKeptOnDisk()
        {
            // Without a synchronization context the readings' results are set on the IO thread
            // before it takes the next command, so the last command below waits for them.
            SynchronizationContext.SetSynchronizationContext(null);
            var editor = new GamutTargetEditorVM(app, app.CurrentWorkflow);
            Assert.False(editor.IsQuickMode);
            editor.AdNewGamut();
            Assert.True(editor.IsQuickMode);
            Assert.Same(editor.CurrentGamut, app.CurrentWorkflow.ColorspaceOptions.TargetGamut);
            GamutTargetColor red = editor.CurrentGamut.Colors[(int)GamutColor.Red];
            // X and Gamma are set to wrong values, so the asserts below show that the reads
            // overwrote them.
            red.X = 0.5;
            editor.Gamma = 1;
            editor.ReadSingle(GamutColor.Red);
            editor.ReadAndSetCustomGamma();
            var done = new ManualResetEventSlim();
            // Queued after both reads, this dark cal completing means their results have been set.
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(new DoDarkCalCommand(manager.MeterResponse), context, s => done.Set(), null));
            Assert.True(done.Wait(30000));
            // The simulated red measures as BT.709 red: x 0.64, y 0.33, luminance 0.2126, and grey
            // gamma 2.2.
            Assert.Equal(0.64, red.X, 2);
            Assert.Equal(0.33, red.Y, 2);
            Assert.Equal(0.2126, red.Luminance, 2);
            Assert.Equal(2.2, editor.Gamma, 1);
            // Choosing a named white point writes its chromaticity into the gamut.
            editor.SelectedWhitePoint = "D93";
            Assert.Equal(0.2848, editor.CurrentGamut.White[0]);
            // Disposing the editor saves the user gamut, which GamutTargets.Load then finds in the
            // user data folder.
            editor.Dispose();
            CalGamut saved = GamutTargets.Load(app.ConfigManager.UsersFileInfo.UserDataDirPath).Single(g => g.Key == "Untitled");
            Assert.Equal(red.X, saved.Red[0]);
            var reopened = new GamutTargetEditorVM(app, app.CurrentWorkflow);
            // A new editor shows the saved white point by name.
            Assert.Equal("D93", reopened.SelectedWhitePoint);
            reopened.Dispose();
        }
    }
}
