/*
 * Property editor for action logic: its button asks the bound ActionLogicBaseProperty to prompt
 * for a new logic action, and ViewModelType reports which view-model type the control edits. The
 * two subclasses change only that type, so the same UI serves both pre-action and post-action
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    public partial class ActionPropControl : UserControl, IPropertyControl
    {
        public ActionPropControl()
        {
            InitializeComponent();
        }

        private void DefineAction_Click(object sender, RoutedEventArgs e)
        {
            // If the DataContext is null or of another type, the cast yields null and the click
            // does nothing.
            CalMAN_Workflow.ActionLogicBaseProperty vm = this.DataContext as CalMAN_Workflow.ActionLogicBaseProperty;
            if (vm != null)
            {
                vm.PromptNewLogicAction();
            }
        }

        /// <summary>
        /// Virtual so the subclasses below can report their own view-model type.
        /// </summary>
        public virtual Type ViewModelType
        {
            get 
            {
                return typeof(CalMAN_Workflow.ActionLogicBaseProperty);
            }
        }
    }

    public class PostActionPropControl : ActionPropControl 
    {
        public override System.Type ViewModelType
        {
            get
            {
                return typeof(CalMAN_Workflow.PostActionProperty);
            }
        }
    }

    public class PreActionPropControl : ActionPropControl
    {
        public override System.Type ViewModelType
        {
            get
            {
                return typeof(CalMAN_Workflow.PreActionProperty);
            }
        }
    }
}
