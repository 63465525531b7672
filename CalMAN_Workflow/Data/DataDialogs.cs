using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Cal.CalIO;
using CalMAN_Workflow;

namespace CalAppPlatform
{
    /// <summary>
    /// The dialogs of the data fields, grids, exports and logic statements.
    /// </summary>
    public partial interface IUI_Provider
    {
        /// <summary>A dialog adding, deleting and editing the user fields of its DataContext.</summary>
        IUserFieldEditor NewUserFieldEditor();

        /// <summary>A dialog picking data histories of parentWorkflow, starting at selectedContexts.</summary>
        ISourceSelector NewSourceSelector(Workflow parentWorkflow, IContextInfo[] selectedContexts, DataSourceMode selectMode);

        /// <summary>A dialog exporting the measured data of history to a file.</summary>
        IDataExportTool NewDataExportTool(DataHistory history, CalAppContext context);
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// How a source selector picks: one history (linked back to where it was), or several.
    /// </summary>
    public enum DataSourceMode
    {
        LinkBack,
        MultiSource
    }

    /// <summary>
    /// The data of a history, shown by where it sits in its workflow.
    /// </summary>
    public class ContextWithLocation
    {
        private readonly Workflow workflow;

        public ContextWithLocation(CalContext context, Workflow workflow)
        {
            Context = context;
            this.workflow = workflow;
        }

        public CalContext Context { get; private set; }

        /// <summary>Category/layout/history of the context, or nothing once it left the workflow.</summary>
        public override string ToString()
        {
            WorkflowContextIndex index;
            return workflow != null && workflow.TryFindIndex(Context, out index) ? index.ToString() : string.Empty;
        }
    }

    public interface ISourceSelector
    {
        /// <summary>The history picked (LinkBack).</summary>
        DataHistory SelectedHistory { get; }

        /// <summary>The contexts picked (MultiSource).</summary>
        ObservableCollection<ContextWithLocation> SelectedContexts { get; }

        DialogResult ShowDialog();
    }

    public interface IUserFieldEditor
    {
        IUserFieldSource DataContext { get; set; }

        DialogResult ShowDialog();
    }

    /// <summary>
    /// Writes the measured data of a history to a file.
    /// </summary>
    public interface IDataExportLogic
    {
        bool DataSave(DataHistory history, bool unattended, string exportOpts, string listRunTypes, string listFields, List<string> userFields);
    }

    public interface IDataExportTool
    {
        IDataExportLogic ExportLogic { get; }

        /// <summary>Exports without asking (see DataExportToolVM.DataSave).</summary>
        void SaveData(bool unattended, string ExportOpts, string ListRunTypes, string ListFields, List<string> userfields);

        DialogResult ShowDialog();
    }
}
