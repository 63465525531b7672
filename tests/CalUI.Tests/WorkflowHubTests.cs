using System;
using System.Linq;
using CalMAN_Workflow;
using Xunit;

namespace CalUI.Tests
{
    public class WorkflowHubTests
    {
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
            Assert.Null(context.AddChildWindow(ChildWindowTypes.Label));

            context.HandleUserRequestedDesignMode(true);
            var kinds = new[] { ChildWindowTypes.Button, ChildWindowTypes.Label, ChildWindowTypes.Image, ChildWindowTypes.rTextWindow, ChildWindowTypes.Logging };
            ChildWindow[] added = kinds.Select(context.AddChildWindow).ToArray();

            Assert.Equal(new[] { typeof(ActionButtonWindow), typeof(LabelWindow), typeof(ImageWindow), typeof(TextWindow), typeof(LoggingWindow) }, added.Select(w => w.GetType()));
            Assert.Equal(kinds, layout.ChildWindows.Select(w => w.ItemType).ToArray());
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, added.Select(w => w.BaseProps.ChildZIndex));
            Assert.Same(added[4], context.ActiveElement);
            Assert.Null(context.AddChildWindow(ChildWindowTypes._1931_Editor));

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
            button.ActionString = "Workflow.Next()";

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
            Assert.Null(button.ButtonVisuals.ImageData);
            workflow.WorkflowImages.Add(new WorkflowImage("pic") { CurrentImageData = new byte[] { 1 } });
            workflow.WorkflowImages.Add(new WorkflowImage("photo") { CurrentImageData = new byte[] { 2 } });
            workflow.WorkflowImages.Add(new WorkflowImage("unused") { CurrentImageData = new byte[] { 3 } });
            workflow.SelectedCategory.SelectedLayout.ChildWindows.Add(button);
            workflow.SelectedCategory.SelectedLayout.ChildWindows.Add(image);

            Assert.Equal(new byte[] { 1 }, button.ButtonVisuals.ImageData);
            Assert.Equal(new byte[] { 2 }, image.ImageVisuals.ImageData);
            WorkflowImageHelper.TrimUnusedImages(workflow);
            Assert.Equal(new[] { "pic", "photo" }, workflow.WorkflowImages.Select(i => i.ID));
        }
    
        [Fact]
        public void LogWindow_ShowsWhatTheLogWrote()
        {
            string mark = Guid.NewGuid().ToString();
            AppLogger.LogMessage(LoggingCategory.Error, mark);
            Assert.Contains(mark, new LoggingWindow().LogText);
        }
    }
}
