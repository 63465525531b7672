using System.Collections.Generic;
using System.Linq;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A button that runs its action string (see AppActions) when clicked.
    /// </summary>
    public partial class ActionButtonWindow : ChildWindow
    {
        public ActionButtonWindow() : base(ChildWindowTypes.Button)
        {
        }

        /// <summary>
        /// The ';'-separated "Agent.Action(args)" commands the button runs.
        /// </summary>
        public string ActionString { get; set; }

        /// <summary>
        /// Runs the button's commands against the data of its layout. In design mode a click
        /// only selects the button, unless Alt is held.
        /// </summary>
        public void ActionButton_Click(bool altHeld)
        {
            if (IsInDesignMode && !altHeld)
            {
                return;
            }
            AppActions.PerformAction(ActionString, WorkflowParent == null ? null : WorkflowParent.MainAppContext, CurrentDataContext);
        }
    }

    /// <summary>
    /// A window of rich text.
    /// </summary>
    public partial class TextWindow : ChildWindow
    {
        private readonly CheckBoxProperty editModeProp = new CheckBoxProperty(CheckBoxTypes.EditMode);

        public TextWindow() : base(ChildWindowTypes.rTextWindow)
        {
        }

        /// <summary>
        /// The text, as RTF.
        /// </summary>
        public byte[] RTF_File { get; set; }

        /// <summary>
        /// Whether the text is being edited.
        /// </summary>
        public CheckBoxProperty EditModeProp
        {
            get { return editModeProp; }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { editModeProp });
        }
    }

    /// <summary>
    /// A window showing its title as a label.
    /// </summary>
    public partial class LabelWindow : ChildWindow
    {
        public LabelWindow() : base(ChildWindowTypes.Label)
        {
        }
    }

    /// <summary>
    /// A window showing one of the workflow's images.
    /// </summary>
    public partial class ImageWindow : ChildWindow
    {
        public ImageWindow() : base(ChildWindowTypes.Image)
        {
        }

        /// <summary>
        /// The ID of the shown image among the workflow's images.
        /// </summary>
        public string ImageID { get; set; }
    }
}
