using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        /// <summary>A dialog editing a copy of statement; RetrieveFinalStatement gives the result.</summary>
        CalMAN_Workflow.IPassFailStatementEditor NewPassFailStetementEditor(CalMAN_Workflow.ILogicComponent statement, CalMAN_Workflow.ChildWindowBaseVM statementContext);

        /// <summary>A dialog editing the if / else-if / else actions of its ActionProperty.</summary>
        CalMAN_Workflow.ILogicActionCreator NewLogicActionCreator();
    }
}

namespace CalMAN_Workflow
{
    public interface IPassFailStatementEditor : System.IDisposable
    {
        /// <summary>The statement as saved with OK (a copy of the original after Cancel); the caller owns it.</summary>
        ILogicComponent RetrieveFinalStatement();

        DialogResult ShowDialog();
    }

    public interface ILogicActionCreator
    {
        ActionLogicBaseProperty ActionProperty { get; set; }

        DialogResult ShowDialog();
    }

    /// <summary>
    /// A check of a data field: its value (left) compared with a fixed value or with another
    /// field's value (right). The fields read the data of the page the statement belongs to,
    /// or the history their data source picks.
    /// </summary>
    public class PassFailDataFieldEvaluator : LogicComponentBase
    {
        public static readonly SimpleDependencyProperty OperatorProperty = SimpleDependencyProperty.Register("Operator", typeof(CompareOperators), typeof(PassFailDataFieldEvaluator));
        public static readonly SimpleDependencyProperty IsStaticValueProperty = SimpleDependencyProperty.Register("IsStaticValue", typeof(bool), typeof(PassFailDataFieldEvaluator), null, null, true);
        public static readonly SimpleDependencyProperty StaticValueProperty = SimpleDependencyProperty.Register("StaticValue", typeof(string), typeof(PassFailDataFieldEvaluator), null, null, string.Empty);

        /// <summary>
        /// A check on the page component; savedField is the saved left field (empty or null: a
        /// new one).
        /// </summary>
        public PassFailDataFieldEvaluator(CalAppContext appContext, Workflow workflow, WorkflowComponent component, ChildWindowSaved savedField) : base(null)
        {
            LeftFieldContext = Field(savedField, component);
            RightFieldContext = Field(null, component);
            Context = new ChildWindowBaseVM(LeftFieldContext);
        }

        public DataFieldWindow LeftFieldContext { get; private set; }
        public DataFieldWindow RightFieldContext { get; private set; }

        public CompareOperators Operator
        {
            get { return (CompareOperators)GetValue(OperatorProperty); }
            set { SetValue(OperatorProperty, value); }
        }

        /// <summary>True: compared with StaticValue; false: with the right field's value.</summary>
        public bool IsStaticValue
        {
            get { return (bool)GetValue(IsStaticValueProperty); }
            set { SetValue(IsStaticValueProperty, value); }
        }

        public string StaticValue
        {
            get { return (string)GetValue(StaticValueProperty); }
            set { SetValue(StaticValueProperty, value); }
        }

        /// <summary>The comparison for the fields' values now; a new check (nothing against nothing) holds.</summary>
        public override bool IsTrue
        {
            get { return LogicHelper.Compare(Value(LeftFieldContext), Operator, IsStaticValue ? StaticValue : Value(RightFieldContext)); }
        }

        public override XElement GetSavedPropertyNode()
        {
            return new XElement("PassFailDataFieldEvaluator", new XAttribute("Operator", Operator), new XAttribute("IsStaticValue", IsStaticValue), new XAttribute("StaticValue", StaticValue ?? string.Empty),
                new XElement("Left", WorkflowLoadSave.ToXml(LeftFieldContext.GetXMLData())), new XElement("Right", WorkflowLoadSave.ToXml(RightFieldContext.GetXMLData())));
        }

