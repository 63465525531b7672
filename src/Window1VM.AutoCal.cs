using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class Window1VM
    {
        partial void OpenLevelsEditor()
        {
            new LevelsEditorAppWindow(Loader) { Owner = Application.Current.MainWindow }.Show();
        }

        partial void OpenDiscIR_Editor()
        {
            new DiscIR_AppWindow().Show();
        }

        /// <summary>
        /// Shows the gamut target editor of the current workflow in a window of its own; closing
        /// it disposes the editor's view model.
        /// </summary>
        partial void OpenGamutTargetEditor()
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
