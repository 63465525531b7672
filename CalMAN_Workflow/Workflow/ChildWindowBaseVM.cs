using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The context handed to the views of a child window: the application, its hardware and
    /// configuration managers, the workflow and page the window is on, and the data it shows.
    /// </summary>
    public partial class ChildWindowBaseVM : SimpleDependencyObject
    {
        public static readonly SimpleDependencyProperty ChildCalContextProperty = SimpleDependencyProperty.Register("ChildCalContext", typeof(IContextInfo), typeof(ChildWindowBaseVM));

        private readonly ChildWindow window;

        public ChildWindowBaseVM(ChildWindow window)
        {
            this.window = window;
            SetBinding(ChildCalContextProperty, new Binding("WorkflowParent.SelectedHistory.calContext") { Source = window });
        }

        public CalAppContext TheAppContext
        {
            get { return window.WorkflowParent == null ? null : window.WorkflowParent.MainAppContext; }
        }

        public ContextManager TheContextManager
        {
            get { return TheAppContext == null ? null : TheAppContext.TheContextManager; }
        }

        public ConfigurationManager TheConfigurationManager
        {
            get { return TheAppContext == null ? null : TheAppContext.ConfigManager; }
        }

        /// <summary>
        /// The workflow the window is on; on a report page, the workflow the report is of (the
        /// application's current workflow).
        /// </summary>
        public Workflow ParentWorkflow
        {
            get { return window.ContainingWorkflow is ReportWorkflow && TheAppContext != null ? TheAppContext.CurrentWorkflow : window.ContainingWorkflow as Workflow; }
        }

        /// <summary>
        /// The layout or report page the window is on.
        /// </summary>
        public WorkflowComponent ContainingComponent
        {
            get { return window.WorkflowParent; }
        }

        /// <summary>
        /// The data the window shows: that of the selected history of its layout, following the
        /// selection.
        /// </summary>
        public IContextInfo ChildCalContext
        {
            get { return (IContextInfo)GetValue(ChildCalContextProperty); }
        }
    }
}
