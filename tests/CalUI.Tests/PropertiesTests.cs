using System.IO;
using System.Linq;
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

        private static Workflow SaveAndReload(Workflow workflow)
        {
            string path = Path.GetTempFileName();
            try
            {
                WorkflowLoadSave.WriteWorkflow(workflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
                return WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.XML_Workflow);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LayoutProperties_EditsSurviveSaveAndReload()
        {
            Workflow workflow = NewWorkflow(new TestAppContext());
            Layout layout = workflow.LayoutCategories[0].Layouts[0];
            var list = layout.PropertyList;
            list.OfType<PreActionProperty>().Single().PreLogicAction = "Workflow.Next()";
            list.OfType<PostActionProperty>().Single().PostLogicAction = "Meter.Stop()";
            list.OfType<TitleProperty>().Single().Title = "Grayscale";

            Layout loaded = SaveAndReload(workflow).LayoutCategories[0].Layouts[0];

            Assert.Equal("Workflow.Next()", loaded.PreActionProp.PreLogicAction);
            Assert.Equal("Meter.Stop()", loaded.PostActionProp.PostLogicAction);
            Assert.Equal("Grayscale", loaded.TitleProp.Title);
            Assert.Same(loaded.PreActionProp, loaded.PropertyList.OfType<PreActionProperty>().Single());
        }

        [Fact]
        public void PageSize_LandscapeSwapsSidesOnceAndKeepsThem()
        {
            var size = new PageSizeProperty();
            size.IsLandscape = true;
            Assert.Equal(1056, size.PageWidth);
            Assert.Equal(816, size.PageHeight);

            // A width already larger in landscape (as read back from a file) is not swapped again.
            var read = new PageSizeProperty { PageWidth = 1100, PageHeight = 850, IsLandscape = true };
            Assert.Equal(1100, read.PageWidth);
            read.IsLandscape = false;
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
            grid.ReOrder(0, -1);
            Assert.Equal(new[] { "R", "G", "B" }, grid.CurrentRowsAndPositions.Select(r => r.RowName));

            grid.ReOrder(0, 1);
            Assert.Equal(new[] { "G", "R", "B" }, grid.CurrentRowsAndPositions.Select(r => r.RowName));
            Assert.Equal(new[] { 0, 1, 2 }, grid.CurrentRowsAndPositions.Select(r => r.RowIndex));
        }
    }
}
