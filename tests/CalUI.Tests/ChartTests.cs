/*
 * Tests for charting helpers and chart windows: log axis fitting, orbit camera placement, 3D
 * series binding, colour difference formulas, gamut conversion, uniformity and ANSI grids, line
 * and spectrum chart bindings, and saving windows to XML and back. Point builds a measurement from
 * a pattern index and an XYZ reading. FromLab turns Lab values into XYZ so formula tests can start
 * from known Lab pairs. Window tests add a chart to the first layout of a started workflow, then
 * push measurements into that layout's history so the chart's bindings must follow them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Cal.CalIO;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// Every point gets white Y 100, and SetMeasured supplies its XYZ reading.
        /// </summary>
        private static MeasureDataPoint Point(int index, double X, double Y, double Z)
        {
            var point = new MeasureDataPoint { PatternIndex = index, WhiteY = 100 };
            point.SetMeasured(X, Y, Z);
            return point;
        }

        /// <summary>
        /// Absolute XYZ (white Y = 100, D65) of a CIE L*a*b* colour.
        /// </summary>
        private static double[] FromLab(double L, double a, double b)
        {
            // Inverse of the Lab companding step: above 6/29 the value is cubed, and below it the
            // linear segment is undone.
            Func<double, double> inverse = t => t > 6.0 / 29 ? t * t * t : 3 * Math.Pow(6.0 / 29, 2) * (t - 4.0 / 29);
            // Example: L = 50 gives fy = 66/116 ≈ 0.569, which cubes to ≈ 0.184, so Y ≈ 18.4.
            double fy = (L + 16) / 116;
            // X and Z are scaled by the D65 white point, and Y is scaled to 100.
            return new[] { 95.047 * inverse(fy + a / 500), 100 * inverse(fy), 108.883 * inverse(fy - b / 200) };
        }

        [Fact]
        public void LogAxisWidensDataToWholeDecadesUnlessBoundsAreSet()
        {
            double low, high;
            // Data from 3 to 250 widens to the whole decades 1 and 1000, with ticks at each power
            // of ten in between.
            Assert.Equal(new[] { 1.0, 10, 100, 1000 }, LogScale.Fit(3, 250, null, null, out low, out high));
            Assert.Equal(1, low);
            Assert.Equal(1000, high);

            // A set lower bound of 5 is kept as given, so ticks start at the first decade above
            // it. An upper bound of 0 does not cap the axis, and the top still widens to 1000.
            Assert.Equal(new[] { 10.0, 100, 1000 }, LogScale.Fit(3, 250, 5, 0, out low, out high));
            Assert.Equal(5, low);
            Assert.Equal(1000, high);
        }

        [Fact]
        public void CameraOrbitsTheCentreAndLooksDownFromAbove()
        {
            Vector3 up;
            // Yaw 0 and pitch 90 at zoom 10 place the camera 10 units along +Y from the centre (1,
            // 2, 3), with up along +Z.
            var side = CameraFromPoint.UpdateCameraFromScrollers(new Point3D(1, 2, 3), new CameraOrientation { Yaw = 0, Pitch = 90, Zoom = 10 }, out up);
            Assert.Equal(1, side.X, 9);
            Assert.Equal(12, side.Y, 9);
            Assert.Equal(3, side.Z, 9);
            Assert.Equal(1, up.Z);

            // Yaw 90 and pitch 0 place it 10 units along +Z, at (1, 2, 13), and up turns to -X.
            var top = CameraFromPoint.UpdateCameraFromScrollers(new Point3D(1, 2, 3), new CameraOrientation { Yaw = 90, Pitch = 0, Zoom = 10 }, out up);
            Assert.Equal(new Point3D(1, 2, 13), top);
            Assert.Equal(-1, up.X, 9);
            Assert.Equal(0, up.Y, 9);
        }

        [Fact]
        public void Series3DPlotsThePropertiesItIsGiven()
        {
            var window = new CIE_3D_Window();
            var series = new _3D_Series(_3D_Series_Plot_Glyphs.TargetGlyph) { ItemsSource = new[] { Point(0, 40, 20, 5), Point(1, 30, 30, 30) } };
            // Setting ItemsSource alone creates no drawable points; they appear only once the
            // property bindings are given.
            Assert.Empty(series.DataPoints);

            // X, Y and Z come from the window's target properties, and colour comes from the
            // point's PC_Color property.
            series.SetNewBindingVals(window.Target_X_Prop, window.Target_Y_Prop, window.Target_Z_Prop, MeasureDataPoint.PC_Color_Prop, 1.5);
            Assert.Equal(2, series.DataPoints.Count);
            // Drawing each point against a new OpenGL object must not throw.
            series.DataPoints.ForEach(p => p.DrawModel(new SharpGL.OpenGL()));

            // Dropping one axis binding clears the points, and setting it again rebuilds them.
            series.ZProp = null;
            Assert.Empty(series.DataPoints);
            series.ZProp = window.Target_Z_Prop;
            Assert.Equal(2, series.DataPoints.Count);

            series.ClearSeriesBindings();
            Assert.Empty(series.DataPoints);
        }

        [Fact]
        public void DeltaEsFollowTheirFormulas()
        {
            // Two equal colours give zero in each formula checked.
            var same = new DeltaEs(new[] { 30.0, 40, 20 }, new[] { 30.0, 40, 20 }, 100);
            Assert.Equal(0, same.dE2000);
            Assert.Equal(0, same.dE_ICtCp_720);

            // The first pair of Sharma's CIEDE2000 test data.
            var sharma = new DeltaEs(FromLab(50, 2.6772, -79.7751), FromLab(50, 0, -82.7485), 100);
            // Expected value for the reference pair, to three decimals.
            Assert.Equal(2.0425, sharma.dE2000, 3);
            // Both colours have L 50, so dE76 is the distance over Δa = 2.6772 and Δb = 2.9734
            // (−79.7751 minus −82.7485), about 4.0.
            Assert.Equal(Math.Sqrt(2.6772 * 2.6772 + 2.9734 * 2.9734), sharma.dE76_Lab, 6);

            // A pure lightness change counts in dE94_L only.
            var lighter = new DeltaEs(FromLab(60, 10, 10), FromLab(50, 10, 10), 100);
            Assert.Equal(0, lighter.dE94, 6);
            Assert.Equal(10, lighter.dE94_L, 6);
            // The 720 variant is expected to be exactly three times the 240 variant.
            Assert.Equal(3 * lighter.dE_ICtCp_240, lighter.dE_ICtCp_720, 9);
        }

        [Fact]
        public void GamutPrimariesAddUpToItsWhite()
        {
            CalGamut gamut = CalGamut.GetD65();
            // Full RGB gives the white point at Y = 1, so X is x/y of D65, about 0.9505.
            double[] white = gamut.ToXYZ(1, 1, 1);
            Assert.Equal(0.3127 / 0.3290, white[0], 9);
            Assert.Equal(1, white[1], 9);
            // Red alone carries 0.2126 of the luminance.
            Assert.Equal(0.2126, gamut.ToXYZ(1, 0, 0)[1], 3);

            // The chart frame places white at a height of 100.
            Point3D whiteInChart = new GamutFrame(gamut).ToChartPoint(new double[] { 1, 1, 1 });
            Assert.Equal(100, whiteInChart.Z, 6);
        }

        [Fact]
        public void UniformityCellsTakeReadingsByPatternIndexAndCompareWithTheCentre()
        {
            var grid = new UniformityDataSet(3, 3);
            // Readings go to cells by PatternIndex. Two readings share cell 0, and the later one
            // (Y 80) is kept. Index 9 lies outside a 3 by 3 grid and must not break the load.
            grid.Load(new[] { Point(4, 95, 100, 109), Point(0, 90, 90, 100), Point(0, 76, 80, 87), Point(9, 1, 1, 1) });

            // In a 3 by 3 grid the centre is cell 4, at row 1, column 1.
            Assert.Same(grid.Collections[4], grid.Center);
            // 80 is cell 0's Y over the centre's Y of 100.
            Assert.Equal(80, grid.Collections[0].LuminancePercent, 9);
            Assert.True(grid.Collections[0].CenterDeltaEs.dE2000 > 0);
            // A cell with no reading has no difference from the centre.
            Assert.Null(grid.Collections[1].CenterDeltaEs);

            // Row 2, column 1 is cell 2 × 3 + 1 = 7, so the selection moves off the centre.
            grid.CurrentRow = 2;
            grid.CurrentCol = 1;
            Assert.True(grid.Collections[7].IsSelected);
            Assert.False(grid.Collections[4].IsSelected);
        }

        [Fact]
        public void UniformityWindowFollowsTheDataOfItsLayout()
        {
            var app = new TestAppContext();
            app.StartNewWorkFlow("Calibration");
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var window = new UniformityWindow();
            layout.ChildWindows.Add(window);
            ((DataHistory)layout.SelectedHistory).calContext.AddMeasurement(RunType.NONE, Point(4, 95, 100, 109));
            // A reading with pattern index 4 lands in the centre of the window's starting grid.
            Assert.Equal(100, window.DataSet.Center.Luminance);

            // Five columns rebuild the grid: cell 4 is no longer the centre, yet it still holds
            // the reading, so the data is loaded again rather than lost.
            window.TotalCols = 5;
            Assert.Equal(0, window.DataSet.Center.Luminance);
            Assert.Equal(100, window.DataSet.Collections[4].Luminance);
        }

        [Fact]
        public void LineChartSeriesFollowTheDataAndStyleOfTheirWindow()
        {
            var app = new TestAppContext();
            app.StartNewWorkFlow("Calibration");
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var scatter = new ScatterChartWindow();
            var line = new LineChartWindow();
            layout.ChildWindows.Add(scatter);
            layout.ChildWindows.Add(line);
            // The view model is taken before the settings change, so the same object must follow
            // those changes.
            IBarLineColumnVM vm = scatter.LineChartVM;
            SeriesBindingInfo target = vm.TargetBindings.Single(), measured = vm.MeasuredBindings.Single();
            // Measured series bind to the layout history's calContext through the path
            // CurrentDataset.Measurements.
            Assert.Same(((DataHistory)layout.SelectedHistory).calContext, measured.DataBinding.Source);
            Assert.Equal("CurrentDataset.Measurements", measured.DataBinding.Path);
            // The scatter chart plots chromaticity: measured x against y, and target Target_x
            // against Target_y.
            Assert.Equal(new[] { "x", "y", "Target_x", "Target_y" }, new[] { measured.IndependentPath, measured.DependentPath, target.IndependentPath, target.DependentPath });
            Assert.Equal(ChartStyle.PointPlot, measured.SeriesDisplayType);
            // The line chart plots target luminance against pattern index.
            Assert.Equal(new[] { "PatternIndex", "Target_Y" }, new[] { line.LineChartVM.TargetBindings[0].IndependentPath, line.LineChartVM.TargetBindings[0].DependentPath });
            var correlation = new CorrelationChartWindow();
            layout.ChildWindows.Add(correlation);
            // The correlation chart plots target Y against itself as the reference line, and
            // measured Y against target Y.
            Assert.Equal(new[] { "Target_Y", "Target_Y", "Target_Y", "Y" }, new[] { correlation.LineChartVM.TargetBindings[0], correlation.LineChartVM.MeasuredBindings[0] }.SelectMany(b => new[] { b.IndependentPath, b.DependentPath }));

            MeasureDataPoint point = Point(0, 40, 20, 5);
            // Measured points are painted in their own PC_Color, while the target series is gray
            // and needs no point to get its brush.
            Assert.Equal(point.PC_Color, ((SolidBrushInfo)measured.SeriesColorInfo.GetBrush(point, ChartStyle.PointPlot)).Color);
            Assert.Equal(Color.Gray.ToArgb(), ((SolidBrushInfo)target.SeriesColorInfo.GetBrush(null, ChartStyle.Lines)).Color.ToArgb());

            // Changing the window's style updates the series' display type.
            scatter.ChartStyleProp.SelectedStyle = ChartStyle.Line;
            Assert.Equal(ChartStyle.Line, vm.MeasuredBindings.Single().SeriesDisplayType);
            bool cleared = false;
            // A change of orientation must ask for all old series to be cleared before the chart
            // is drawn horizontally.
            vm.ClearAllOldSeriesRequest += (sender, e) => cleared = true;
            scatter.OrientationProp.SelectedOrientation = Orientation.Horizontal;
            Assert.True(cleared);
            Assert.True(vm.IsHorizontal);
        }

        [Fact]
        public void ChartWindowsKeepTheirSettingsWhenSavedAndRestored()
        {
            // 5 rows by 4 columns gives 20 cells after the XML round trip; a fresh ANSI window
            // restores with 16, a 4 by 4 grid.
            var uniformity = (UniformityWindow)new UniformityWindow { TotalRows = 5, TotalCols = 4 }.GetXMLData().Restore();
            Assert.Equal(20, uniformity.DataSet.Collections.Count);
            Assert.Equal(16, ((ANSIWindow)new ANSIWindow().GetXMLData().Restore()).DataSet.Collections.Count);

            var cie3D = new CIE_3D_Window();
            // Outline type and camera yaw are set before saving, to check that they survive.
            cie3D.OutlineProp.OutlineType = GamutOutlineTypes.TriangleMesh;
            cie3D.Camera.Yaw = 10;
            cie3D = (CIE_3D_Window)cie3D.GetXMLData().Restore();
            Assert.Equal(10, cie3D.Camera.Yaw);
            Assert.Equal(GamutOutlineTypes.TriangleMesh, cie3D.OutlineProp.OutlineType);

            var bar = new BarChartWindow();
            bar.ChartStyleProp.SelectedStyle = ChartStyle.BarPlot;
            // The axis maximum and the trend line colour, stored as ARGB, are read back after
            // restoring, the colour through TrendColor.
            bar.AxisProp.Y.Max = 120;
            bar.TrendLines.Add(new TrendLineInfo { TrendValue = 100, TrendArgb = Color.Red.ToArgb() });
            bar = (BarChartWindow)bar.GetXMLData().Restore();
            Assert.Equal(ChartStyle.BarPlot, bar.ChartStyleProp.SelectedStyle);
            Assert.Equal(120, bar.AxisProp.Y.Max);
            Assert.Equal(Color.Red.ToArgb(), bar.TrendLines.Single().TrendColor.ToArgb());
            // Defaults survive as well: the CIE chart's Y axis ends at 0.9 and the spectrum's X
            // axis is titled nm.
            Assert.Equal(0.9, ((CIE_ChartWindow)new CIE_ChartWindow().GetXMLData().Restore()).AxisProp.Y.Max);
            Assert.Equal("nm", ((SpectrumWindow)new SpectrumWindow().GetXMLData().Restore()).AxisProp.X.AxisTitle);
        }

        [Fact]
        public void SpectrumTargetIsTheReferenceWhiteSpectrum()
        {
            // The target series binds directly to a list of spectral points.
            var spd = (System.Collections.Generic.IEnumerable<SpectralPoint>)new SpectrumWindow().CurrentChartVM.TargetBindings.Single().DataBinding.Source;
            // The reference white is 100 at 560 nm and runs to 780 nm.
            Assert.Equal(100, spd.Single(p => p.Wavelength == 560).Power);
            Assert.Equal(780, spd.Last().Wavelength);
        }

        [Fact]
        public void SpectrumMeasuredSeriesFollowsTheCurrentPoint()
        {
            var app = new TestAppContext();
            app.StartNewWorkFlow("Calibration");
            Layout layout = app.CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var window = new SpectrumWindow();
            layout.ChildWindows.Add(window);
            SpectrumVM vm = window.CurrentChartVM;
            Assert.Same(vm, vm.MeasuredBindings.Single().DataBinding.Source);
            Assert.Empty(vm.MeasuredSpectrum);

            MeasureDataPoint point = Point(0, 95, 100, 109);
            // 81 samples of i/1000, and the point at 580 nm is expected to hold sample 40, 0.04.
            point.Spectrum = Enumerable.Range(0, 81).Select(i => i / 1000.0).ToArray();
            ((DataHistory)layout.SelectedHistory).calContext.AddMeasurement(RunType.NONE, point);
            Assert.Equal(0.04, vm.MeasuredSpectrum.Single(p => p.Wavelength == 580).Power, 9);

            ((DataHistory)layout.SelectedHistory).calContext.AddMeasurement(RunType.NONE, Point(1, 1, 1, 1));
            // A reading without a spectrum empties the measured series.
            Assert.Empty(vm.MeasuredSpectrum);
        }

        [Fact]
        public void ChartDefinitionsReadFromTheirFileAndAFaultyFileIsNamed()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<ArrayOfChartPropertiesDefinition><ChartPropertiesDefinition IconImage=\"line.png\" EngUS=\"Line\" HelpDoc=\"line.htm\" /></ArrayOfChartPropertiesDefinition>");
            // The file's attributes land in lower-case properties.
            ChartPropertiesDefinition definition = ChartPropertiesDefinition.ReadInXML(file).Single();
            Assert.Equal(new[] { "line.png", "Line", "line.htm" }, new[] { definition.iconimage, definition.engus, definition.helpdoc });

            File.WriteAllText(file, "<ArrayOfChartPropertiesDefinition>");
            // Malformed XML raises a plain Exception whose message is the file path, which names
            // the faulty file.
            Assert.Equal(file, Assert.Throws<Exception>(() => ChartPropertiesDefinition.ReadInXML(file)).Message);
            File.Delete(file);
        }

        [Fact]
        public void AnsiContrastIsMeanWhiteOverMeanBlack()
        {
            var grid = new UniformityDataSet(4, 4);
            // An empty grid reports a contrast of 0.
            Assert.Equal(0, grid.AnsiContrast);
            // White cells read 100 plus their index and black cells read 0.5, so the contrast is
            // the mean white Y divided by 0.5.
            grid.Load(Enumerable.Range(0, 16).Select(i => Point(i, 0, grid.Collections[i].IsWhite ? 100 + i : 0.5, 0)));
            Assert.Equal(Enumerable.Range(0, 16).Where(i => grid.Collections[i].IsWhite).Average(i => 100.0 + i) / 0.5, grid.AnsiContrast, 9);
        }
    }
}
