/*
 * Runs a modal WPF dialog for editing an ActionLogicBaseProperty, which is held as the window's
 * DataContext. Each button handler forwards to that property: pre and post actions directly, and
 * the if, else-if and else clauses through its LogicActions. Else-if handlers find their clause
 * through the DataContext of the clicked element rather than through the property. ShowDialog
 * turns the WPF result into a Windows Forms DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

using CalMAN_Workflow;
using CalAppPlatform;
using System.Windows.Controls.Primitives;

namespace CalUI
{
    public partial class LogicActionCreator : Window, ILogicActionCreator
    {
        public LogicActionCreator()
        {
            //This is okay even if the loading process crashes and does not set the owner, because it will just return null as if it had never been set in the constructor
            Owner = Application.Current.MainWindow;
            // Owner is assigned first because the height limit is taken from the owner's screen
            // working area.
            MaxHeight = Util.GetScreenWorkingAreaHeight(Owner);

            InitializeComponent();
        }

        /// <summary>
        /// The new keyword hides Window.ShowDialog, so this conversion runs only when the call goes
        /// through this type or its interface, not through a plain Window reference.
        /// </summary>
        public new System.Windows.Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }

        public ActionLogicBaseProperty ActionProperty
        {
            // Yields null when the DataContext is anything other than an ActionLogicBaseProperty,
            // which is why every handler checks it first.
            get { return DataContext as ActionLogicBaseProperty; }
            set { DataContext = value; }
        }

        private void Add_ElseIf(object sender, RoutedEventArgs e)
        {
            if (ActionProperty != null)
                ActionProperty.LogicActions.AddElseIfClause();
        }

        private void Remove_ElseIfStatement(object sender, RoutedEventArgs e)
        {
            // The clicked button must sit inside an element whose DataContext is an
            // IfActionClause, such as a templated else-if row; otherwise nothing is removed.
            IfActionClause ifClause = GetIfActionDataContext(sender);
            if (ifClause != null && ActionProperty != null)
                ActionProperty.LogicActions.RemoveElseIfClause(ifClause);
        }

        private void Edit_PreAction(object sender, RoutedEventArgs e)
        {
            if (ActionProperty != null)
                ActionProperty.PromptEditPreAction();
        }

        private void Edit_IfStatement(object sender, RoutedEventArgs e)
        {
            if (ActionProperty != null)
                ActionProperty.LogicActions.IfClause.OpenStatementEditor();
        }

        private void Edit_IfAction(object sender, RoutedEventArgs e)
        {
            if (ActionProperty != null)
                ActionProperty.LogicActions.IfClause.PromptEditAction();
        }

        private void Edit_ElseIfStatement(object sender, RoutedEventArgs e)
        {
            IfActionClause ifClause = GetIfActionDataContext(sender);
            if (ifClause != null && ActionProperty != null)
                ifClause.OpenStatementEditor();
        }

        private void Edit_ElseIfAction(object sender, RoutedEventArgs e)
        {
            IfActionClause ifClause = GetIfActionDataContext(sender);
            if (ifClause != null && ActionProperty != null)
                ifClause.PromptEditAction();
        }

        private void Edit_ElseAction(object sender, RoutedEventArgs e)
        {
            if (ActionProperty != null)
                ActionProperty.LogicActions.ElseClause.PromptEditAction();
        }

        private void Edit_PostAction(object sender, RoutedEventArgs e)
        {
            if (ActionProperty != null)
                ActionProperty.PromptEditPostAction();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult makes the dialog report success, which the ShowDialog wrapper
            // then converts.
            this.DialogResult = true;
            this.Close();
        }

        private IfActionClause GetIfActionDataContext(object sender)
        {
            //We get the datacontext so we can get the if-statement
            IfActionClause ifClause = null;

            // Gives null when the sender is not a FrameworkElement or its DataContext is not an
            // IfActionClause.
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
                ifClause = element.DataContext as IfActionClause;            

            return ifClause;
        }
    }
}
