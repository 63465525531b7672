using System;
using System.IO;
using System.Windows.Forms;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The workflow side of the application context: the current workflow and active element,
    /// loading and saving workflows, design mode, panel requests and the Workflow and DataSet
    /// actions.
    /// </summary>
    public partial class CalAppContext
    {
        public static readonly SimpleDependencyProperty CurrentWorkflowProperty = SimpleDependencyProperty.Register("CurrentWorkflow", typeof(Workflow), typeof(CalAppContext), CurrentWorkflowChanged);
        public static readonly SimpleDependencyProperty ActiveElementProperty = SimpleDependencyProperty.Register("ActiveElement", typeof(IActivate), typeof(CalAppContext));

        private WorkflowLoadSave wfLoadSave;

        /// <summary>
        /// Raised to ask the main window for a panel (see MakeChildWindowRequest).
        /// </summary>
        public event Action<ChildWindow, ChildWindowRequestType> ChildWindowRequested;

        public Workflow CurrentWorkflow
        {
            get { return (Workflow)GetValue(CurrentWorkflowProperty); }
            set { SetValue(CurrentWorkflowProperty, value); }
        }

        /// <summary>
        /// The element whose properties and help the panels show.
        /// </summary>
        public IActivate ActiveElement
        {
            get { return (IActivate)GetValue(ActiveElementProperty); }
            set { SetValue(ActiveElementProperty, value); }
        }

        public WorkflowLoadSave WFLoadSave
        {
            get { return wfLoadSave ?? (wfLoadSave = new WorkflowLoadSave(this)); }
        }

        /// <summary>
        /// The tree entry last copied; pasting adds a copy of it as it is then.
        /// </summary>
        public WorkflowComponent WorkflowCopyItem { get; set; }

        private static void CurrentWorkflowChanged(SimpleDependencyObject d, SimpleDependencyObject.DependencyPropertyChangedEventArgs e)
        {
            var context = (CalAppContext)d;
            var oldWorkflow = e.OldValue as Workflow;
            var workflow = e.NewValue as Workflow;
            if (oldWorkflow != null)
            {
                oldWorkflow.AppContext = null;
            }
            if (workflow != null)
            {
                workflow.AppContext = context;
                CheckBoxProperty.WorkflowContext = context;
            }
            context.ActiveElement = workflow == null || workflow.SelectedCategory == null ? (IActivate)workflow : workflow.SelectedCategory.SelectedLayout;
        }

        /// <summary>
        /// Asks the main window to open a panel: the given one, or for a null window the
        /// property panel (Main) or help panel (GenericHelp) of the active element.
        /// </summary>
        public void MakeChildWindowRequest(ChildWindow window, ChildWindowRequestType requestType)
        {
            if (window == null)
            {
                window = requestType == ChildWindowRequestType.GenericHelp ? ChildWindow.HelpPanel : ChildWindow.PropertyPanel;
            }
            Action<ChildWindow, ChildWindowRequestType> handler = ChildWindowRequested;
            if (handler != null)
            {
                handler(window, requestType);
            }
        }

        /// <summary>
        /// Adds a new window of the given kind to the selected layout, in design mode only: at
        /// the layout's top left, above the other windows, and made the active element. Null
        /// when none is added.
        /// </summary>
        public ChildWindow AddChildWindow(ChildWindowTypes itemType)
        {
            Workflow workflow = CurrentWorkflow;
            Layout layout = workflow == null || !workflow.IsInDesignMode || workflow.SelectedCategory == null ? null : workflow.SelectedCategory.SelectedLayout;
            ChildWindow window = layout == null ? null : ChildWindow.Create(itemType);
            if (window != null)
            {
                layout.ChildWindows.Add(window);
                window.BringToFront();
                window.SelectThisWindow();
            }
            return window;
        }

        /// <summary>
        /// Replaces the current workflow by a new one with one category and layout, after
        /// offering to save changes. Without a title, the user confirms the default one.
        /// </summary>
        public void StartNewWorkFlow(string title)
        {
            if (ConfirmDiscard())
            {
                Workflow workflow = Workflow.CreateNew(title ?? Localizer.LOC("NEW_WORKFLOW"));
                if (title == null && UI_Provider.Provider != null)
                {
                    IPromptTitleConfirm prompt = UI_Provider.Provider.NewPromptTitleConfirm();
                    prompt.DataContext = workflow.TitleProp;
                    prompt.ShowDialog();
                }
                CurrentWorkflow = workflow;
            }
        }

        /// <summary>
        /// Saves the design of the current workflow to a workflow file the user names.
        /// </summary>
        public void SaveWorkflow(bool encrypted)
        {
            string path;
            Workflow workflow = CurrentWorkflow;
            if (workflow != null && WFLoadSave.PromptFileName(false, WorkflowLoadSave.WorkflowExtension, Path.GetFileNameWithoutExtension(workflow.WorkflowFileName), out path))
            {
                WFLoadSave.SaveWorkflowToFile(workflow, path, WorkflowSaveRestoreTypes.XML_Workflow, encrypted);
            }
        }

        /// <summary>
        /// Saves the current workflow with its data histories to a data file the user names.
        /// </summary>
        public void SaveAsWorkflowWithData()
        {
            string path;
            Workflow workflow = CurrentWorkflow;
            if (workflow != null && WFLoadSave.PromptFileName(false, WorkflowLoadSave.DataExtension, Path.GetFileNameWithoutExtension(workflow.WorkflowFileName), out path))
            {
                WFLoadSave.SaveWorkflowToFile(workflow, path, WorkflowSaveRestoreTypes.Full, true);
            }
        }

        /// <summary>
        /// Loads a workflow file (withData: a data file) the user picks, after offering to save
        /// changes unless suppressSavePrompt.
        /// </summary>
        public void PromptLoadWorkflow(bool withData, bool suppressSavePrompt = false)
        {
            string path;
            if ((suppressSavePrompt || ConfirmDiscard())
                && (withData ? WFLoadSave.PromptCdfxFileName(out path) : WFLoadSave.PromptLoadWorkflowFileName(out path)))
            {
                WFLoadSave.LoadWorkFlowFromFile(path, -1, withData ? WorkflowSaveRestoreTypes.Full : WorkflowSaveRestoreTypes.WF_FOLDER);
            }
        }

        public void LoadWorkFlowFromInfo(WorkflowInfo info)
        {
            LoadWorkFlowFromFile(info.Path, WorkflowSaveRestoreTypes.WF_FOLDER);
        }

        public bool LoadWorkFlowFromFile(string path, WorkflowSaveRestoreTypes loadType)
        {
            return WFLoadSave.LoadWorkFlowFromFile(path, -1, loadType);
        }

        /// <summary>
        /// Turns design mode on or off as the user asked; a locked workflow refuses it unless
        /// the user gives its password.
        /// </summary>
        public void HandleUserRequestedDesignMode(bool isDesignMode)
        {
            Workflow workflow = CurrentWorkflow;
            if (workflow == null)
            {
                return;
            }
            if (isDesignMode && !workflow.LockPosProp.AllowsDesign && !workflow.LockPosProp.Opens(AskDesignLockPassword()))
            {
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("DESIGN_MODE_LOCKED"), string.Empty, MessageBoxIcon.Asterisk);
                isDesignMode = false;
            }
            workflow.DesignModeProp.IsRequested = isDesignMode;
        }

        /// <summary>
        /// Asks the user for the password of the design lock (null when none is given); the main
        /// window's view model does.
        /// </summary>
        protected virtual string AskDesignLockPassword()
        {
            return null;
        }

        /// <summary>
        /// Offers to save a changed workflow with its data; false when the user cancels.
        /// </summary>
        private bool ConfirmDiscard()
        {
            Workflow workflow = CurrentWorkflow;
            if (workflow == null || (!workflow.IsDataDirty && !workflow.IsWorkflowDirty()))
            {
                return true;
            }
            DialogResult answer = UI_IUserInteraction.GetUserResponse(Localizer.LOC("CLOSING_SAVE_DATA"), Localizer.LOC("CLOSING_SAVE_HEADER"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
            if (answer == DialogResult.Yes)
            {
                SaveAsWorkflowWithData();
            }
            return answer != DialogResult.Cancel;
        }

        internal void PerformWorkflowAction(DecodedAppAction action)
        {
            var command = (WorkflowActions)action.Action;
            if (command == WorkflowActions.OpenWorkflowFile)
            {
                if (ConfirmDiscard())
                {
                    LoadWorkFlowFromFile(Path.Combine(WFLoadSave.WorkflowPath, action.Arguments[0]), WorkflowSaveRestoreTypes.WF_FOLDER);
                }
                return;
            }
            Workflow workflow = CurrentWorkflow;
            if (workflow == null)
            {
                return;
            }
            Layout layout = null;
            switch (command)
            {
                case WorkflowActions.OpenlayoutFile:
                    layout = workflow.FindLayout(action.Arguments[0], action.Arguments[1]);
                    break;
                case WorkflowActions.Next:
                    layout = workflow.NeighbourLayout(1);
                    break;
                case WorkflowActions.Previous:
                    layout = workflow.NeighbourLayout(-1);
                    break;
                case WorkflowActions.ToggleDesignMode:
                    HandleUserRequestedDesignMode(!workflow.IsInDesignMode);
                    break;
                case WorkflowActions.ToggleShowGrid:
                    workflow.ShowGridProp.IsRequested = !workflow.ShowGridProp.IsRequested;
                    break;
                case WorkflowActions.SaveData:
                    if (workflow.WorkflowFileName != null && workflow.WorkflowFileName.EndsWith(WorkflowLoadSave.DataExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        WFLoadSave.SaveWorkflowToFile(workflow, workflow.WorkflowFileName, WorkflowSaveRestoreTypes.Full, true);
                    }
                    else
                    {
                        SaveAsWorkflowWithData();
                    }
                    break;
                case WorkflowActions.SaveWorkflow:
                    SaveWorkflow(true);
                    break;
            }
            if (layout != null)
            {
                layout._Select();
            }
        }

        /// <summary>
        /// ClearData clears the data of the selected history of the selected layout.
        /// </summary>
        internal void PerformDataSetAction(DecodedAppAction action)
        {
            Workflow workflow = CurrentWorkflow;
            Layout layout = workflow == null || workflow.SelectedCategory == null ? null : workflow.SelectedCategory.SelectedLayout;
            if (layout != null && layout.SelectedHistory != null)
            {
                layout.SelectedHistory.ClearData();
            }
        }
    }
}
