/*
 * xUnit tests that build a small fixed workflow through a test context and check the model around
 * it: file save and reload, copy and paste of design elements, stacking order, decoding and
 * running of action strings, and the action catalogue. Every test starts from NewContext, so the
 * tree is always "Cat A" holding "First" and "Cat B" holding "Second" and "Third". Tests that
 * write files use a temporary path and delete it in a finally block, so the file is removed even
 * when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class WorkflowModelTests
    {
        /// <summary>
        /// Builds the tree by index and assumes a few things about the model. It relies on
        /// StartNewWorkFlow and AddNewLayoutCategory each giving a category with one layout already
        /// in it, and on AddNewLayout appending at index 1.
        /// </summary>
        private static CalAppContext NewContext()
        {
            var context = new TestAppContext();
            context.StartNewWorkFlow("Calibration");
            Workflow workflow = context.CurrentWorkflow;
            workflow.LayoutCategories[0].TitleProp.Title = "Cat A";
            workflow.LayoutCategories[0].Layouts[0].TitleProp.Title = "First";
            workflow.AddNewLayoutCategory();
            LayoutCategory second = workflow.LayoutCategories[1];
            second.TitleProp.Title = "Cat B";
            second.Layouts[0].TitleProp.Title = "Second";
            second.AddNewLayout();
            second.Layouts[1].TitleProp.Title = "Third";
            return context;
        }

        [Fact]
        public void WorkflowFile_RoundTripKeepsTreeWindowsAndImages()
        {
            // Fills layout "Second" with one text, one button and one image window, plus an image
            // entry the image window refers to by ID, so one save covers child windows, shared
            // images and history.
            Workflow workflow = NewContext().CurrentWorkflow;
            Layout layout = workflow.LayoutCategories[1].Layouts[0];
            var text = new TextWindow { RTF_File = new byte[] { 1, 2, 3 } };
            text.BaseProps.Left = 12;
            text.BaseProps.Top = 34;
            text.BaseProps.ChildWidth = 400;
            layout.ChildWindows.Add(text);
            layout.ChildWindows.Add(new ActionButtonWindow { ActionString = "METER.READSINGLE()" });
            layout.ChildWindows.Add(new ImageWindow { ImageID = "logo" });
            workflow.WorkflowImages.Add(new WorkflowImage("logo") { CurrentImageData = new byte[] { 9, 8 } });
            // Adds a second history to the layout. After loading, the layout should again hold two
            // histories with the first one selected.
            layout.AddNewDataHistory();
            string path = Path.GetTempFileName();
            try
            {
                WorkflowLoadSave.WriteWorkflow(workflow, path, WorkflowSaveRestoreTypes.Full, true);
                // A first byte other than '<' shows that this Full save is not written as plain
                // XML text.
                Assert.NotEqual((byte)'<', File.ReadAllBytes(path)[0]);

                Workflow loaded = WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.Full);

                Assert.Equal(new[] { "Cat A", "Cat B" }, loaded.LayoutCategories.Select(c => c.TitleProp.Title));
                Assert.Equal(new[] { "Second", "Third" }, loaded.LayoutCategories[1].Layouts.Select(l => l.TitleProp.Title));
                Layout loadedLayout = loaded.LayoutCategories[1].Layouts[0];
                Assert.Equal(2, loadedLayout.History.Count);
                Assert.Same(loadedLayout.History[0], loadedLayout.SelectedHistory);
                var loadedText = (TextWindow)loadedLayout.ChildWindows[0];
                Assert.Equal(new byte[] { 1, 2, 3 }, loadedText.RTF_File);
                Assert.Equal(12, loadedText.BaseProps.Left);
                Assert.Equal(34, loadedText.BaseProps.Top);
                Assert.Equal(400, loadedText.BaseProps.ChildWidth);
                // Checks that loading links each child window back to its own layout object and
                // does not leave it unset.
                Assert.Same(loadedLayout, loadedText.WorkflowParent);
                Assert.Equal("METER.READSINGLE()", ((ActionButtonWindow)loadedLayout.ChildWindows[1]).ActionString);
                Assert.Equal(ChildWindowTypes.Image, loadedLayout.ChildWindows[2].ItemType);
                Assert.Equal(new byte[] { 9, 8 }, loaded.WorkflowImages.Single(i => i.ID == "logo").CurrentImageData);
                // A freshly loaded workflow must not count as changed.
                Assert.False(loaded.IsWorkflowDirty());

                // The design alone (a workflow file) leaves each layout one empty history.
                Assert.Single(WorkflowLoadSave.ReadWorkflow(path, WorkflowSaveRestoreTypes.WF_FOLDER).LayoutCategories[1].Layouts[0].History);
                // Changing one position value on a loaded window must make the workflow count as
                // changed again.
                loadedText.BaseProps.Left = 50;
                Assert.True(loaded.IsWorkflowDirty());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadingAWorkflowFile_MakesItTheLastWorkflow()
        {
            CalAppContext context = NewContext();
            string path = Path.GetTempFileName();
            try
            {
                // Saves as XML_Workflow but loads as WF_FOLDER. When loading succeeds, the path is
                // kept in the app settings as LastWorkflowPath.
                WorkflowLoadSave.WriteWorkflow(context.CurrentWorkflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
                Assert.True(context.LoadWorkFlowFromFile(path, WorkflowSaveRestoreTypes.WF_FOLDER));
                Assert.Equal(path, context.CurrentAppSettings.UI_Preferences.LastWorkflowPath);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CopyPaste_ChildWindowAndLayoutAreIndependentCopies()
        {
            Layout layout = NewContext().CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var text = new TextWindow { RTF_File = new byte[] { 5 } };
            text.BaseProps.Left = 70;
            layout.ChildWindows.Add(text);

            // A design element goes through the clipboard by binary serialization.
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            // The window data is serialized before Left is reset to 0. The pasted window still
            // shows 70, so Paste builds the new window from the saved data and not from the live
            // window.
            formatter.Serialize(stream, text.GetXMLData());
            text.BaseProps.Left = 0;
            stream.Position = 0;
            // Paste adds a new window to the same layout, so after it the layout holds the
            // original window at index 0 and the copy at index 1.
            text.Paste((ChildWindowSaved)formatter.Deserialize(stream));

            Assert.Equal(2, layout.ChildWindows.Count);
            var pasted = (TextWindow)layout.ChildWindows[1];
            Assert.NotSame(text, pasted);
            Assert.Equal(70, pasted.BaseProps.Left);
            Assert.Equal(new byte[] { 5 }, pasted.RTF_File);

            layout.AddNewDataHistory();
            LayoutCategory category = (LayoutCategory)layout.Parent;
            // Copies a whole layout from its XML_Workflow save data. The copy gets its own window
            // objects, and it has only one history even though the source layout has two, because
            // the design-only data carries no recorded history.
            category.AddNewLayout(layout.GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow));
            Layout copy = category.Layouts[1];
            Assert.Equal(2, copy.ChildWindows.Count);
            Assert.NotSame(text, copy.ChildWindows[0]);
            Assert.Single(copy.History);
        }

        [Fact]
        public void ChildWindow_StackingOrder()
        {
            Layout layout = NewContext().CurrentWorkflow.LayoutCategories[0].Layouts[0];
            var windows = new[] { new LabelWindow(), new LabelWindow(), new LabelWindow() };
            foreach (LabelWindow window in windows)
            {
                layout.ChildWindows.Add(window);
                // Bringing each newly added window to the front gives z-indexes 1, 2 and 3 in the
                // order the windows were added.
                window.BringToFront();
            }
            Assert.Equal(new[] { 1, 2, 3 }, windows.Select(w => w.BaseProps.ChildZIndex));

            // SendToBack puts the last window at 0 and resets its trigger shift to 0, while the
            // other two windows keep 1 and 2.
            windows[2].SendToBack();
            Assert.Equal(new[] { 1, 2, 0 }, windows.Select(w => w.BaseProps.ChildZIndex));
            Assert.Equal(0, windows[2].BaseProps.ChildZIndexTriggerShift);
        }

        [Fact]
        public void ActionString_DecodesAndDispatchesEachCommand()
        {
            var context = (TestAppContext)NewContext();
            // Creating a DecodedAppAction only decodes the text: the agent and action are parsed
            // by name, and the text inside the brackets becomes the list of arguments.
            var meterAction = new DecodedAppAction("METER.READSINGLEGRAYSCALE(30)", context, null, null);

            // Commands are separated by ';'. The empty segments and "Nonsense" must not stop the
            // valid ones, and agent names match in any case. Opening Cat B/Second and then running
            // NEXT should leave "Third" selected and active.
            AppActions.PerformAction("OPTIONS.SHOW_PREFERENCES(); Nonsense ;;Workflow.OpenlayoutFile(Cat B,Second);WORKFLOW.NEXT()", context, null);

            Assert.Equal(MeterActions.ReadSingleGrayscale, meterAction.Action);
            Assert.Equal(new[] { "30" }, meterAction.Arguments);
            Assert.Equal(1, context.WindowsShown);
            Assert.Equal("Third", context.CurrentWorkflow.SelectedCategory.SelectedLayout.TitleProp.Title);
            Assert.Same(context.CurrentWorkflow.SelectedCategory.SelectedLayout, context.ActiveElement);

            var display = new DecodedAppAction("DISPLAYACTION.AUTO_CAL_CURRENT()", context, null, null);
            Assert.Equal(ActionAgents.Display, display.Agent);
            Assert.Equal(DisplayActions.AutoCalCurrent, display.Action);
            Assert.Empty(display.Arguments);
            // A command with no brackets still decodes to its action.
            Assert.Equal(ApplicationShellActions.OpenMeterInitPanel, new DecodedAppAction("APPLICATION_SHELL.OpenMeterInitPanel", context, null, null).Action);
            // An action name the agent does not know raises FormatException.
            Assert.Throws<FormatException>(() => new DecodedAppAction("Meter.Fly()", context, null, null));
        }

        [Fact]
        public void ActionCatalogue_ListsEveryAgentWithItsCategories()
        {
            ActionableObject[] agents = ActionableObject.GetActions();

            // Every agent in the catalogue must offer at least one action after filtering.
            Assert.All(agents, a => Assert.NotEmpty(a.FilteredObjectActions));
            aoAction open = agents.Single(a => a.Command == ActionAgents.Workflow.ToString()).AllObjectActions.Single(a => a.Command == WorkflowActions.OpenlayoutFile.ToString());
            Assert.Equal("Navigation", open.Category);
        }
    }
}
