/*
 * Edits a LogicComparision statement. The LogicCompareStatement dependency property holds the
 * statement, and its change callback makes that statement the DataContext, so the XAML bindings
 * inside resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;
using CalAppPlatform;
using System.Windows.Controls.Primitives;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for LogicComparisionEditorControl.xaml
    /// </summary>
    public partial class LogicComparisionEditorControl : StatementEditorBase
    {
        public static DependencyProperty LogicCompareStatementProperty =
            DependencyProperty.Register("LogicCompareStatement", typeof(LogicComparision), typeof(LogicComparisionEditorControl), new PropertyMetadata(ResetDataGrid));

        public LogicComparisionEditorControl()
        {
            InitializeComponent();
        }

        public LogicComparision LogicCompareStatement
        {
            get { return (LogicComparision)GetValue(LogicCompareStatementProperty); }
            set { SetValue(LogicCompareStatementProperty, value); }
        }

        /// <summary>
        /// Runs on every value change, including a clear to null, which leaves the control with a
        /// null DataContext.
        /// </summary>
        static void ResetDataGrid(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            LogicComparisionEditorControl control = (obj as LogicComparisionEditorControl);
            if (control != null)
            {
                control.DataContext = e.NewValue;
            }
        }
    }
}
