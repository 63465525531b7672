using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// A management system to recycle and save frequently come across windows
    /// </summary>
    public static class WorkflowVisualsManager
    {
        private static object SyncRoot = new object();

        /// <summary>
        /// Gets a timer for how long it takes toc reate a visual
        /// </summary>
        public static readonly Stopwatch getTimer = new Stopwatch();

        /// <summary>
        /// A stopwatch for seeing how long binding a particular frame takes
        /// </summary>
        public static readonly Stopwatch bindTimer = new Stopwatch();

        /// <summary>
        /// Gets a dictionary that has stopwatches for binding of each window type
        /// </summary>
        public static readonly Dictionary<ChildWindowTypes, createCountTimer> bindTimers = new Dictionary<ChildWindowTypes, createCountTimer>(); 

        /// <summary>
        /// Gets a Visual that has already been built
        /// </summary>
        /// <param name="childWindow"></param>
        /// <returns></returns>
        public static ChildWindowFrame GetFinalVisual(ChildWindow childWindow, bool isPrintable)
        {
            if (!WorkflowVisualsManager.bindTimers.ContainsKey(childWindow.ItemType))
            {
                WorkflowVisualsManager.bindTimers.Add(childWindow.ItemType, new createCountTimer());
            }

            WorkflowVisualsManager.getTimer.Start();
            var item = WorkflowVisualsManager.GetOrCreateVisual(childWindow.ItemType, isPrintable);
            WorkflowVisualsManager.getTimer.Stop();
            if (item != null)
            {
                // Restart already starts the watch, so bindTimer only measures the latest bind.
                // The per-type timers add up across all binds of that type.
                WorkflowVisualsManager.bindTimer.Restart();
                WorkflowVisualsManager.bindTimer.Start();
                WorkflowVisualsManager.bindTimers[childWindow.ItemType].BindCount++;
                WorkflowVisualsManager.bindTimers[childWindow.ItemType].BindTime.Start();
                // Assigning WindowLogic is the bind step that attaches the frame to this window.
                item.WindowLogic = childWindow;
                WorkflowVisualsManager.bindTimers[childWindow.ItemType].BindTime.Stop();
                WorkflowVisualsManager.bindTimer.Stop();
                item.InvalidateVisual();
                return item;
            }
            return null;
        }

        /// <summary>
        /// Returns a visual to the visual manager to be used for a different childwindow
        /// </summary>
        /// <param name="visualsFrame"></param>
        /// <param name="isPrintable"></param>
        public static void ReturnFinalVisuals(ChildWindowFrame visualsFrame, bool isPrintable)
        {
            if (visualsFrame == null)
            {
                return;
            }
            visualsFrame.WindowLogic = null;
        }

        /// <summary>
        /// Gets a visual, either from the factory or a pre-existing one.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isPrintable"></param>
        /// <returns></returns>
        private static ChildWindowFrame GetOrCreateVisual(ChildWindowTypes type, bool isPrintable)
        {
            ChildWindowFrame item = null;
            var visual = WorkflowVisualsFactory.GetVisualType(type);
            if (visual != null)
            {
                item = CreateNewVisuals(type, isPrintable);
            }
            return item;
        }

        /// <summary>
        /// Creates a brand new visual.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isPrintable"></param>
        /// <returns></returns>
        private static ChildWindowFrame CreateNewVisuals(ChildWindowTypes type, bool isPrintable)
        {
            return new ChildWindowFrame()
                {
                    FrameContent = {Content = WorkflowVisualsFactory.GetVisual(type)},
                    IsPrintable = isPrintable
                };
        }

        /// <summary>
        /// A CalMan Timer
        /// </summary>
        public class createCountTimer
        {
            /// <summary>
            /// How many times a bind has been called
            /// </summary>
            public int BindCount { get; set; }

            /// <summary>
            /// The average amount of time a bind takes
            /// </summary>
            public double AvgBind
            {
                // Whole milliseconds are divided as doubles. For example, 7 ms over 2 binds
                // gives 3.5. With no binds the average is 0.
                get
                {
                    return this.BindCount == 0 ? 0 : (double)this.BindTime.ElapsedMilliseconds/this.BindCount;
                }
            }

            /// <summary>
            /// The amount of time the bind count takes
            /// </summary>
            public readonly Stopwatch BindTime = new Stopwatch();

            /// <summary>
            /// Prints the average bind time
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return this.AvgBind.ToString();
            }
        }
    }
}
