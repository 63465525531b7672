/*
 * Tests reports built from a workflow. Each test builds a two-page workflow with NewContext and
 * turns it into a report, either by loading a saved file or with StartNewReport, then checks what
 * the report pages show. Report pages are expected to refer to the data histories of the live
 * workflow rather than to copies, so several assertions use Assert.Same against workflow objects.
 * The round-trip test writes into a random temporary folder and deletes the whole folder at the
 * end. The available-reports test writes into the context's report and user folders and deletes
 * only its own two files.
 */
using System.IO;
using System.Linq;
using Cal.CalIO;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Builds a calibration workflow whose first category has two layouts, Grayscale and Gamut.
        /// The first layout holds one label window. The second gets a second data history, which
        /// becomes its selection, so tests can tell a page's selected history apart from the
        /// default at index 0.
        /// </summary>
        private static CalAppContext NewContext()
        {
            var context = new TestAppContext();
            context.StartNewWorkFlow("Calibration");
            LayoutCategory category = context.CurrentWorkflow.LayoutCategories[0];
            category.Layouts[0].TitleProp.Title = "Grayscale";
            category.Layouts[0].ChildWindows.Add(new LabelWindow());
            category.AddNewLayout();
            category.Layouts[1].TitleProp.Title = "Gamut";
            category.Layouts[1].AddNewDataHistory();
            category.Layouts[1].SelectedHistory = category.Layouts[1].History[1];
            return context;
        }

        [Fact]
        public void Template_LoadSaveRoundTripKeepsPagesAndTheirData()
        {
            CalAppContext context = NewContext();
            Workflow workflow = context.CurrentWorkflow;
            // A random folder name keeps test runs apart, and the finally block deletes the folder
            // with every file written below it.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string template = Path.Combine(folder, "Template" + WorkflowLoadSave.WorkflowExtension);
            string saved = Path.Combine(folder, "Saved" + WorkflowLoadSave.ReportExtension);
            try
            {
                // The file is written as a plain workflow and then loaded as a report, so
                // LoadReportFromFile must accept the workflow extension and make one page per
                // layout.
                WorkflowLoadSave.WriteWorkflow(workflow, template, WorkflowSaveRestoreTypes.XML_Workflow, false);
                Assert.True(context.LoadReportFromFile(template));
                ReportWorkflow report = context.CurrentReport;
                Report pages = report.SelectedReport;
                Assert.Equal(template, report.OriginalWorkflowBaseFullPath);
                Assert.Equal(new[] { "Grayscale", "Gamut" }, pages.History.Select(p => p.TitleProp.Title));
                // Each page shows the selected history of the current workflow's layout at its place.
                Assert.Same(workflow.LayoutCategories[0].Layouts[1].History[1], ((ReportPage)pages.History[1]).SelectedHistory);
                Assert.Equal(ChildWindowTypes.Label, pages.History[0].ChildWindows.Single().ItemType);
                // The page holds its own label window rather than the workflow's instance, so
                // editing the report's layout leaves the workflow untouched.
                Assert.NotSame(workflow.LayoutCategories[0].Layouts[0].ChildWindows[0], pages.History[0].ChildWindows[0]);
                Assert.False(report.SessionUsedDesignMode);

                // Changing the page orientation sets SessionUsedDesignMode. WriteReport, called
                // with true, clears that flag again, as the next assertion expects.
                pages.PageSizeProp.IsLandscape = true;
                Assert.True(report.SessionUsedDesignMode);
                WorkflowLoadSave.WriteReport(report, saved, true);
                Assert.False(report.SessionUsedDesignMode);

                Assert.True(context.LoadReportFromFile(saved));
                Report loaded = context.CurrentReport.SelectedReport;
                Assert.NotSame(pages, loaded);
                Assert.Equal(saved, context.CurrentReport.OriginalWorkflowBaseFullPath);
                // The landscape setting survives the save, and the reloaded page reports a width
                // of 1056.
                Assert.Equal(1056, loaded.PageSizeProp.PageWidth);
                Assert.Equal(new[] { "Grayscale", "Gamut" }, loaded.History.Select(p => p.TitleProp.Title));
                Assert.Same(workflow.LayoutCategories[0].Layouts[1].History[1], ((ReportPage)loaded.History[1]).SelectedHistory);

                // Without pulling, a loaded report shows no data until the workflow's data is imported.
                Assert.True(context.LoadReportFromFile(saved, WorkflowSaveRestoreTypes.None));
                // After a load with WorkflowSaveRestoreTypes.None, the first page has no selected
                // history. ImportData then links it to history 0 of the Grayscale layout, whose
                // selection NewContext never changed.
                var first = (ReportPage)context.CurrentReport.SelectedReport.History[0];
                Assert.Null(first.SelectedHistory);
                workflow.ReportsManager.ImportData();
                Assert.Same(workflow.LayoutCategories[0].Layouts[0].History[0], first.SelectedHistory);
                // The page's child windows are restored through the report's queue. After
                // StartQueue runs, the page is expected to hold its one label window.
                context.CurrentReport.RestoreQueue.StartQueue();
                Assert.Single(first.ChildWindows);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReportPage_FieldsChartsAndVisibilityReadThePagesOwnData()
        {
            CalAppContext context = NewContext();
            LayoutCategory category = context.CurrentWorkflow.LayoutCategories[0];
            // Adds one measurement to the Gamut layout's selected history. The field reads Y and
            // expects 16, the middle value passed here, so the field, the chart and the pass/fail
            // check each have one value to read.
            var point = new MeasureDataPoint();
            point.SetMeasured(15, 16, 17);
            ((DataHistory)category.Layouts[1].SelectedHistory).calContext.AddMeasurement(RunType.NONE, point);
            // Category 0 and Layout 1 point both sources at the Gamut layout, whose selected
            // history holds the measurement added above.
            var gamutSource = new DataSourceLocation { Category = 0, Layout = 1, History = -1 };
            var field = new DataFieldWindow();
            field.ChartSourceProp.Locations.Add(gamutSource);
            var chart = new LineChartWindow();
            chart.DataSourceProp.Locations.Add(gamutSource);
            category.Layouts[0].ChildWindows.Add(field);
            category.Layouts[0].ChildWindows.Add(chart);
            DataProviderSource data = field.FieldChooserProp.MyDataSource;
            data.CurrentPropertyName = data.PropertyNames.Single(n => n.Key == "Y");
            // Compares Y from the Gamut layout against the constant 10. With Y at 16 and Greater
            // as the operator, the check evaluates to true.
            var check = new PassFailDataFieldEvaluator(context, context.CurrentWorkflow, category.Layouts[1], null) { Operator = CompareOperators.Greater, StaticValue = "10" };
            data = check.LeftFieldContext.FieldChooserProp.MyDataSource;
            data.CurrentPropertyName = data.PropertyNames.Single(n => n.Key == "Y");

            // The report starts only after the windows and the measurement exist, so its pages are
            // built from that state.
            context.StartNewReport();
            ReportPage[] pages = context.CurrentReport.SelectedReport.History.Cast<ReportPage>().ToArray();
            // The check's saved node becomes page 1's visibility rule, and the assertion below
            // expects it to evaluate against that page's data.
            pages[1].VisibilityProp.StatementNode = check.GetSavedPropertyNode();
            // Switching the workflow's selection to Grayscale shows that the page values do not
            // depend on which layout the workflow currently has selected.
            category.SelectedLayout = category.Layouts[0];

            // Index 0 is the label added by NewContext, so the field and the chart sit at indexes
            // 1 and 2 on the page.
            Assert.Equal(MeasureDataPoint.Format(16), ((DataFieldWindow)pages[0].ChildWindows[1]).CurrentDataField.ValueAsString);
            Assert.Single(((LineChartWindow)pages[0].ChildWindows[2]).Measurements);
            Assert.True(pages[1].VisibilityProp.Statement.IsTrue);
        }

        [Fact]
        public void ReportSources_OnePerPageAndTheLastStays()
        {
            CalAppContext context = NewContext();
            context.StartNewReport();
            Report report = context.CurrentReport.SelectedReport;
            // The manager lists one source per report page, each titled after its page.
            var manager = new ReportSourcesManager(report);
            Assert.Equal(new[] { "Grayscale", "Gamut" }, manager.ReportSources.Select(s => s.Title));

            manager.AddReportSource();
            Assert.Equal(3, report.History.Count);
            // After one page is added there are three. Two removals leave one page, at which point
            // CanRemoveSource is false. A third remove call then leaves that last page in place.
            manager.RemoveReportSource(manager.ReportSources[0]);
            manager.RemoveReportSource(manager.ReportSources[0]);
            Assert.False(manager.CanRemoveSource);
            manager.RemoveReportSource(manager.ReportSources[0]);
            Assert.Single(report.History);
        }

        [Fact]
        public void AvailableReports_OfferTemplatesTheWorkflowListsAndTheUsersReports()
        {
            CalAppContext context = NewContext();
            // Workflow files in the report path count as licensed templates. Report files in the
            // user's custom reports folder count as the user's own reports.
            Directory.CreateDirectory(context.WFLoadSave.ReportPath);
            string template = Path.Combine(context.WFLoadSave.ReportPath, "Summary" + WorkflowLoadSave.WorkflowExtension);
            string own = Path.Combine(context.ConfigManager.UsersFileInfo.CustReportsDirPath, "Mine" + WorkflowLoadSave.ReportExtension);
            WorkflowLoadSave.WriteWorkflow(context.CurrentWorkflow, template, WorkflowSaveRestoreTypes.XML_Workflow, false);
            WorkflowLoadSave.WriteReport(context.CurrentReport, own, false);
            try
            {
                context.AvailableReports.ForceAvailableReportsUpdate();
                // While the workflow does not list Summary as available, the template shows only
                // in LicensedList and not in Reports.
                Assert.Equal(new[] { "Summary" }, context.AvailableReports.LicensedList.Select(r => r.Name));
                Assert.Equal(new[] { "Mine" }, context.AvailableReports.Reports.Select(r => r.Name));

                // Once the current workflow marks Summary as available, a forced update lists it
                // in Reports ahead of the user's Mine.
                context.CurrentWorkflow.LicensedReportsAvailablity.Add(new Workflow.AvailableReport { Name = "Summary", IsAvailable = true });
                context.AvailableReports.ForceAvailableReportsUpdate();
                Assert.Equal(new[] { "Summary", "Mine" }, context.AvailableReports.Reports.Select(r => r.Name));
            }
            finally
            {
                File.Delete(template);
                File.Delete(own);
            }
        }
    }
}
