using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Who carries out an action: the first part of "Agent.Action(args)".
    /// </summary>
    public enum ActionAgents
    {
        Meter,
        Source,
        Display,
        DataSet,
        Workflow,
        Options,
        ApplicationShell,
        Links,
        App
    }

    public enum MeterActions
    {
        [Category("Measure")] ReadSingle,
        [Category("Measure")] ReadContinuous,
        [Category("Measure")] ReadSingleGrayscale,
        [Category("Measure")] ReadAll,
        [Category("Measure")] BlackRead,
        [Category("Control")] Stop
    }

    public enum SourceActions
    {
        [Category("Pattern")] Next,
        [Category("Pattern")] Previous
    }

    /// <summary>The members after SetAllGamutSat are "AutoCal" and the AutoCalTypes member they start.</summary>
    public enum DisplayActions
    {
        [Category("Calibration")] AutoCalCurrent,
        [Category("Calibration")] SetAllGamutSat,
        [Category("Calibration")] AutoCalGamut,
        [Category("Calibration")] AutoCalCube,
        [Category("Calibration")] AutoCalLuminance,
        [Category("Calibration")] AutoCalTwoPoint,
        [Category("Calibration")] AutoCalICC
    }

    public enum DataSetActions
    {
        [Category("Data")] ClearData
    }

    public enum WorkflowActions
    {
        [Category("Navigation")] OpenlayoutFile,
        [Category("Navigation")] Next,
        [Category("Navigation")] Previous,
        [Category("File")] OpenWorkflowFile,
        [Category("File")] SaveData,
        [Category("File")] SaveWorkflow,
        [Category("Design")] ToggleDesignMode,
        [Category("Design")] ToggleShowGrid
    }

    public enum OptionActions
    {
        [Category("Options")] ShowPreferences
    }

    public enum ApplicationShellActions
    {
        [Category("Panels")] OpenMeterInitPanel
    }

    public enum LinkActions
    {
        [Category("Links")] OpenLink
    }

    /// <summary>
    /// One command of an action string, "Agent.Action(arg,arg)", taken apart. Agent and action
    /// are matched ignoring case and '_' (so "METER.READ_SINGLE()" is Meter.ReadSingle), and an
    /// agent may carry an "Action"/"Actions" suffix or drop a plural "s"; the parentheses may be
    /// left out when there are no arguments. The App agent takes any action name.
    /// </summary>
    public class DecodedAppAction
    {
        private static readonly Dictionary<ActionAgents, Type> actionTypes = new Dictionary<ActionAgents, Type>
        {
            { ActionAgents.Meter, typeof(MeterActions) },
            { ActionAgents.Source, typeof(SourceActions) },
            { ActionAgents.Display, typeof(DisplayActions) },
            { ActionAgents.DataSet, typeof(DataSetActions) },
            { ActionAgents.Workflow, typeof(WorkflowActions) },
            { ActionAgents.Options, typeof(OptionActions) },
            { ActionAgents.ApplicationShell, typeof(ApplicationShellActions) },
            { ActionAgents.Links, typeof(LinkActions) }
        };

        /// <summary>
        /// Decodes command; a malformed command or unknown agent or action throws
        /// FormatException.
        /// </summary>
        public DecodedAppAction(string command, CalAppContext appContext, CalContext ioContext, object sender)
        {
            Command = command.Trim();
            AppContext = appContext;
            IOContext = ioContext;
            Sender = sender;

            int open = Command.IndexOf('(');
            int close = Command.LastIndexOf(')');
            string head = open < 0 ? Command : Command.Substring(0, open);
            int dot = head.IndexOf('.');
            if (dot <= 0 || (open >= 0 && close < open))
            {
                throw new FormatException("Malformed action '" + Command + "'");
            }
            Agent = ParseAgent(head.Substring(0, dot));
            string actionName = Key(head.Substring(dot + 1));
            Type actionType;
            if (actionTypes.TryGetValue(Agent, out actionType))
            {
                string member = Enum.GetNames(actionType).FirstOrDefault(n => Key(n) == actionName);
                if (member == null)
                {
                    throw new FormatException("Unknown action in '" + Command + "'");
                }
                Action = (Enum)Enum.Parse(actionType, member);
            }
            string inner = open < 0 ? string.Empty : Command.Substring(open + 1, close - open - 1).Trim();
            Arguments = inner.Length == 0 ? new string[0] : inner.Split(',').Select(a => a.Trim()).ToArray();
        }

        /// <summary>
        /// The command as written.
        /// </summary>
        public string Command { get; private set; }

        public ActionAgents Agent { get; private set; }

        /// <summary>
        /// The member of the agent's actions enum (e.g. MeterActions.ReadSingle); null for App.
        /// </summary>
        public Enum Action { get; private set; }

        public string[] Arguments { get; private set; }

        public CalAppContext AppContext { get; private set; }

        /// <summary>
        /// The data the action works on.
        /// </summary>
        public CalContext IOContext { get; private set; }

        public object Sender { get; private set; }

        public override string ToString()
        {
            return Command;
        }

        private static string Key(string name)
        {
            return name.Replace("_", string.Empty).Trim().ToUpperInvariant();
        }

        private static ActionAgents ParseAgent(string name)
        {
            string key = Key(name);
            foreach (string suffix in new[] { "ACTIONS", "ACTION" })
            {
                if (key.Length > suffix.Length && key.EndsWith(suffix))
                {
                    key = key.Substring(0, key.Length - suffix.Length);
                    break;
                }
            }
            foreach (ActionAgents agent in Enum.GetValues(typeof(ActionAgents)))
            {
                string agentKey = Key(agent.ToString());
                if (agentKey == key || agentKey == key + "S")
                {
                    return agent;
                }
            }
            throw new FormatException("Unknown agent in '" + name + "'");
        }
    }

    /// <summary>
    /// Runs action strings: ';'-separated commands, each handed to the handler of its agent.
    /// Workflow, DataSet, Links and App are handled here; the areas that own the other agents
    /// (hardware, options, the application shell) install theirs with SetAgentHandler.
    /// </summary>
    public static class AppActions
    {
        private static readonly Dictionary<ActionAgents, Action<DecodedAppAction>> handlers = new Dictionary<ActionAgents, Action<DecodedAppAction>>
        {
            { ActionAgents.Workflow, a => a.AppContext.PerformWorkflowAction(a) },
            { ActionAgents.DataSet, a => a.AppContext.PerformDataSetAction(a) },
            { ActionAgents.Links, a => Process.Start(a.Arguments[0]) },
            { ActionAgents.App, a => Process.Start(Path.Combine(a.AppContext.WFLoadSave.WorkflowPath, a.Arguments[0])) }
        };

        public static void SetAgentHandler(ActionAgents agent, Action<DecodedAppAction> handler)
        {
            lock (handlers)
            {
                handlers[agent] = handler;
            }
        }

        /// <summary>
        /// Runs the commands of actionString in order; a command that can't be decoded or fails
        /// is logged and skipped.
        /// </summary>
        public static void PerformAction(string actionString, CalAppContext context, IContextInfo ioContext)
        {
            if (string.IsNullOrWhiteSpace(actionString))
            {
                return;
            }
            foreach (string command in actionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(c => c.Trim().Length > 0))
            {
                DecodedAppAction action;
                try
                {
                    action = new DecodedAppAction(command, context, ioContext as CalContext, null);
                }
                catch (FormatException ex)
                {
                    AppLogger.LogMessage(LoggingCategory.Error, ex.Message);
                    continue;
                }
                Perform(action);
            }
        }

        /// <summary>
        /// Hands a decoded command to its agent's handler.
        /// </summary>
        public static void Perform(DecodedAppAction action)
        {
            Action<DecodedAppAction> handler;
            lock (handlers)
            {
                handlers.TryGetValue(action.Agent, out handler);
            }
            if (handler == null)
            {
                AppLogger.LogMessage(LoggingCategory.Error, "No handler for action '" + action + "'");
                return;
            }
            try
            {
                handler(action);
            }
            catch (Exception ex)
            {
                AppLogger.WriteExceptionMessage(ex);
            }
        }
    }

    /// <summary>
    /// Decoded commands waiting to run, one at a time and in order, on the thread (the UI's)
    /// that queued the first of them.
    /// </summary>
    public class AppActionQueue
    {
        private static readonly AppActionQueue instance = new AppActionQueue();
        private readonly List<DecodedAppAction> pending = new List<DecodedAppAction>();
        private bool running;

        public static AppActionQueue Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Queues action at position (-1: after those waiting).
        /// </summary>
        public void EnqueueSyncCommand(DecodedAppAction action, int position)
        {
            lock (pending)
            {
                pending.Insert(position < 0 || position > pending.Count ? pending.Count : position, action);
                if (running)
                {
                    return;
                }
                running = true;
            }
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null)
            {
                RunPending(null);
            }
            else
            {
                context.Post(RunPending, null);
            }
        }

        private void RunPending(object state)
        {
            while (true)
            {
                DecodedAppAction next;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        running = false;
                        return;
                    }
                    next = pending[0];
                    pending.RemoveAt(0);
                }
                AppActions.Perform(next);
            }
        }
    }
}
