/*
 * Tests design-mode editing of a hub workflow: adding windows from the tool icons, action buttons,
 * image lookup and trimming, element selection and dirty tracking, a password lock, grid snapping,
 * the bind timer and the log window. NewContext starts a Hub workflow and adds a second layout to
 * its selected category while the first stays selected, so tests can see navigation move between
 * the two. Several tests switch design mode on first, because outside it adding windows is
 * refused.
 */
using System;
using System.IO;
using System.Linq;
using CalAppPlatform;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    [Collection("Simulated devices")]
    public class WorkflowHubTests
    {
        /// <summary>
        /// Answers the design-lock password prompt with whatever Entry holds, so a test can try
        /// wrong and right passwords without a dialog.
        /// </summary>
        private class LockedContext : TestAppContext
        {
            public string Entry;

            protected override string AskDesignLockPassword()
            {
                return Entry;
            }
        }

        private static CalAppContext NewContext()
        {
            var context = new TestAppContext();
            context.StartNewWorkFlow("Hub");
            context.CurrentWorkflow.SelectedCategory.AddNewLayout();
            return context;
        }

        [Fact]
        public void ToolIcon_AddsWindowOfItsKindOnlyInDesignMode()
        {
            CalAppContext context = NewContext();
            Layout layout = context.CurrentWorkflow.SelectedCategory.SelectedLayout;
            // Outside design mode, adding a window is refused and returns null.
            Assert.Null(context.AddChildWindow(ChildWindowTypes.Label));

            context.HandleUserRequestedDesignMode(true);
            var kinds = new[] { ChildWindowTypes.Button, ChildWindowTypes.Label, ChildWindowTypes.Image, ChildWindowTypes.rTextWindow, ChildWindowTypes.Logging };
            // Each kind adds one window to the selected layout in order, at z-indexes 1 to 5, and
            // the last one added becomes the active element.
            ChildWindow[] added = kinds.Select(context.AddChildWindow).ToArray();

            Assert.Equal(new[] { typeof(ActionButtonWindow), typeof(LabelWindow), typeof(ImageWindow), typeof(TextWindow), typeof(LoggingWindow) }, added.Select(w => w.GetType()));
            Assert.Equal(kinds, layout.ChildWindows.Select(w => w.ItemType).ToArray());
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, added.Select(w => w.BaseProps.ChildZIndex));
            Assert.Same(added[4], context.ActiveElement);
            // Even in design mode, this kind is not added and null is returned.
            Assert.Null(context.AddChildWindow(ChildWindowTypes._1931_Editor));

            // Closing a window removes it from the layout and makes the layout the active element.
            added[4].CloseWindow();
            Assert.Equal(4, layout.ChildWindows.Count);
            Assert.Same(layout, context.ActiveElement);
        }

        [Fact]
        public void ActionButton_InDesignModeRunsOnlyWithAlt()
        {
            CalAppContext context = NewContext();
            LayoutCategory category = context.CurrentWorkflow.SelectedCategory;
            context.HandleUserRequestedDesignMode(true);
            var button = (ActionButtonWindow)context.AddChildWindow(ChildWindowTypes.Button);
            // The action string selects the next layout of the category.
            button.ActionString = "Workflow.Next()";

            // In design mode, a click with the flag false leaves the first layout selected. With
            // the flag true the action runs and the second layout becomes selected.
            button.ActionButton_Click(false);
            Assert.Same(category.Layouts[0], category.SelectedLayout);
            button.ActionButton_Click(true);
            Assert.Same(category.Layouts[1], category.SelectedLayout);
        }

        [Fact]
        public void WindowPictures_ComeFromWorkflowImagesAndSurviveTrim()
        {
            Workflow workflow = NewContext().CurrentWorkflow;
            var button = new ActionButtonWindow { ImageID = "pic" };
            var image = new ImageWindow { ImageID = "photo" };
            // Windows take their picture bytes from the workflow's images by ImageID. Before such
            // an image exists, the button has no image data.
            Assert.Null(button.ButtonVisuals.ImageData);
            workflow.WorkflowImages.Add(new WorkflowImage("pic") { CurrentImageData = new byte[] { 1 } });
            workflow.WorkflowImages.Add(new WorkflowImage("photo") { CurrentImageData = new byte[] { 2 } });
            workflow.WorkflowImages.Add(new WorkflowImage("unused") { CurrentImageData = new byte[] { 3 } });
            workflow.SelectedCategory.SelectedLayout.ChildWindows.Add(button);
            workflow.SelectedCategory.SelectedLayout.ChildWindows.Add(image);

            Assert.Equal(new byte[] { 1 }, button.ButtonVisuals.ImageData);
            Assert.Equal(new byte[] { 2 }, image.ImageVisuals.ImageData);
            // Trimming drops images that no window refers to and keeps the others in their
            // original order.
            WorkflowImageHelper.TrimUnusedImages(workflow);
            Assert.Equal(new[] { "pic", "photo" }, workflow.WorkflowImages.Select(i => i.ID));
        }
    
        [Fact]
        public void SelectingElementsAndReadingTheirHelp_LeavesAnUntouchedWorkflowUnchanged()
        {
            CalAppContext context = NewContext();
            context.HandleUserRequestedDesignMode(true);
            ChildWindow label = context.AddChildWindow(ChildWindowTypes.Label);
            Workflow workflow = context.CurrentWorkflow;
            Layout layout = workflow.SelectedCategory.SelectedLayout;
            string path = Path.GetTempFileName();
            WorkflowLoadSave.WriteWorkflow(workflow, path, WorkflowSaveRestoreTypes.XML_Workflow, false);
            File.Delete(path);

            // Selects the workflow, its category, the layout and the label in turn. Each must
            // become the active element with help content and a non-empty property list.
            foreach (Action select in new Action[] { workflow._Select, workflow.SelectedCategory._Select, layout._Select, label.SelectThisWindow })
            {
                select();
                Assert.NotNull(context.ActiveElement.HelpContent);
                Assert.NotEmpty(context.ActiveElement.PropertyList);
            }
            Assert.False(workflow.IsWorkflowDirty());
            // Setting the layout's help RTF bytes is a real edit, so the workflow must now report
            // itself dirty.
            layout.HelpContent.RTF_File = new byte[] { 1 };
            Assert.True(workflow.IsWorkflowDirty());
        }

        [Fact]
        public void LockedWorkflow_EntersDesignModeOnlyWithThePasswordKeptInItsFile()
        {
            var context = new LockedContext();
            context.StartNewWorkFlow("Locked");
            context.CurrentWorkflow.LockPosProp.IsLocked = true;
            context.CurrentWorkflow.LockPosProp.Password = "secret";
            context.CurrentWorkflow.VersionProp.Version = "1.2";
            // The lock, password and version go through SaveAndReload, so the checks below use the
            // values read back from the file.
            context.CurrentWorkflow = PropertiesTests.SaveAndReload(context.CurrentWorkflow);
            Assert.Equal("1.2", context.CurrentWorkflow.VersionProp.Version);
            IUserInteraction previous = UI_IUserInteraction.Interaction;
            // Any message raised by the password attempts is recorded rather than shown.
            UI_IUserInteraction.Interaction = new StartTests.RecordingInteraction();
            try
            {
                context.Entry = "guess";
                context.HandleUserRequestedDesignMode(true);
                Assert.False(context.CurrentWorkflow.IsInDesignMode);
                context.Entry = "secret";
                context.HandleUserRequestedDesignMode(true);
                Assert.True(context.CurrentWorkflow.IsInDesignMode);
            }
            finally
            {
                UI_IUserInteraction.Interaction = previous;
            }
        }

        [Fact]
        public void MovedWindow_LandsOnTheGridOnlyWhileSnappingIsOn()
        {
            CalAppContext context = NewContext();
            context.HandleUserRequestedDesignMode(true);
            ChildWindow label = context.AddChildWindow(ChildWindowTypes.Label);
            // With snapping off, SnapToGrid leaves the position and size as set.
            label.BaseProps.Left = 33;
            label.BaseProps.Top = 51;
            label.BaseProps.ChildWidth = 305;
            label.SnapToGrid();
            Assert.Equal(33, label.BaseProps.Left);

            // With snapping on, the expected values match rounding to the nearest multiple of 20:
            // 33 becomes 40, 51 becomes 60 and 305 becomes 300. The height, never set in this
            // test, is expected at 200.
            context.CurrentWorkflow.SnapToGrid = true;
            label.SnapToGrid();
            Assert.Equal(new[] { 40.0, 60.0, 300.0, 200.0 }, new[] { label.BaseProps.Left, label.BaseProps.Top, label.BaseProps.ChildWidth, label.BaseProps.ChildHeight });
        }

        [Fact]
        public void BindTimer_WithoutBindsAveragesZero()
        {
            // A timer with no recorded binds reports an average of 0.
            Assert.Equal(0, new WorkflowVisualsManager.createCountTimer().AvgBind);
        }

        [Fact]
        public void LogWindow_ShowsWhatTheLogWrote()
        {
            // A fresh GUID makes the message unique, so finding it shows the window read this log
            // entry and not an earlier one.
            string mark = Guid.NewGuid().ToString();
            AppLogger.LogMessage(LoggingCategory.Error, mark);
            Assert.Contains(mark, new LoggingWindow().LogText);
        }
    }
}
