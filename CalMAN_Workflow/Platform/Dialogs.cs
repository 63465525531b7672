using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A window that shows the progress of a background job on a workflow (loading, saving)
    /// and closes when it ends.
    /// </summary>
    public interface IWorkflowStatusSplash : IDisposable
    {
        /// <summary>
        /// The job: it runs on a worker thread when the window is shown, with a
        /// WorkflowStatusSplashArg as its argument, and sets e.Result true on success.
        /// </summary>
        void SetWork(DoWorkEventHandler workHandler, object arg, WorkflowSaveRestoreTypes restoreType);

        string Status { get; set; }

        bool? CompletedSuccessfully { get; }

        DialogResult ShowDialog();
    }

    /// <summary>
    /// The argument a workflow status job receives.
    /// </summary>
    public class WorkflowStatusSplashArg
    {
        public object arg;
        public IWorkflowStatusSplash sender;
        public WorkflowSaveRestoreTypes restoreType;
    }

    /// <summary>
    /// Asks the user to confirm or change a title (the DataContext's Title).
    /// </summary>
    public interface IPromptTitleConfirm
    {
        object DataContext { get; set; }

        DialogResult ShowDialog();
    }

    /// <summary>
    /// The user's answer when the meter's mode no longer fits its profile.
    /// </summary>
    public enum ProfileModeChangePromptResult
    {
        Cancel,
        NewProfile,
        Reset
    }

    /// <summary>
    /// Asks what to do with a meter profile when the meter's mode changes.
    /// </summary>
    public interface IProfileModeChangePrompt
    {
        ProfileModeChangePromptResult PromptResult { get; }

        DialogResult ShowDialog();
    }
}

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        CalMAN_Workflow.IWorkflowStatusSplash NewWorkflowSplash();
        CalMAN_Workflow.IPromptTitleConfirm NewPromptTitleConfirm();
        CalMAN_Workflow.IProfileModeChangePrompt NewProfileModeChangePrompt();
    }
}
