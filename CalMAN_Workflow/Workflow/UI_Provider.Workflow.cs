using System.Windows.Forms;
using CalMAN_Workflow;

namespace CalAppPlatform
{
    /// <summary>
    /// The workflow's dialogs and built-in pictures.
    /// </summary>
    public partial interface IUI_Provider
    {
        /// <summary>
        /// A dialog listing the images of workflowParent for import, export, renaming and
        /// deletion.
        /// </summary>
        IWorkflowImageEditor NewWorkflowImageEditor(WorkflowBase workflowParent);

        /// <summary>
        /// A dialog building an action string, starting from actionString.
        /// </summary>
        IActionCreator NewActionCreator(CalAppContext appContext, string actionString);

        /// <summary>
        /// The built-in picture of imageType (file bytes) and its display name; false for a type
        /// without one.
        /// </summary>
        bool GetDefaultImage(WorkflowImageTypes imageType, out byte[] imageData, out string name);
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// The dialog editing a workflow's images.
    /// </summary>
    public interface IWorkflowImageEditor
    {
        DialogResult ShowDialog();
    }

    /// <summary>
    /// The dialog building an action string; ActionStringText holds the result after OK.
    /// </summary>
    public interface IActionCreator
    {
        string ActionStringText { get; }

        DialogResult ShowDialog();
    }
}