        internal static PassFailDataFieldEvaluator Build(XElement node, ChildWindowBaseVM context)
        {
            WorkflowComponent component = context == null ? null : context.ContainingComponent;
            var evaluator = new PassFailDataFieldEvaluator(null, null, component, Saved(node.Element("Left")));
            evaluator.RightFieldContext = Field(Saved(node.Element("Right")), component);
            CompareOperators compareOperator;
            if (System.Enum.TryParse((string)node.Attribute("Operator"), out compareOperator))
                evaluator.Operator = compareOperator;
            evaluator.IsStaticValue = (bool?)node.Attribute("IsStaticValue") ?? true;
            evaluator.StaticValue = (string)node.Attribute("StaticValue") ?? string.Empty;
            return evaluator;
        }

        private static string Value(DataFieldWindow field)
        {
            return field.CurrentDataField == null ? string.Empty : field.CurrentDataField.ValueAsString;
        }

        private static ChildWindowSaved Saved(XElement side)
        {
            XElement saved = side == null ? null : side.Elements().FirstOrDefault();
            return saved == null ? null : (ChildWindowSaved)WorkflowLoadSave.FromXml(typeof(ChildWindowSaved), saved);
        }

        /// <summary>A field reading the data of component, restored from saved when there is one.</summary>
        private static DataFieldWindow Field(ChildWindowSaved saved, WorkflowComponent component)
        {
            DataFieldWindow field = (saved == null ? null : saved.Restore() as DataFieldWindow) ?? new DataFieldWindow();
            field.WorkflowParent = component;
            return field;
        }
    }

    public static partial class LogicHelper
    {
        private static ILogicComponent BuildEvaluator(XElement node, ChildWindowBaseVM context)
        {
            return node.Name == "PassFailDataFieldEvaluator" ? PassFailDataFieldEvaluator.Build(node, context) : null;
        }

        /// <summary>
        /// The context statements are built in when their owner gives none: the selected layout
        /// of the current workflow.
        /// </summary>
        internal static ChildWindowBaseVM CurrentLayoutContext()
        {
            CalAppContext app = CheckBoxProperty.WorkflowContext;
            Workflow workflow = app == null ? null : app.CurrentWorkflow;
            Layout layout = workflow == null || workflow.SelectedCategory == null ? null : workflow.SelectedCategory.SelectedLayout;
            return layout == null ? null : new ChildWindowBaseVM(new ChildWindow { WorkflowParent = layout });
        }
    }

    /// <summary>
    /// A statement that passes or fails, kept in saved form and built when first used. Until
    /// one is set it is a new check, which holds.
    /// </summary>
    public partial class BoolLogicProperty
    {
        private ILogicComponent statement;
        private XElement savedStatement;

        /// <summary>The window context the statement is built in; without one, the current layout's.</summary>
        [XmlIgnore]
        public ChildWindowBaseVM Context { get; set; }

        [XmlIgnore]
        public ILogicComponent Statement
        {
            get
            {
                if (statement == null)
                {
                    ChildWindowBaseVM context = Context ?? LogicHelper.CurrentLayoutContext();
                    statement = LogicHelper.BuildLogicComponent(savedStatement, context)
                        ?? new PassFailDataFieldEvaluator(null, null, context == null ? null : context.ContainingComponent, null);
                }
                return statement;
            }
            set
            {
                if (statement != null && statement != value)
                    statement.Dispose();
                statement = value;
                savedStatement = value == null ? null : value.GetSavedPropertyNode();
                OnPropertyChanged("Statement");
            }
        }

        /// <summary>Whether a statement was set.</summary>
        [XmlIgnore]
        public bool IsSet
        {
            get { return savedStatement != null; }
        }

        /// <summary>The statement in its saved form; null while none is set.</summary>
        public XElement StatementNode
        {
            get { return savedStatement == null || statement == null ? savedStatement : statement.GetSavedPropertyNode(); }
            set
            {
                statement = null;
                savedStatement = value;
            }
        }

        /// <summary>Opens the statement editor; after OK the edited statement replaces this one.</summary>
        partial void EditStatement()
        {
            ChildWindowBaseVM context = Context ?? LogicHelper.CurrentLayoutContext();
            if (context == null)
                return;
            using (IPassFailStatementEditor editor = UI_Provider.Provider.NewPassFailStetementEditor(Statement, context))
            {
                if (editor.ShowDialog() == DialogResult.OK)
                    Statement = editor.RetrieveFinalStatement();
            }
        }
    }

