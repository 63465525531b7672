using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class Window1VM
    {
        public override void ShowLevelsEditor()
        {
            new LevelsEditorAppWindow(Loader) { Owner = Application.Current.MainWindow }.Show();
        }

        public override void ShowDiscIR_Editor()
        {
            new DiscIR_AppWindow().Show();
        }

        /// <summary>
        /// Shows the gamut target editor of the current workflow in a window of its own; closing
        /// it disposes the editor's view model.
        /// </summary>
        public override void ShowGamutTargetEditor()
        {
            var editor = new GamutEditorContext { GamutVM = new GamutTargetEditorVM(this, CurrentWorkflow) };
            var window = new Window { Title = Localizer.LOC("GamutTargetEditor"), Content = new GamutTargetEditor { DataContext = editor }, Width = 600, Height = 450, Owner = Application.Current.MainWindow };
            window.Closed += (s, e) => editor.GamutVM.Dispose();
            window.Show();
        }

        private class GamutEditorContext : IGamutTargetDataContext
        {
            public GamutTargetEditorVM GamutVM { get; set; }
        }
    }
}
