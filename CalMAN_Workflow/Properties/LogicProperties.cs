using System.Windows.Forms;
using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// An action run in three steps: the pre-action, the action the logic picks, then the
    /// post-action (each an action string, see AppActions).
    /// </summary>
    public partial class ActionLogicBaseProperty : PropertiesControlVM
    {
        private string preLogicAction;
        private string postLogicAction;

        public string PreLogicAction
        {
            get { return preLogicAction; }
            set { Set(ref preLogicAction, value, "PreLogicAction"); }
        }

        public string PostLogicAction
        {
            get { return postLogicAction; }
            set { Set(ref postLogicAction, value, "PostLogicAction"); }
        }

        /// <summary>
        /// Opens the editor of the logic: the pre-action, the if / else-if / else actions and
        /// the post-action.
        /// </summary>
        public void PromptNewLogicAction()
        {
            EditLogic();
        }

        /// <summary>
        /// Implemented with the logic model (its statements and clauses) and its editor.
        /// </summary>
        partial void EditLogic();

        public void PromptEditPreAction()
        {
            PreLogicAction = PromptAction(CheckBoxProperty.WorkflowContext, PreLogicAction);
        }

        public void PromptEditPostAction()
        {
            PostLogicAction = PromptAction(CheckBoxProperty.WorkflowContext, PostLogicAction);
        }

        /// <summary>
        /// Lets the user build an action string from current; a cancel keeps current.
        /// </summary>
        internal static string PromptAction(CalAppContext context, string current)
        {
            IActionCreator creator = UI_Provider.Provider.NewActionCreator(context, current);
            return creator.ShowDialog() == DialogResult.OK ? creator.ActionStringText : current;
        }
    }

    /// <summary>
    /// The action run when a layout is entered.
    /// </summary>
    public partial class PreActionProperty : ActionLogicBaseProperty
    {
    }

    /// <summary>
    /// The action run when a layout is left.
    /// </summary>
    public partial class PostActionProperty : ActionLogicBaseProperty
    {
    }

    /// <summary>
    /// A logic statement of an element, edited in the statement editor.
    /// </summary>
    public partial class BoolLogicProperty : PropertiesControlVM
    {
        /// <summary>
        /// Opens the statement editor on the element's statement.
        /// </summary>
        public void OpenStatementEditor()
        {
            EditStatement();
        }

        /// <summary>
        /// Implemented with the statement model and its editor.
        /// </summary>
        partial void EditStatement();
    }

    /// <summary>
    /// The pass/fail statement of a window.
    /// </summary>
    public partial class GenericBoolLogicProperty : BoolLogicProperty
    {
    }

    /// <summary>
    /// The statement that decides whether an element (e.g. a report page) is shown.
    /// </summary>
    public partial class VisibilityBoolLogicProperty : BoolLogicProperty
    {
    }
}
