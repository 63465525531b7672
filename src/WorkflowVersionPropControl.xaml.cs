/*
 * A user control that reports WorkflowVersionProperty as the view model type it serves through
 * IPropertyControl.
 */
using CalMAN_Workflow;
using System;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for WorkflowVersionPropControl.xaml
    /// </summary>
    public partial class WorkflowVersionPropControl : UserControl, IPropertyControl
    {
        public WorkflowVersionPropControl()
        {
            InitializeComponent();
        }

        public Type ViewModelType
        {
            get { return typeof(WorkflowVersionProperty); }
        }
    }
}
