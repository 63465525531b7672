/*
 * Hosts one child editor chosen by the runtime type of CurrentStatement: a StatementEditor for a
 * PassFailDataFieldEvaluator, or a LogicComparisionEditorControl for a LogicComparision. Each
 * change of the dependency property runs SetupControl. SetupControl reuses the current child when
 * its kind still fits, binds the child's statement property back to CurrentStatement, and keeps
 * the child in myContainer. ClearCurrentControl undoes all three steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CalMAN_Workflow;
using CalAppPlatform;
using System.Windows.Controls.Primitives;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for StatementContainerControl.xaml
    /// </summary>
    public partial class StatementContainerControl : UserControl
    {
        public static DependencyProperty CurrentStatementProperty=
            DependencyProperty.Register("CurrentStatement", typeof(ILogicComponent), typeof(StatementContainerControl), new PropertyMetadata(ResetStatement));
        /// <summary>
        /// The child currently shown, or null. ClearCurrentControl is the only place it is reset.
        /// </summary>
        UserControl currentControl;

        public StatementContainerControl()
        {
            InitializeComponent();
        }

        public ILogicComponent CurrentStatement
        {
            get { return (ILogicComponent)GetValue(CurrentStatementProperty); }
            set { SetValue(CurrentStatementProperty, value); }
        }

        static void ResetStatement(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StatementContainerControl control = (obj as StatementContainerControl);
            if (control != null)
            {
                control.SetupControl();
            }
        }

        protected void SetupControl()
        {
            if (CurrentStatement != null)
            {
                // A statement of any other type leaves the current child as it is.
                if (CurrentStatement is PassFailDataFieldEvaluator)
                {
                    // An existing StatementEditor is kept and only rebound, while any other child
                    // is removed first. The binding uses this control as Source, so the child's
                    // PassFailStatement follows later CurrentStatement changes.
                    if (!(currentControl is StatementEditor))
                    {
                        ClearCurrentControl();
                        currentControl = new StatementEditor();
                    }

                    (currentControl as StatementEditor).SetBinding(StatementEditor.PassFailStatementProperty, new Binding("CurrentStatement") { Source = this });
                }
                else if (CurrentStatement is LogicComparision)
                {
                    if (!(currentControl is LogicComparisionEditorControl))
                    {
                        ClearCurrentControl();
                        currentControl = new LogicComparisionEditorControl();
                    }
                    (currentControl as LogicComparisionEditorControl).SetBinding(LogicComparisionEditorControl.LogicCompareStatementProperty, new Binding("CurrentStatement") { Source = this });

                }

            }
            else
            {
                ClearCurrentControl();
            }
            if (currentControl != null)
            {
                // Prevents adding the same child a second time when an existing child was reused.
                if (!myContainer.Children.Contains(currentControl))
                {
                    myContainer.Children.Add(currentControl);
                }
            }
        }

        protected void ClearCurrentControl()
        {
            if (currentControl != null)
            {
                if (myContainer.Children.Contains(currentControl))
                {
                    myContainer.Children.Remove(currentControl);
                }
                // Clearing the dependency property also removes the binding set in SetupControl,
                // so the detached child stops following CurrentStatement.
                if (currentControl is StatementEditor)
                {
                    (currentControl as StatementEditor).ClearValue(StatementEditor.PassFailStatementProperty);
                }
                else if (currentControl is LogicComparisionEditorControl)
                {
                    (currentControl as LogicComparisionEditorControl).ClearValue(LogicComparisionEditorControl.LogicCompareStatementProperty);
                }

                currentControl = null;
            }

        }
    }
}
