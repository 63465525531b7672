using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using CalMAN_Workflow;
using System.Windows.Controls;
using CalAppPlatform;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CalUI
{
    /// <summary>
    /// A canvas that handles the drawing of ChildWindowsFrames
    /// </summary>
    public partial class WorkflowCanvas : UserControl
    {
        /// <summary>
        /// Fixed at construction and passed to the visuals manager for every frame this canvas
        /// fetches or returns.
        /// </summary>
        private readonly bool isPrintable;
        /// <summary>
        /// The two canvases swap roles. A new window list is built in BackBuffer while it is not
        /// shown, then swapped in as CurrentBuffer.
        /// </summary>
        private Canvas BackBuffer;
        private Canvas CurrentBuffer;

        /// <summary>
        /// The dictionary that holds all known windows
        /// </summary>
        public Dictionary<ChildWindow, ChildWindowFrame> WindowsInUse = new Dictionary<ChildWindow, ChildWindowFrame>();

        /// <summary>
        /// NextListLocker guards only the hand-off of NextList between the caller's thread and the
        /// dispatcher. AddRemoveLocker guards WindowsInUse and the buffers' children.
        /// </summary>
        private readonly object NextListLocker = new object();
        private readonly object AddRemoveLocker = new object();

        /// <summary>
        /// Identifies the UnhookToggle dependency property
        /// </summary>
        public static readonly DependencyProperty UnhookToggleProperty = DependencyProperty.Register("UnhookToggle", typeof(bool), typeof(WorkflowCanvas), new PropertyMetadata(new PropertyChangedCallback(UnHookItemsSource)));

        /// <summary>
        /// Identifies the ChildWindowSource dependency property
        /// </summary>
        public static readonly DependencyProperty ChildWindowSourceProperty = DependencyProperty.Register("ChildWindowSource", typeof(IEnumerable<ChildWindow>), typeof(WorkflowCanvas), new PropertyMetadata(new PropertyChangedCallback(WireInItemsSource)));

        /// <summary>
        /// A canvas that handles the drawing of ChildWindowsFrames
        /// </summary>
        public WorkflowCanvas()
        {
            InitializeComponent();
            // Buffer1 is treated as the shown canvas first, so the first update fills Buffer2 and
            // makes it current.
            this.CurrentBuffer = this.Buffer1;
            this.BackBuffer = this.Buffer2;
        }

        /// <summary>
        /// A canvas that handles the drawing of ChildWindowsFrames
        /// </summary>
        public WorkflowCanvas(bool isPrintable):this()
        {
            this.isPrintable = isPrintable;
        }

        /// <summary>
        /// An unuesed hack
        /// </summary>
        public bool UnhookToggle
        {
            get { return (bool) GetValue(UnhookToggleProperty); }
            set { SetValue(UnhookToggleProperty, value); }
        }

        /// <summary>
        /// Only a change to true clears the canvas. False or a non-bool value is ignored.
        /// </summary>
        private static void UnHookItemsSource(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var wc = obj as WorkflowCanvas;
            if (wc != null)
            {
                if (e.NewValue is bool)
                {
                    bool value = (bool) e.NewValue;
                    if (value == false) return;
                }
                else
                {
                    return;
                }

                // An empty list is used rather than null because a null NextList means nothing is
                // pending and would skip the redraw.
                UpdateCanvasItems(wc, new List<ChildWindow>());
            }
        }

        /// <summary>
        /// The source of the child windows. This linked to the Childwindows of the active workflow
        /// </summary>
        public IEnumerable<ChildWindow> ChildWindowSource
        {
            get { return (IEnumerable<ChildWindow>)GetValue(ChildWindowSourceProperty); }
            set { SetValue(ChildWindowSourceProperty, value); }
        }


        private static void WireInItemsSource(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var wc = obj as WorkflowCanvas;
            if (wc != null)
            {
                // A source that is not an IList<ChildWindow> arrives as null, so the queued pass
                // finds nothing pending and the canvas is not redrawn.
                UpdateCanvasItems(wc, e.NewValue as IList<ChildWindow>);
            }
        }

        /// <summary>
        /// Callable from any thread. If several calls happen before the dispatcher runs, only the
        /// last list is kept. The later queued passes find NextList null and return early.
        /// </summary>
        private static void UpdateCanvasItems(WorkflowCanvas canvas, IList<ChildWindow> newList)
        {
            lock (canvas.NextListLocker)
            {
                canvas.NextList = newList;
            }

            canvas.Dispatcher.BeginInvoke(new Action(() =>
                {
                    canvas.UpdateCurrentItemList();
                }));
        }

        /// <summary>
        /// A list of windows to draw during the next UpdateCurrentItemList call
        /// </summary>
        private IList<ChildWindow> NextList
        {
            get { return _NextList; }
            set { _NextList = value; }
        }

        /// <summary>
        /// The items being drawn in a currently
        /// </summary>
        private IList<ChildWindow> CurrentList
        {
            get { return _CurrentList; }
            set { _CurrentList = value; }
        }

        /// <summary>
        /// Runs on the dispatcher in this order: take the pending list, subscribe to it, fill the
        /// back buffer, swap, hide the old buffer, unsubscribe the old list, then release the old
        /// frames. The old frames stay visible until the new buffer is ready.
        /// </summary>
        private void UpdateCurrentItemList()
        {
            lock (AddRemoveLocker)
            {
                var watch = new Stopwatch();
                watch.Start();
                // A lock is reentrant on the same thread, so this flag also stops a nested call,
                // for example one raised during layout, from starting a second swap.
                if (this.ListLockerGuard == 0)
                {
                    this.ListLockerGuard = 1;
                    IList<ChildWindow> workingList;
                    lock (this.NextListLocker)
                    {
                        if (this.NextList == null)
                        {
                            // The flag must be reset before this early return, or every later
                            // update would be skipped.
                            this.ListLockerGuard = 0;
                            return;
                        }
                        workingList = this.NextList;
                        this.NextList = null;
                    }

                    // Once subscribed, adds, removes and replaces on the live list are applied
                    // frame by frame instead of by a full swap.
                    if (workingList is INotifyCollectionChanged)
                    {
                        (workingList as INotifyCollectionChanged).CollectionChanged += UpdateCanvasItems;
                    }

                    // Clears any frames left in the back buffer so a window is not given a second
                    // frame.
                    if (BackBuffer.Children.Count > 0)
                    {
                        ClearCanvas(this.BackBuffer);
                    }

                    if (workingList != null) AddCanvasItems(workingList as IList, BackBuffer);

                    var temp = this.CurrentBuffer;
                    this.CurrentBuffer = this.BackBuffer;
                    this.BackBuffer = temp;

                    BackBuffer.Visibility = Visibility.Hidden;

                    CurrentBuffer.Visibility = Visibility.Visible;

                    // The cast to object lets the interface test compile against the list type.
                    // Unsubscribing stops the previous list's edits from reaching the canvas.
                    if ((object)this.CurrentList is INotifyCollectionChanged)
                        ((this.CurrentList as INotifyCollectionChanged)).CollectionChanged -= UpdateCanvasItems;

                    this.CurrentList = workingList;
                    // Frames of the previous list are removed from WindowsInUse here and unbound
                    // from their windows.
                    ClearCanvas(this.BackBuffer);
                    if (this.BackBuffer.Children.Count > 0)
                    {
                        this.BackBuffer.UpdateLayout();
                    }
                    this.ListLockerGuard = 0;
                }
                // Runs even when the guard skipped the swap.
                InvalidateVisual();
                UpdateLayout();
                watch.Stop();
                AppLogger.LogMessage(LoggingCategory.Developer, string.Format("Tab swap {0}", watch.ElapsedMilliseconds));
            }
        }

        /// <summary>
        /// Raised on the collection's thread. Invoke blocks that thread until the change is applied
        /// on the UI thread. Move and Reset actions are ignored.
        /// </summary>
        private void UpdateCanvasItems(object obj, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            AddCanvasItems(e.NewItems, CurrentBuffer);
                            break;

                        case NotifyCollectionChangedAction.Remove:
                            RemoveCanvasItems(e.OldItems, CurrentBuffer);
                            break;

                        case NotifyCollectionChangedAction.Replace:
                            RemoveCanvasItems(e.OldItems, CurrentBuffer);
                            AddCanvasItems(e.NewItems, CurrentBuffer);
                            break;
                    }
                })); 
        }

        /// <summary>
        /// Remove the ChildWindowFrame that are currently being drawn upon the canvas
        /// </summary>
        /// <param name="oldWindowsE"></param>
        private void RemoveCanvasItems(IList oldWindowsE, Canvas buffer)
        {
            if (oldWindowsE != null)
            {
                // The items are copied before the lock is taken, so the loop works on a fixed
                // snapshot.
                ChildWindow[] windows = oldWindowsE.Cast<ChildWindow>().ToArray();

                lock (AddRemoveLocker)
                {
                    foreach (ChildWindow currWin in windows)
                    {
                        if (this.WindowsInUse.ContainsKey(currWin))
                        {
                            ChildWindowFrame oldWindow = this.WindowsInUse[currWin];
                            buffer.Children.Remove(oldWindow);
                            this.WindowsInUse.Remove(currWin);
                            WorkflowVisualsManager.ReturnFinalVisuals(oldWindow, this.isPrintable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every frame from the canvas and returns its visuals to the visual manager
        /// </summary>
        /// <param name="buffer"></param>
        private void ClearCanvas(Canvas buffer)
        {
            lock (AddRemoveLocker)
            {
                List<FrameworkElement> collToClean = new List<FrameworkElement>();
                foreach (var oldWindow in buffer.Children)
                {
                    if (oldWindow is FrameworkElement)
                    {
                        collToClean.Add(oldWindow as FrameworkElement);
                    }
                }

                foreach (var fw in collToClean)
                {
                    ChildWindow oldWindow = fw.DataContext as ChildWindow;
                    if (oldWindow != null && this.WindowsInUse.ContainsKey(oldWindow))
                    {
                        // A window the new list shares has its entry on the new buffer's frame
                        // by now; only this buffer's frame is let go.
                        if (this.WindowsInUse[oldWindow] == fw)
                            this.WindowsInUse.Remove(oldWindow);

                        WorkflowVisualsManager.ReturnFinalVisuals(fw as ChildWindowFrame, this.isPrintable);
                    }
                }
            }
            // The children are cleared after the lock is released, once the bookkeeping is done.
            if (buffer.Children.Count > 0)
                buffer.Children.Clear();
        }

        /// <summary>
        /// Add a ChildWindowFrame for each of the ChildWindows to the canvas
        /// </summary>
        /// <param name="newWindows"></param>
        /// 
        private void AddCanvasItems(IList newWindows, Canvas buffer)
        {
            WorkflowVisualsManager.getTimer.Reset();
            WorkflowVisualsManager.bindTimer.Reset();
            if (newWindows != null)
            {
                ChildWindow[] windows = newWindows.Cast<ChildWindow>().ToArray();
                lock (AddRemoveLocker)
                {
                    foreach (ChildWindow currWin in windows)
                    {
                        if (currWin == null)
                        {
                            throw new ArgumentNullException("window", "IList newWindows includes a null entry");
                        }
                        if (IsSupportedWindowType(currWin.ItemType) && WorkflowVisualsFactory.GetVisualType(currWin.ItemType) != null)
                        {
                            // A window whose frame stands on the other buffer, one the new list
                            // shares with the shown one, gets a frame on this buffer too.
                            if (!this.WindowsInUse.ContainsKey(currWin) || this.WindowsInUse[currWin].Parent != buffer)
                            {
                                ChildWindowFrame newFrame = WorkflowVisualsManager.GetFinalVisual(currWin, this.isPrintable);
                                WindowsInUse[currWin] = newFrame;

                                try
                                {
                                    buffer.Children.Add(newFrame);
                                }
                                catch (ArgumentException ex)
                                {
                                    // An ArgumentException from Children.Add usually means the
                                    // element already has a parent. It is rethrown with that
                                    // parent's name or type to show where the frame is attached.
                                    if (newFrame.Parent != buffer)
                                    {
                                        var parent = newFrame.Parent as FrameworkElement;
                                        string parentName = newFrame.Parent.GetType().ToString();
                                        if (parent != null)
                                        {
                                            parentName = parent.Name;
                                        }
                                        throw new ArgumentException("frame does not belong to buffer " + buffer.Name + ", parent is " + parentName, ex);
                                    }
                                    else
                                    {
                                        throw new ArgumentException("Could not determine cause of ArgumentException", ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Override to prevent certain window types from being shown on this canvas.
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsSupportedWindowType(ChildWindowTypes widowType)
        {
            return true;
        }

        /// <summary>
        /// Brings the selected child window to the front of the canvas
        /// </summary>
        /// <param name="windowLogic"></param>
        public void BringToFront(ChildWindow windowLogic)
        {
            // The new z-index is one above the highest of the other frames. For example, others at
            // 2 and 5 give 6; with no other frames the result is 1.
            var maxZIndex = 0;
            var visibleCanvasChildren = this.CurrentBuffer.Children.OfType<ChildWindowFrame>().Where(c => c.WindowLogic != windowLogic);
            if (visibleCanvasChildren.Any())
            {
                maxZIndex = visibleCanvasChildren.Max(c => c.WindowLogic.BaseProps.ChildZIndex);
            }
            windowLogic.BaseProps.ChildZIndex = maxZIndex + 1;
        }

        /// <summary>
        /// Sends the selected child window to the back of the canvas
        /// </summary>
        /// <param name="cw"></param>
        public void SendToBack(ChildWindow cw)
        {
            // Only raises a shift flag on the window's properties; the z-index is not changed
            // here.
            cw.BaseProps.ChildZIndexTriggerShift = 1;
        }

        /// <summary>
        /// A way to scrape each of the top visuals to share with some other source
        /// </summary>
        /// <returns></returns>
        public List<Tuple<ChildWindow, BitmapSource>> ScrapeImages()
        {
            var ret = new List<Tuple<ChildWindow, BitmapSource>>();
            lock (this.AddRemoveLocker)
            {
                // foreach casts every child, so a child that is not a ChildWindowFrame throws
                // InvalidCastException.
                foreach (ChildWindowFrame child in CurrentBuffer.Children)
                {
                    var ChildWindow = child.DataContext as ChildWindow;
                    ret.Add(new Tuple<ChildWindow, BitmapSource>(ChildWindow, (BitmapSource)child.GetWindowBitmap()));
                }
            }

            return ret;
        }

        /// <summary>
        /// Fully refreshes the workflow canvas 
        /// </summary>
        public void DoFullRefresh()
        {
            // Pending draw work is flushed both before and after invalidating, so the repaint
            // reflects the latest state.
            Util.DoAllDrawEvents(this.Dispatcher);
            this.InvalidateVisual();
            Util.DoAllDrawEvents(this.Dispatcher);
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
        }

        //Used in UpdateCurrentItemList(); Locks it up so that only one thread can enter at a time
        //Used to verify whether UpdateCurrentItemList() is the one doing something
        private int ListLockerGuard;
        private IList<ChildWindow> _NextList;
        private IList<ChildWindow> _CurrentList;
        private bool isUpdating;
    }
}
