/*
 * Edits one PassFailDataFieldEvaluator, and the PassFailStatement dependency property becomes the
 * DataContext for the XAML bindings. The browse buttons open data source prompts on the left or
 * right field context. The Add and Delete buttons raise the bubbling routed events declared in
 * StatementEditorBase, so an ancestor can reshape the logic tree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using CalAppPlatform;
using System.Windows.Controls.Primitives;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for StatementEditor.xaml
    /// </summary>
    public partial class StatementEditor : StatementEditorBase
    {
        public static DependencyProperty PassFailStatementProperty =
            DependencyProperty.Register("PassFailStatement", typeof(PassFailDataFieldEvaluator), typeof(StatementEditor), new PropertyMetadata(ResetDataGrid));

        public StatementEditor()
        {
            InitializeComponent();
            
            // Each selector item pairs a display label with a Boolean value: Static Value maps to
            // true and Dynamic Value maps to false.
            UserDefinedSelector.Items.Add(new KeyValuePair<string, Boolean>("Static Value", true));
            UserDefinedSelector.Items.Add(new KeyValuePair<string, Boolean>("Dynamic Value", false));
        }

        public PassFailDataFieldEvaluator PassFailStatement
        {
            get { return (PassFailDataFieldEvaluator)GetValue(PassFailStatementProperty); }
            set { SetValue(PassFailStatementProperty, value); }
        }

        static void ResetDataGrid(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StatementEditor control = (obj as StatementEditor);
            if (control != null)
            {
                control.DataContext = e.NewValue;
            }
        }

		#region user interface events

        private void DataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the DataContext is not an evaluator, such as before
            // PassFailStatement is set.
            PassFailDataFieldEvaluator passFailStatement = this.DataContext as PassFailDataFieldEvaluator;
            if (passFailStatement != null)
            {
                passFailStatement.LeftFieldContext.ChartSourceProp.PromptNewContext();
            }
        }

		private void RightDataSourceBrowse_Button_Click(object sender, RoutedEventArgs e)
		{
            PassFailDataFieldEvaluator passFailStatement = this.DataContext as PassFailDataFieldEvaluator;
            if (passFailStatement != null)
            {
                passFailStatement.RightFieldContext.ChartSourceProp.PromptNewContext();
            }
		}

		void Add_Click(object sender, RoutedEventArgs e)
		{
			// This control is the event source, so a handler such as AddNewLogic in
			// PassFailStatementEditor finds it as OriginalSource and reads its PassFailStatement.
			RoutedEventArgs refreshEvent = new RoutedEventArgs(AddCompareLogicEvent, this);
			this.RaiseEvent(refreshEvent);
		}

		void Delete_Click(object sender, RoutedEventArgs e)
		{
			RoutedEventArgs refreshEvent = new RoutedEventArgs(RemoveCompareLogicEvent, this);
			this.RaiseEvent(refreshEvent);
		}

        #endregion

    }
}