    /// <summary>
    /// An action of a logic action (see ActionAgents), run when its clause is picked.
    /// </summary>
    public class ActionClause
    {
        public string ActionString { get; set; }

        public void PromptEditAction()
        {
            ActionString = ActionLogicBaseProperty.PromptAction(CheckBoxProperty.WorkflowContext, ActionString);
        }
    }

    /// <summary>
    /// An action run when its condition holds.
    /// </summary>
    public class IfActionClause : ActionClause
    {
        private BoolLogicProperty condition = new BoolLogicProperty();

        public BoolLogicProperty Condition
        {
            get { return condition; }
            set { condition = value ?? new BoolLogicProperty(); }
        }

        public void OpenStatementEditor()
        {
            condition.OpenStatementEditor();
        }

        /// <summary>Whether the condition holds; a clause without one does not.</summary>
        internal bool Holds()
        {
            return condition.IsSet && condition.Statement.IsTrue;
        }
    }

    /// <summary>
    /// If, else-if and else clauses: the action of the first clause whose condition holds, or
    /// else the else clause's.
    /// </summary>
    public class LogicActionClauses
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<IfActionClause> elseIfClauses = new System.Collections.ObjectModel.ObservableCollection<IfActionClause>();
        private IfActionClause ifClause = new IfActionClause();
        private ActionClause elseClause = new ActionClause();

        public IfActionClause IfClause
        {
            get { return ifClause; }
            set { ifClause = value ?? new IfActionClause(); }
        }

        public System.Collections.ObjectModel.ObservableCollection<IfActionClause> ElseIfClauses
        {
            get { return elseIfClauses; }
        }

        public ActionClause ElseClause
        {
            get { return elseClause; }
            set { elseClause = value ?? new ActionClause(); }
        }

        public void AddElseIfClause()
        {
            elseIfClauses.Add(new IfActionClause());
        }

        public void RemoveElseIfClause(IfActionClause clause)
        {
            elseIfClauses.Remove(clause);
        }

        internal string PickAction()
        {
            IfActionClause picked = new[] { ifClause }.Concat(elseIfClauses).FirstOrDefault(c => c.Holds());
            return picked != null ? picked.ActionString : elseClause.ActionString;
        }
    }

    public partial class ActionLogicBaseProperty
    {
        private LogicActionClauses logicActions = new LogicActionClauses();

        public LogicActionClauses LogicActions
        {
            get { return logicActions; }
            set { logicActions = value ?? new LogicActionClauses(); }
        }

        /// <summary>The action the clauses pick for the data as it is now.</summary>
        [XmlIgnore]
        public string LogicActionString
        {
            get { return logicActions.PickAction(); }
        }

        /// <summary>Opens the editor of the pre-action, the clauses and the post-action.</summary>
        partial void EditLogic()
        {
            ILogicActionCreator creator = UI_Provider.Provider.NewLogicActionCreator();
            creator.ActionProperty = this;
            creator.ShowDialog();
        }
    }

    /// <summary>
    /// Shows whether its statement passes for the data as it is now.
    /// </summary>
    public partial class PassFailWindow : DataChildWindow
    {
        private GenericBoolLogicProperty statementProp;

        public PassFailWindow() : base(ChildWindowTypes.PassFail)
        {
            StatementProp = new GenericBoolLogicProperty();
        }

        public GenericBoolLogicProperty StatementProp
        {
            get { return statementProp; }
            set
            {
                if (statementProp != null)
                    statementProp.PropertyChanged -= Statement_PropertyChanged;
                statementProp = value ?? new GenericBoolLogicProperty();
                statementProp.Context = ChildContext;
                statementProp.PropertyChanged += Statement_PropertyChanged;
                OnDataChanged();
            }
        }

        /// <summary>Whether the statement passes; null without a statement.</summary>
        [XmlIgnore]
        public bool? Result { get; private set; }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { statementProp });
        }

        protected override void OnDataChanged()
        {
            Result = statementProp == null || !statementProp.IsSet || ChildCalContext == null ? (bool?)null : statementProp.Statement.IsTrue;
            OnPropertyChanged("Result");
            base.OnDataChanged();
        }

        private void Statement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnDataChanged();
        }
    }
}
