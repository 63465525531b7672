/*
 * Checks workflow and report properties. It tests that layout and child-window property edits
 * survive an XML workflow save and reload, and that layout pre- and post-actions run when a layout
 * is entered and left. It also tests the rules for page size, data grid row order, data provider
 * fields, data source locations and report page count. Most tests start a workflow on a fresh
 * TestAppContext through NewWorkflow, and SaveAndReload round-trips a workflow through a temporary
 * file.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class PropertiesTests
    {
        private static Workflow NewWorkflow(CalAppContext context)
        {
            context.StartNewWorkFlow("Props");
            return context.CurrentWorkflow;
        }

        internal static Workflow SaveAndReload(Workflow workflow)
        {
            string path = Path.GetTempFileName();
            try
            {
                // Only the XML workflow form is written, without the data flag.
                WorkflowLoadSave.WriteWorkflow(workflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
                return WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.XML_Workflow);
            }
            finally
            {
                // The temporary file is deleted even if reading it back throws.
                File.Delete(path);
            }
        }

        [Fact]
        public void LayoutAndWindowProperties_EditsSurviveSaveAndReload()
        {
            Workflow workflow = NewWorkflow(new TestAppContext());
            Layout layout = workflow.LayoutCategories[0].Layouts[0];
            var list = layout.PropertyList;
            // The edits go through the objects found in the property lists, which the reloaded
            // layout exposes through its named properties.
            list.OfType<PreActionProperty>().Single().PreLogicAction = "Workflow.Next()";
            list.OfType<PostActionProperty>().Single().PostLogicAction = "Meter.Stop()";
            list.OfType<TitleProperty>().Single().Title = "Grayscale";
            var label = new LabelWindow();
            layout.ChildWindows.Add(label);
            label.PropertyList.OfType<TextAlignmentProperty>().Single().TextAlignment = TextAlignment.Center;
            label.PropertyList.OfType<BaseChildWindowProperties>().Single().IsLocked = true;

            Layout loaded = SaveAndReload(workflow).LayoutCategories[0].Layouts[0];

            Assert.Equal("Workflow.Next()", loaded.PreActionProp.PreLogicAction);
            Assert.Equal("Meter.Stop()", loaded.PostActionProp.PostLogicAction);
            Assert.Equal("Grayscale", loaded.TitleProp.Title);
            // After reload, the property list and PreActionProp hold the same object.
            Assert.Same(loaded.PreActionProp, loaded.PropertyList.OfType<PreActionProperty>().Single());
            var loadedLabel = (LabelWindow)loaded.ChildWindows.Single();
            Assert.Equal(TextAlignment.Center, loadedLabel.TextAlignmentProp.TextAlignment);
            Assert.True(loadedLabel.BaseProps.IsLocked);
        }

        [Fact]
        public void LayoutActions_RunWhenTheLayoutIsEnteredAndLeft()
        {
            var context = new TestAppContext();
            Workflow workflow = NewWorkflow(context);
            LayoutCategory category = workflow.LayoutCategories[0];
            category.AddNewLayout();
            Layout first = category.Layouts[0], second = category.Layouts[1];
            second.PreActionProp.PreLogicAction = "Workflow.ToggleShowGrid()";
            first.PostActionProp.PostLogicAction = "Workflow.ToggleDesignMode()";
            bool grid = workflow.ShowGridProp.IsRequested;
            // Selecting the first layout before the switch makes the switch a departure from it.
            category.SelectedLayout = first;

            // Entering the second layout runs its pre action (toggle the grid), and leaving the
            // first runs its post action.
            category.SelectedLayout = second;
            Assert.NotEqual(grid, workflow.ShowGridProp.IsRequested);
            // Design mode reads true after one toggle, so it started off.
            Assert.True(workflow.DesignModeProp.IsRequested);

            category.SelectedLayout = first;
            // Going back runs neither action, because the second layout has no post action and the
            // first has no pre action, so the grid stays toggled.
            Assert.NotEqual(grid, workflow.ShowGridProp.IsRequested);
        }

        [Fact]
        public void PageSize_LandscapeSwapsSidesOnceAndKeepsThem()
        {
            var size = new PageSizeProperty();
            size.IsLandscape = true;
            Assert.Equal(1056, size.PageWidth);
            // Turning on landscape swaps the default width and height.
            Assert.Equal(816, size.PageHeight);

            // A width already larger in landscape (as read back from a file) is not swapped again.
            var read = new PageSizeProperty { PageWidth = 1100, PageHeight = 850, IsLandscape = true };
            Assert.Equal(1100, read.PageWidth);
            read.IsLandscape = false;
            // Switching back to portrait swaps the sides once more.
            Assert.Equal(850, read.PageWidth);
        }

        [Fact]
        public void DataGridRows_ReOrderStaysWithinTheRowsAndRenumbers()
        {
            var grid = new DataGridProperty();
            foreach (string name in new[] { "R", "G", "B" })
            {
                grid.CurrentRowsAndPositions.Add(new DataTableRowState { RowName = name });
            }

            grid.ReOrder(2, 3);
            // Moves to or from indexes outside 0 to 2 are ignored, so the order is unchanged.
            grid.ReOrder(0, -1);
            Assert.Equal(new[] { "R", "G", "B" }, grid.CurrentRowsAndPositions.Select(r => r.RowName));

            grid.ReOrder(0, 1);
            Assert.Equal(new[] { "G", "R", "B" }, grid.CurrentRowsAndPositions.Select(r => r.RowName));
            // Moving row 0 to position 1 swaps R and G, and every RowIndex is renumbered to match
            // its position.
            Assert.Equal(new[] { 0, 1, 2 }, grid.CurrentRowsAndPositions.Select(r => r.RowIndex));
        }

        [Fact]
        public void DataProvider_ChosenFieldSurvivesSavingAndReadsItsValue()
        {
            var context = new TestAppContext();
            Workflow workflow = NewWorkflow(context);
            workflow.UserFieldSource.UserFields.Add(new StringUserField("Operator") { Value = "Ann" });
            var field = new DataProviderProperty { PropSource = new BasicDataFieldProviderSource(context, null) };
            field.MyDataSource = field.Providers.Single(p => p.ProviderName == "USER_FIELDS");
            // The user-field provider offers one property, the Operator field added above.
            field.MyDataSource.CurrentPropertyName = field.MyDataSource.PropertyNames.Single();

            var serializer = new XmlSerializer(typeof(DataProviderProperty));
            var text = new StringWriter();
            serializer.Serialize(text, field);
            var loaded = (DataProviderProperty)serializer.Deserialize(new StringReader(text.ToString()));
            // The loaded object gets a provider source again before its value is read.
            loaded.PropSource = new BasicDataFieldProviderSource(context, null);

            Assert.Equal("USER_FIELDS", loaded.MyDataSource.ProviderName);
            Assert.Equal("Ann", loaded.MyDataSource.PropertyValue.ValueAsString);
        }

        [Fact]
        public void DataSource_LocationsFollowTheWorkflowAndSkipWhatIsGone()
        {
            var context = new TestAppContext();
            Workflow workflow = NewWorkflow(context);
            Layout layout = workflow.LayoutCategories[0].Layouts[0];
            DataHistory second = layout.AddNewDataHistory();
            var source = new DataSourceProperty();
            source.Locations.Add(new DataSourceLocation { Category = 0, Layout = 0, History = 0 });
            source.Locations.Add(new DataSourceLocation { Category = 0, Layout = 0, History = -1 });
            // An explicit history 0, a History of −1, and a layout index with no layout behind it.
            source.Locations.Add(new DataSourceLocation { Category = 0, Layout = 5, History = 0 });
            layout.SelectedHistory = second;

            IContextInfo[] contexts = source.GetContexts(workflow);

            // The result follows the order of the locations: history 0, then the selected (second)
            // history for −1. The missing layout is skipped.
            Assert.Equal(new IContextInfo[] { ((DataHistory)layout.History[0]).calContext, second.calContext }, contexts);
        }

        [Fact]
        public void PageCount_AddsNumberedPagesAndKeepsTheLast()
        {
            var report = new Report();
            var pages = new PageCountProperty(report);
            pages.AddReportPage();
            pages.AddReportPage();
            // After two pages are added, the second history entry is the selected one.
            Assert.Same(report.History[1], report.SelectedHistory);

            pages.RemoveReportPage();
            pages.RemoveReportPage();

            Assert.Single(report.History);
            // Two removals leave exactly one page, and that page is selected.
            Assert.Same(report.History[0], report.SelectedHistory);
        }
    }
}
