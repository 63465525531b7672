/*
 * Property editor control whose ViewModelType reports GenericBoolLogicProperty, while its button
 * handler opens the statement editor on whatever BoolLogicProperty is the data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for GenericBoolLogicPropControl.xaml
    /// </summary>
    public partial class GenericBoolLogicPropControl : UserControl, IPropertyControl
    {
        public GenericBoolLogicPropControl()
        {
            InitializeComponent();
        }

        public virtual Type ViewModelType
        {
            get { return typeof(CalMAN_Workflow.GenericBoolLogicProperty); }
        }

        private void Add_Page_Click(object sender, RoutedEventArgs e)
        {
            // The cast is to BoolLogicProperty, not to the type ViewModelType reports; a data
            // context of any other type makes the click do nothing.
            var vm = this.DataContext as CalMAN_Workflow.BoolLogicProperty;
            if (vm != null)
            {
                vm.OpenStatementEditor();
            }

        }
    }
}
