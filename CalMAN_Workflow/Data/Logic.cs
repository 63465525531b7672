using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A node of a pass/fail statement: a check of a data field, or two statements joined by a
    /// logic operator.
    /// </summary>
    public interface ILogicComponent : IDisposable
    {
        /// <summary>The node and everything under it, in saved form (see LogicHelper.BuildLogicComponent).</summary>
        XElement GetSavedPropertyNode();

        /// <summary>A new node like this one, with copies of its children.</summary>
        ILogicComponent Copy();

        /// <summary>Whether the statement holds for the data its fields read now.</summary>
        bool IsTrue { get; }
    }

    /// <summary>How a comparison joins its two statements.</summary>
    public enum LogicOperators
    {
        AND,
        OR
    }

    /// <summary>How a data field is compared with its value.</summary>
    public enum CompareOperators
    {
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual
    }

    /// <summary>
    /// What the nodes of a statement share: the context of the window they belong to.
    /// </summary>
    public abstract class LogicComponentBase : SimpleDependencyObject, ILogicComponent
    {
        protected LogicComponentBase(ChildWindowBaseVM context)
        {
            Context = context;
        }

        /// <summary>The window context the node was built in; copies are built in it too.</summary>
        public ChildWindowBaseVM Context { get; protected set; }

        public abstract XElement GetSavedPropertyNode();

        public ILogicComponent Copy()
        {
            return LogicHelper.BuildLogicComponent(GetSavedPropertyNode(), Context);
        }

        public abstract bool IsTrue { get; }
    }

    /// <summary>
    /// Two statements joined by AND or OR.
    /// </summary>
    public class LogicComparision : LogicComponentBase
    {
        public static readonly SimpleDependencyProperty LeftObjProperty = SimpleDependencyProperty.Register("LeftObj", typeof(ILogicComponent), typeof(LogicComparision));
        public static readonly SimpleDependencyProperty RightObjProperty = SimpleDependencyProperty.Register("RightObj", typeof(ILogicComponent), typeof(LogicComparision));
        public static readonly SimpleDependencyProperty OperatorProperty = SimpleDependencyProperty.Register("Operator", typeof(LogicOperators), typeof(LogicComparision));

        public LogicComparision(ChildWindowBaseVM context) : base(context)
        {
        }

        public LogicComparision(ChildWindowBaseVM context, ILogicComponent left, ILogicComponent right) : base(context)
        {
            LeftObj = left;
            RightObj = right;
        }

        public ILogicComponent LeftObj
        {
            get { return (ILogicComponent)GetValue(LeftObjProperty); }
            set { SetValue(LeftObjProperty, value); }
        }

        public ILogicComponent RightObj
        {
            get { return (ILogicComponent)GetValue(RightObjProperty); }
            set { SetValue(RightObjProperty, value); }
        }

        public LogicOperators Operator
        {
            get { return (LogicOperators)GetValue(OperatorProperty); }
            set { SetValue(OperatorProperty, value); }
        }

        /// <summary>Both sides (AND) or either side (OR) hold; a missing side does not hold.</summary>
        public override bool IsTrue
        {
            get
            {
                bool left = LeftObj != null && LeftObj.IsTrue;
                bool right = RightObj != null && RightObj.IsTrue;
                return Operator == LogicOperators.AND ? left && right : left || right;
            }
        }

        public override XElement GetSavedPropertyNode()
        {
            return new XElement("LogicComparision", new XAttribute("Operator", Operator),
                new[] { LeftObj, RightObj }.Select(side => new XElement("Operand", side == null ? null : side.GetSavedPropertyNode())));
        }

        /// <summary>Disposes the two sides with the node.</summary>
        public override void Dispose()
        {
            foreach (ILogicComponent side in new[] { LeftObj, RightObj }.Where(s => s != null))
                side.Dispose();
            base.Dispose();
        }
    }

    /// <summary>
    /// Builds statements from their saved form and finds nodes in them.
    /// </summary>
    public static partial class LogicHelper
    {
        /// <summary>
        /// The statement saved in node, built in the context of a window; null for no node or an
        /// unknown one.
        /// </summary>
        public static ILogicComponent BuildLogicComponent(XElement node, ChildWindowBaseVM context)
        {
            if (node == null)
                return null;
            if (node.Name == "LogicComparision")
            {
                XElement[] operands = node.Elements("Operand").ToArray();
                var comparision = new LogicComparision(context, Operand(operands, 0, context), Operand(operands, 1, context));
                LogicOperators logicOperator;
                if (Enum.TryParse((string)node.Attribute("Operator"), out logicOperator))
                    comparision.Operator = logicOperator;
                return comparision;
            }
            return BuildEvaluator(node, context);
        }

        /// <summary>
        /// Finds the comparison of the statement root whose side is target (at any depth).
        /// </summary>
        public static bool TryFindParentComparer(ILogicComponent root, ILogicComponent target, out LogicComparision parent)
        {
            parent = root as LogicComparision;
            if (parent == null)
                return false;
            if (parent.LeftObj == target || parent.RightObj == target)
                return true;
            LogicComparision found;
            if (TryFindParentComparer(parent.LeftObj, target, out found) || TryFindParentComparer(parent.RightObj, target, out found))
            {
                parent = found;
                return true;
            }
            parent = null;
            return false;
        }

        /// <summary>
        /// Compares two values: as numbers when both are numbers, else as text (ordinal).
        /// </summary>
        public static bool Compare(string left, CompareOperators compareOperator, string right)
        {
            double leftNumber, rightNumber;
            int order = double.TryParse(left, NumberStyles.Float, CultureInfo.CurrentCulture, out leftNumber) && double.TryParse(right, NumberStyles.Float, CultureInfo.CurrentCulture, out rightNumber)
                ? leftNumber.CompareTo(rightNumber) : string.CompareOrdinal(left ?? string.Empty, right ?? string.Empty);
            switch (compareOperator)
            {
                case CompareOperators.Equal:
                    return order == 0;
                case CompareOperators.NotEqual:
                    return order != 0;
                case CompareOperators.Greater:
                    return order > 0;
                case CompareOperators.GreaterOrEqual:
                    return order >= 0;
                case CompareOperators.Less:
                    return order < 0;
                default:
                    return order <= 0;
            }
        }

        private static ILogicComponent Operand(XElement[] operands, int index, ChildWindowBaseVM context)
        {
            return index < operands.Length ? BuildLogicComponent(operands[index].Elements().FirstOrDefault(), context) : null;
        }
    }
}
