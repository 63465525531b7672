using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cal.CalIO
{
    /// <summary>
    /// A hardware operation. The context is the one a ContextIOCommand runs it in, or null for a
    /// DirectHardwareCommand.
    /// </summary>
    public interface IIOHardwareAction
    {
        void Execute(CalContext context);
    }

    /// <summary>
    /// An action queued to the IO manager, with the callback run when it ends.
    /// </summary>
    public abstract class IOCommand
    {
        private readonly Action<object> callback;
        private readonly object state;
        private SynchronizationContext caller;

        protected IOCommand(IIOHardwareAction action, Action<object> callback, object state)
        {
            Action = action;
            this.callback = callback;
            this.state = state;
        }

        internal IIOHardwareAction Action { get; private set; }

        /// <summary>What stopped the action, or null when it ran through.</summary>
        public Exception Error { get; private set; }

        internal void Queued()
        {
            caller = SynchronizationContext.Current;
        }

        /// <summary>Records the outcome and runs the callback on the queuing thread's context, if it had one.</summary>
        internal void Complete(Exception error)
        {
            Error = error;
            if (callback == null)
                return;
            if (caller != null)
                caller.Post(callback.Invoke, state);
            else
                callback(state);
        }
    }

    /// <summary>
    /// An action run in an IO context, in turn with the other queued commands.
    /// </summary>
    public class ContextIOCommand : IOCommand
    {
        public ContextIOCommand(IIOHardwareAction action, CalContext context) : this(action, context, null, null)
        {
        }

        public ContextIOCommand(IIOHardwareAction action, CalContext context, Action<object> callback, object state) : base(action, callback, state)
        {
            Contexts = new[] { context };
        }

        public CalContext[] Contexts { get; private set; }
    }

    /// <summary>
    /// An action on hardware it names itself, run at once beside the queue.
    /// </summary>
    public class DirectHardwareCommand : IOCommand
    {
        public DirectHardwareCommand(IIOHardwareAction action, Action<object> callback, object state) : base(action, callback, state)
        {
        }
    }

    /// <summary>
    /// Runs hardware commands off the UI thread: queued commands one at a time on one worker
    /// thread, direct commands on the thread pool.
    /// </summary>
    public partial class IOManager
    {
        private static readonly IOManager instance = new IOManager();
        private readonly List<ContextIOCommand> queue = new List<ContextIOCommand>();
        private ContextIOCommand running;
        private Thread worker;

        public static IOManager Instance { get { return instance; } }

        /// <summary>
        /// Raised, on the IO thread, when a device action fails (not when it is cancelled).
        /// </summary>
        public static event EventHandler<UnhandledExceptionEventArgs> HardwareError;

        public void EnqueueSyncCommand(ContextIOCommand command)
        {
            command.Queued();
            lock (queue)
            {
                queue.Add(command);
                if (worker == null)
                {
                    worker = new Thread(Work) { IsBackground = true, Name = "IOManager" };
                    worker.Start();
                }
                Monitor.Pulse(queue);
            }
        }

        public void ExecuteAsyncCommand(DirectHardwareCommand command)
        {
            command.Queued();
            ThreadPool.QueueUserWorkItem(state => Run(command, new CalContext[] { null }));
        }

        /// <summary>Drops the context's queued commands and stops the one running, at its next step.</summary>
        public void Cancel(CalContext context)
        {
            List<ContextIOCommand> dropped;
            lock (queue)
            {
                dropped = queue.Where(c => c.Contexts.Contains(context)).ToList();
                queue.RemoveAll(dropped.Contains);
                if (running != null && running.Contexts.Contains(context))
                    context.CancelRequested = true;
            }
            context.Pause.Set();
            foreach (ContextIOCommand command in dropped)
                command.Complete(new OperationCanceledException());
        }

        private void Work()
        {
            while (true)
            {
                lock (queue)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(queue);
                    running = queue[0];
                    queue.RemoveAt(0);
                }
                Run(running, running.Contexts);
            }
        }

        private void Run(IOCommand command, CalContext[] contexts)
        {
            Exception error = null;
            CalContext[] inIO = contexts.Where(c => c != null).ToArray();
            try
            {
                foreach (CalContext context in inIO)
                    context.HardwareInIO = true;
                foreach (CalContext context in contexts)
                {
                    if (context != null && !context.Proceed())
                        throw new OperationCanceledException();
                    command.Action.Execute(context);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                lock (queue)
                {
                    if (running == command)
                        running = null;
                    foreach (CalContext context in inIO)
                        context.CancelRequested = false;
                }
                foreach (CalContext context in inIO)
                    context.HardwareInIO = false;
            }
            if (error != null && !(error is OperationCanceledException) && HardwareError != null)
                HardwareError(command, new UnhandledExceptionEventArgs(error, false));
            command.Complete(error);
        }
    }
}
