/*
 * Drives the simulated meter and pattern source through the IO queue and checks where readings
 * land: in the dataset's measurements, the data grid, the pattern window, the uniformity and ANSI
 * grid cells, and a saved data file. Each test gets a fresh app from the constructor. It queues
 * meter actions through an action button, the slider or AppActions.PerformAction, and calls
 * WaitForIO before asserting, because the reads finish on the IO thread. NoSyncContext has to run
 * before the action so that WaitForIO can see the stored results.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Cal.CalIO;
using CalAppPlatform;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    /// <summary>
    /// Shares its collection name with the other device test classes, so xUnit runs them one after
    /// another rather than in parallel against the same simulated devices.
    /// </summary>
    [Collection("Simulated devices")]
    public class MeasureTests
    {
        private readonly TestAppContext app = new TestAppContext();
        private readonly Layout layout;
        private readonly CalContext data;

        /// <summary>The simulated meter and source connected, and a new workflow whose first history takes the readings.</summary>
        public MeasureTests()
        {
            ContextManager manager = app.TheContextManager;
            // Single throws unless exactly one USB meter is found.
            manager.MeterResponse = manager.GetMetersUSB().Single();
            // The source driver is picked by matching its Value to the simulated device ID.
            SourceDeviceInfo sourceInfo = DeviceDrivers.SupportedSources.Values.Single(s => s.Value == TestAppContext.SimulatedDeviceID);
            manager.SourceResponse = manager.AddSource(new SourceInitObject(sourceInfo.Key, 1, sourceInfo));
            manager.SourceResponse.Delay = 0.06;
            app.StartNewWorkFlow("Measure");
            layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            // Reads are stored in this CalContext, the one behind the first layout's selected
            // history, so every assertion below looks here.
            data = ((DataHistory)layout.SelectedHistory).calContext;
        }

        /// <summary>
        /// Without a synchronization context the readings are stored on the IO thread before it
        /// takes the next command, so WaitForIO sees them.
        /// </summary>
        private static void NoSyncContext()
        {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        private void WaitForIO()
        {
            var done = new ManualResetEventSlim();
            // Queued behind every earlier command, so when its callback fires, the reads queued
            // before it have finished. The command's own result is ignored.
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(new GetEdidBasicCommand(), data, s => done.Set(), null));
            // Fails the test after 30 s instead of hanging.
            Assert.True(done.Wait(30000));
        }

        [Fact]
        public void ButtonsGrayscaleReadsStorePointsThatFollowTheLevelAndTheGridShows()
        {
            var grid = new DatagridWindow();
            // Both reads run from one action string: 100% first, then 50%.
            var button = new ActionButtonWindow { ActionString = "Meter.ReadSingleGrayscale(100); Meter.ReadSingleGrayscale(50)" };
            layout.ChildWindows.Add(grid);
            layout.ChildWindows.Add(button);
            NoSyncContext();

            button.ActionButton_Click(false);
            WaitForIO();

            MeasureDataPoint[] points = data.CurrentDataset.Measurements.ToArray();
            // The 50% read is labelled 50.2%, so the expected label is built the same way, around
            // the localized colour name.
            string white = Localizer.LOC("White"), half = white + " " + 50.2 + "%";
            Assert.Equal(new[] { white + " 100%", half }, points.Select(p => p.Label));
            // The simulated panel has the options' gamma, 2.2, so half stimulus reads its target.
            Assert.InRange(points[1].Y / points[1].Target_Y, 0.97, 1.03);
            // The first (100%) read becomes the white that later points refer to.
            Assert.Equal(points[0].Y, points[1].WhiteY);
            Assert.Equal(81, points[1].Spectrum.Length);
            // The pivot table has one row per quantity, found by its Key, and one column per point
            // label. The cell holds Y rounded to 4 decimals.
            System.Data.DataRow y = grid.DataGridProp.TableManager.PivotTable.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Key"] == "Y");
            Assert.Equal(Math.Round(points[1].Y, 4), y[half]);
            // Storing readings marks the workflow's data as changed.
            Assert.True(app.CurrentWorkflow.IsDataDirty);
        }

        [Fact]
        public void SliderPicksThePointThatContinuousReadingMeasuresUntilStop()
        {
            NoSyncContext();
            var slider = new SliderWindow();
            layout.ChildWindows.Add(slider);
            slider.RunValue = 1;
            // RunValue 1 gives a run of 11 red points. SliderValue 5 selects the sixth, which the
            // end of the test sees labelled Red 50.2%.
            slider.SliderValue = 5;
            Assert.False(app.CurrentDataSet.GreenActive);
            Assert.Equal(11, slider.Points.Count());
            int reads = 0;
            // Interlocked is used because MeterRead fires on the IO thread while the test thread
            // polls the count.
            EventHandler count = (s, e) => Interlocked.Increment(ref reads);
            CalMeter.MeterRead += count;
            try
            {
                AppActions.PerformAction("Meter.ReadContinuous()", app, null);
                // At least three reads shows that continuous reading repeats until it is stopped.
                Assert.True(SpinWait.SpinUntil(() => reads >= 3, 30000));
                AppActions.PerformAction("Meter.Stop()", app, null);
                WaitForIO();
                int stopped = reads;
                Thread.Sleep(300);
                // Once Stop has gone through the queue, the count must not change for 300 ms, so
                // no read is still running.
                Assert.Equal(stopped, reads);
            }
            finally
            {
                // The event is static, so the handler is removed even on failure to keep it from
                // counting reads in later tests.
                CalMeter.MeterRead -= count;
            }

            // Single: continuous reads overwrite the one selected point instead of adding a point
            // per read.
            MeasureDataPoint red = data.CurrentDataset.Measurements.Single();
            Assert.Equal(Localizer.LOC("Red") + " " + 50.2 + "%", red.Label);
            // The x chromaticity must be within 0.02 of its target.
            Assert.InRange(red.x - red.Target_x, -0.02, 0.02);
        }

        [Fact]
        public void AMeasuredColourReachesThePatternWindowAsTheRGBPatternItDraws()
        {
            var window = new PatternWindow();
            layout.ChildWindows.Add(window);
            NoSyncContext();

            AppActions.PerformAction("Meter.ReadSingleGrayscale(50)", app, null);
            WaitForIO();

            // A 50% grayscale read switches the window to a single colour and hands it the drawn
            // RGB pattern, whose green level is not zero.
            Assert.NotEqual(0, Assert.IsType<RGB_SourcePattern>(window.CurrentPattern).GreenLevel);
            Assert.Equal(PatternWindowTypes.SingleColor, window.PatternWindowType);
        }

        [Fact]
        public void ReadsLandInTheClickedCellOfAUniformityOrANSIGrid()
        {
            var uniformity = new UniformityWindow();
            layout.ChildWindows.Add(uniformity);
            NoSyncContext();
            foreach (int col in new[] { 0, 1 })
            {
                // SetCollection(col, 1) selects column col of row 1. In the nine-cell grid these
                // are cells 3 and 4 (row × 3 + column).
                uniformity.SetCollection(col, 1);
                AppActions.PerformAction("Meter.ReadSingleGrayscale(100)", app, null);
            }
            // One wait covers both reads because they are queued in order.
            WaitForIO();
            Assert.Equal(new[] { 3, 4 }, Enumerable.Range(0, 9).Where(i => uniformity.DataSet.Collections[i].Reading != null));

            layout.ChildWindows.Remove(uniformity);
            var ansi = new ANSIWindow();
            layout.ChildWindows.Add(ansi);
            ansi.DataSet.CurrentRow = 1;
            ansi.DataSet.CurrentCol = 2;
            AppActions.PerformAction("Meter.BlackRead()", app, null);
            WaitForIO();
            // Row 1, column 2 lands in cell 6 (1 × 4 + 2), so this grid has four cells per row.
            Assert.NotNull(ansi.DataSet.Collections[6].Reading);
            // A black read makes the source show the inverse ANSI pattern.
            Assert.True(Assert.IsType<ANSI_Pattern>(app.TheContextManager.SourceResponse.LastPattern).IsInverse);
        }

        [Fact]
        public void ColourRunTargetsAreScaledByTheWhiteOnceItIsRead()
        {
            NoSyncContext();
            app.CurrentDataSet.RunValue = 1;
            // Point 10 of run 1 is selected so that ReadSingle measures a colour point.
            app.CurrentDataSet.SelectedIndex = 10;
            AppActions.PerformAction("Meter.ReadSingle()", app, null);
            WaitForIO();
            MeasureDataPoint red = data.CurrentDataset.Measurements.Single();
            double relative = red.Target_Y;
            // Before any white has been read, WhiteY is 1, so Target_Y holds a relative value.
            Assert.Equal(1, red.WhiteY);

            AppActions.PerformAction("Meter.ReadSingleGrayscale(100)", app, null);
            WaitForIO();

            double white = data.CurrentDataset.Measurements.Single(p => p != red).Y;
            Assert.Equal(white, red.WhiteY);
            // After the white read, the target becomes relative × white Y; for example, 0.2 with a
            // white of 100 gives 20. It is compared to 6 decimals.
            Assert.Equal(relative * white, red.Target_Y, 6);
            Assert.InRange(red.Y / red.Target_Y, 0.97, 1.03);
        }

        [Fact]
        public void DataFileKeepsTheMeasuredPoints()
        {
            var point = new MeasureDataPoint { Label = "White 100%", PatternIndex = 10, WhiteY = 100.5 };
            // SetMeasured and SetTarget take X, Y and Z in that order.
            point.SetMeasured(95.1, 100.5, 108.7);
            point.SetTarget(95.047, 100, 108.883);
            point.Spectrum = new[] { 0.001, 0.0025 };
            data.AddMeasurement(RunType.NONE, point);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + WorkflowLoadSave.DataExtension);

            // A Full save keeps the data, and the save and the load must both report success.
            Assert.True(app.WFLoadSave.SaveWorkflowToFile(app.CurrentWorkflow, path, WorkflowSaveRestoreTypes.Full, true));
            Assert.True(app.LoadWorkFlowFromFile(path, WorkflowSaveRestoreTypes.Full));

            MeasureDataPoint loaded = ((DataHistory)app.CurrentWorkflow.LayoutCategories[0].Layouts[0].History[0]).calContext.CurrentDataset.Measurements.Single();
            // Label, pattern index, white and one measured and one target component are compared
            // together as one array.
            Assert.Equal(new object[] { point.Label, point.PatternIndex, point.WhiteY, point.X, point.Target_Z }, new object[] { loaded.Label, loaded.PatternIndex, loaded.WhiteY, loaded.X, loaded.Target_Z });
            Assert.Equal(point.Spectrum, loaded.Spectrum);
            // A WF_FOLDER load brings back the workflow without its measurements, as the next
            // assertion checks.
            app.LoadWorkFlowFromFile(path, WorkflowSaveRestoreTypes.WF_FOLDER);
            Assert.Empty(((DataHistory)app.CurrentWorkflow.LayoutCategories[0].Layouts[0].History[0]).calContext.CurrentDataset.Measurements);
        }
    }
}
