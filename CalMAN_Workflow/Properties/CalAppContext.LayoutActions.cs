using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    public abstract partial class CalAppContext
    {
        /// <summary>
        /// The layout the user is on: the current workflow's selected layout.
        /// </summary>
        private static readonly SimpleDependencyProperty EnteredLayoutProperty = SimpleDependencyProperty.Register("EnteredLayout", typeof(Layout), typeof(CalAppContext), LayoutEntered);

        /// <summary>
        /// Follows the selected layout, so that leaving a layout runs its post-action and
        /// entering one runs its pre-action.
        /// </summary>
        private void FollowEnteredLayout()
        {
            SetBinding(EnteredLayoutProperty, new Binding("CurrentWorkflow.SelectedCategory.SelectedLayout") { Source = this });
        }

        private static void LayoutEntered(SimpleDependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = (CalAppContext)d;
            var left = e.OldValue as Layout;
            if (left != null)
            {
                context.RunLayoutAction(left, left.PostActionProp);
            }
            var entered = e.NewValue as Layout;
            if (entered != null)
            {
                context.RunLayoutAction(entered, entered.PreActionProp);
            }
        }

        /// <summary>
        /// Runs an action's three steps (pre-action, the action its logic picks, post-action)
        /// in the IO context of the layout's selected data.
        /// </summary>
        private void RunLayoutAction(Layout layout, ActionLogicBaseProperty action)
        {
            var history = layout.SelectedHistory as DataHistory;
            IContextInfo ioContext = history == null ? null : history.calContext;
            foreach (string step in new[] { action.PreLogicAction, action.LogicActionString, action.PostLogicAction })
            {
                if (!string.IsNullOrEmpty(step))
                {
                    AppActions.PerformAction(step, this, ioContext);
                }
            }
        }
    }
}
