/*
 * Shows a horizontal strip of tabs, one per history in the bound layout, and lets the user select,
 * add, rename, clear, export or remove them. Assigning CurrentLayout moves the change
 * subscriptions from the old layout to the new one and rebuilds the tabs. Any change to the
 * history collection rebuilds them again, while a change of the selected history only restyles the
 * borders. Scroll arrows move the strip one tab at a time, and their visibility and enabled state
 * are published through PropertyChanged for binding. Context menu handlers find the affected
 * history through the clicked element's DataContext.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using CalMAN_Workflow;
using CalAppPlatform;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for WorkflowTabs.xaml
    /// </summary>
    public partial class WorkflowTabs : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with a change callback so that each new value rewires the handlers. The
        /// default is null, so no tabs are built until a layout is assigned.
        /// </summary>
        public static DependencyProperty CurrentLayoutProperty = DependencyProperty.Register("CurrentLayout", typeof(Layout), typeof(WorkflowTabs), new PropertyMetadata(UpdateCurrentLayout));

        /// <summary>
        /// Both events are raised with empty arguments by the help and properties menu clicks. What
        /// happens next is up to subscribers.
        /// </summary>
        public event EventHandler HelpMenuRequest;
        public event EventHandler PropertiesMenuRequest;

        private static void UpdateCurrentLayout(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WorkflowTabs ctrl = obj as WorkflowTabs;
            if (ctrl != null)
            {
                Layout oldLayout = e.OldValue as Layout;
                // Unhooking the old layout stops it from rebuilding or restyling this control
                // after it has been replaced.
                if (oldLayout != null)
                {
                    oldLayout.PropertyChanged -= ctrl.oldLayout_PropertyChanged;
                    oldLayout.History.CollectionChanged -= ctrl.WorkflowTabs_CollectionChanged;
                }
                Layout layout = e.NewValue as Layout;
                // Assigning null only unhooks the old layout. The tabs already shown are left as
                // they were.
                if (layout != null)
                {
                    layout.PropertyChanged += ctrl.oldLayout_PropertyChanged;
                    layout.History.CollectionChanged += ctrl.WorkflowTabs_CollectionChanged;
                    ctrl.ResetTabs();
                }
            }

        }

        public Layout CurrentLayout
        {
            get { return (Layout)GetValue(CurrentLayoutProperty); }
            set { SetValue(CurrentLayoutProperty, value); }
        }



        /// <summary>
        /// This width is used when the strip fits. SizeChanged drops it to 50 when the strip is
        /// wider than the control.
        /// </summary>
        private const double TextDefault = 125;
        /// <summary>
        /// The arrows start hidden, and ScrollChanged shows them once the content overflows.
        /// </summary>
        private Visibility _ScrollersVis = Visibility.Collapsed;
        public Visibility ScrollersVis
        {
            get { return _ScrollersVis; }
            // This setter and the ones below raise PropertyChanged only on a real change, so the
            // frequent ScrollChanged updates do not notify bindings needlessly.
            set { if (_ScrollersVis != value) { _ScrollersVis = value; OnPropertyChanged("ScrollersVis"); } }
        }
        private bool _LeftScrollerEnabled;
        public bool LeftScrollerEnabled
        {
            get { return _LeftScrollerEnabled; }
            set { if (_LeftScrollerEnabled != value) { _LeftScrollerEnabled = value; OnPropertyChanged("LeftScrollerEnabled"); } }
        }
        private bool _RightScrollerEnabled;
        public bool RightScrollerEnabled
        {
            get { return _RightScrollerEnabled; }
            set { if (_RightScrollerEnabled != value) { _RightScrollerEnabled = value; OnPropertyChanged("RightScrollerEnabled"); } }
        }

        /// <summary>
        /// Starts at 500 until the first SizeChanged sets 50 or the default of 125.
        /// </summary>
        private double _TextWidth = 500;
        public double TextWidth
        {
            get { return _TextWidth; }
            set { if (_TextWidth != value) { _TextWidth = value; OnPropertyChanged("TextWidth"); } }
        }

        #region constructors

        public WorkflowTabs()
        {
            InitializeComponent();
        }
        #endregion

        #region events

        void WorkflowTabs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reorder of histories rebuilds the whole strip instead of patching
            // it.
            ResetTabs();
        }

        void oldLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a selection change needs restyling. Membership changes arrive through the
            // collection handler.
            if (e.PropertyName == "SelectedHistory")
                SetStyle();
        }
        private void History_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DataContext is the history that ResetTabs attached. The selection is timed
            // including the forced redraw, and the elapsed milliseconds are logged.
            if ((sender as FrameworkElement).DataContext is WorkflowComponent)
            {
                Stopwatch timer = new Stopwatch();
                timer.Start();
                (((sender as FrameworkElement).DataContext) as WorkflowComponent)._Select();
                Util.DoAllDrawEvents(Dispatcher);
                timer.Stop();
                AppLogger.LogMessage(LoggingCategory.Debug_Checkpoint, "New tab selected, " + timer.ElapsedMilliseconds.ToString() + "ms");
            }
        }

        private void NewHistory_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentLayout != null)
            {
                // AddNewDataHistory can return null, and only a real history becomes the
                // selection.
                DataHistory newHistory = CurrentLayout.AddNewDataHistory();
                if (newHistory != null)
                {
                    CurrentLayout.SelectedHistory = newHistory;
                }
            }
        }

        private void HistoryDelete_Click(object sender, RoutedEventArgs e)
        {
            // The history comes from the menu item's DataContext. Removal is skipped when no
            // layout is bound.
            DataHistory history = (sender as MenuItem).DataContext as DataHistory;
            if (CurrentLayout != null)
            {
                CurrentLayout.RemoveHistory(history);
            }
        }

        private void RenameTab_Click(object sender, RoutedEventArgs e)
        {
            DataHistory history = (sender as MenuItem).DataContext as DataHistory;
            // The prompt opens with the current title selected. The title changes only when the
            // dialog result is true; cancelling or closing leaves it unchanged.
            PromptDialog prompt = new PromptDialog(Localizer.LOC("RENAME_TAB"), Localizer.LOC("RENAME_TAB_PROMPT"));
            prompt.TextBox1.Text = history.TitleProp.Title;
            prompt.TextBox1.SelectAll();
            prompt.ShowDialog();
            if (prompt.DialogResult.HasValue)
            {
                if (prompt.DialogResult.Value == true)
                {
                    history.TitleProp.Title = prompt.TextBox1.Text;
                }
            }
        }


        #endregion

        #region methods

        private void ResetTabs()
        {
            // Old tabs have their DataContext cleared before they are removed from the panel.
            foreach (UIElement element in TabStackPanel.Children)
            {
                if (element is FrameworkElement)
                {
                    (element as FrameworkElement).DataContext = null;
                }
            }
            TabStackPanel.Children.Clear();
            // Needs a non-null CurrentLayout. It is called only from the layout callback with a
            // new layout, or from that layout's collection handler. Each history gets a Border
            // holding a title TextBlock, styled from this control's resources and added in
            // collection order.
            foreach (DataHistoryReportPageBase hist in CurrentLayout.History)
            {
                Border portion = new Border();
                TextBlock txt = new TextBlock();
                // The binding source is the history itself, so a rename shows at once without a
                // rebuild.
                txt.SetBinding(TextBlock.TextProperty, new Binding("TitleProp.Title") { Source = hist });
                txt.Style = (Style)this.Resources["TabText"];

                portion.Child = txt;
                portion.Style = (Style)this.Resources["HistoryTabBorder"];

                portion.DataContext = hist;
                // Attached to MouseDown, so any mouse button selects a tab, despite the handler's
                // name.
                portion.MouseDown += History_MouseLeftButtonDown;
                portion.Cursor = Cursors.Hand;

                TabStackPanel.Children.Add(portion);
            }
            // A tab's border depends on its neighbour and on the selection, so styling runs only
            // after every tab exists.
            SetStyle();
        }

        /// <summary>
        /// Adjusts tab borders so that the divider next to the selected tab disappears. For
        /// example, with three tabs and the second selected, the first gets thickness 0, the second
        /// gets 1 on both sides, and the third is never touched because it has no successor.
        /// </summary>
        private void SetStyle()
        {
            if (TabStackPanel.Children.Count > 0)
            {
                if (TabStackPanel.Children[0] is Border)
                {
                    // The first tab always gets top-left rounding and a right divider. If the
                    // second tab is selected, the divider goes. If the first tab is selected, it
                    // is rounded on both top corners instead.
                    Border element = (TabStackPanel.Children[0] as Border);
                    var hist = element.DataContext as DataHistoryReportPageBase;
                    element.CornerRadius = (CornerRadius)Application.Current.Resources["StandardRoundedTopLeft"];
                    element.BorderThickness = new Thickness(0, 0, 1, 0);
                    if (TabStackPanel.Children.Count > 1)
                    {
                        if (TabStackPanel.Children[1] is Border)
                        {
                            var nextElement = (TabStackPanel.Children[1] as Border);
                            DataHistoryReportPageBase nextHist = nextElement.DataContext as DataHistoryReportPageBase;
                            if (nextHist != null)
                            {

                                if (nextHist == CurrentLayout.SelectedHistory)
                                {
                                    element.BorderThickness = new Thickness(0);
                                }
                                else if (hist == CurrentLayout.SelectedHistory)
                                {
                                    element.CornerRadius = (CornerRadius)Application.Current.Resources["StandardRoundedTop"];
                                }
                            }
                        }
                    }

                }
            }
            // Tabs from the second onward follow the same rule against their successor. The last
            // tab is never changed here.
            for (int index = 1; index < TabStackPanel.Children.Count; index++)
            {
                if (TabStackPanel.Children[index] is Border)
                {
                    Border element = (TabStackPanel.Children[index] as Border);
                    var hist = element.DataContext as DataHistoryReportPageBase;
                    if (TabStackPanel.Children.Count > index + 1)
                    {
                        if (TabStackPanel.Children[index + 1] is Border)
                        {
                            var nextElement = (TabStackPanel.Children[index + 1] as Border);
                            DataHistoryReportPageBase nextHist = nextElement.DataContext as DataHistoryReportPageBase;
                            if (nextHist != null)
                            {
                                if (nextHist == CurrentLayout.SelectedHistory)
                                {
                                    element.BorderThickness = new Thickness(0);
                                }
                                else if (hist == CurrentLayout.SelectedHistory)
                                {
                                    element.BorderThickness = new Thickness(1, 0, 1, 0);
                                }
                                else element.BorderThickness = new Thickness(0, 0, 1, 0);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        private void HelpMenuClick(object sender, RoutedEventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot make the call fail.
            EventHandler handler = this.HelpMenuRequest;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void PropertiesMenuClick(object sender, RoutedEventArgs e)
        {
            EventHandler handler = this.PropertiesMenuRequest;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Compares the full width of the tab strip with this control. Overflowing tabs shrink
            // their text to 50; otherwise the text returns to the default of 125.
            if (TabStackPanel.ActualWidth > this.ActualWidth)
            {
                TextWidth = 50;
            }
            else
            {
                TextWidth = TextDefault;
            }
        }

        /// <summary>
        /// fires when the user clicks on the left scroller
        /// figure out how far we can get to the left by cycling through all of the elements in the stackpanel
        /// until we find one that's has negative (as in, off screen) coordinates, then scroll the panel
        /// so that the element is on screen
        /// </summary>
        private void ScrollLeft_Click(object sender, MouseButtonEventArgs e)
        {
            // Scans in order for the first tab whose left edge is off the left side while the next
            // tab's left edge is not. It then scrolls by that tab's negative X so the tab's left
            // edge lands at 0. For example, offset 300 with the tab at X -80 gives offset 220. The
            // last tab is never picked, since it has no successor.
            for (int i = 0; i < TabStackPanel.Children.Count; i++)
            {
                if (TabStackPanel.Children[i] is Border)
                {
                    Border element = TabStackPanel.Children[i] as Border;
                    Point relativePoint = element.TransformToAncestor(TabsPanelScroller).Transform(new Point(0, 0));
                    if (relativePoint.X < 0)
                    {
                        //make sure that this is a "full" element, as in, one that is completely off screen
                        if (i + 1 < TabStackPanel.Children.Count)
                        {
                            Point Ppoint2 = (TabStackPanel.Children[i + 1] as Border).TransformToAncestor(TabsPanelScroller).Transform(new Point(0, 0));
                            if (Ppoint2.X >= 0)
                            {
                                double offset = TabsPanelScroller.HorizontalOffset + relativePoint.X;
                                TabsPanelScroller.ScrollToHorizontalOffset(offset);
                                return;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// fires when the user clicks on the right scroller arrow
        /// figure out how far we can get to the right by cycling through all of the elements in the stackpanel
        /// until we find one that has side that's off to the right, then set the scroll control to reveal the element fully
        /// </summary>
        private void ScrollRight_Click(object sender, MouseButtonEventArgs e)
        {
            double viewWidth = TabsPanelScroller.ViewportWidth;
            double totalWidth = TabsPanelScroller.ExtentWidth;

            foreach (UIElement UItab in TabStackPanel.Children)
            {
                if (UItab is Border)
                {
                    Border tab = UItab as Border;
                    Point relativePoint = tab.TransformToAncestor(TabsPanelScroller).Transform(new Point(0, 0));
                    // Picks the first tab whose right edge passes the viewport and scrolls by the
                    // overhang. For example, with viewport 400 and a tab at X 350 that is 120
                    // wide, the overhang is 70, so the offset grows by 70 and the tab's right edge
                    // meets the viewport edge.
                    if (relativePoint.X + tab.ActualWidth > viewWidth)
                    {
                        //get how far left the tab that's off screen is
                        double moveAmount;
                        moveAmount = (relativePoint.X + tab.ActualWidth) - viewWidth;

                        double offset = TabsPanelScroller.HorizontalOffset + moveAmount;
                        TabsPanelScroller.ScrollToHorizontalOffset(offset);

                        return;
                    }
                }
            }
        }

        #region INOTIFY

        //handle the INPC event
        public event PropertyChangedEventHandler PropertyChanged; //strictly for implimenting INotifyPropertyChanged
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void TabsPanelScroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The arrows appear as soon as the extent exceeds the viewport. They hide again only
            // when the extent falls below the viewport plus both arrow widths minus 2. For
            // example, two 20-wide arrows give a buffer of 38, so with a 362 viewport the arrows
            // stay until the extent drops below 400.
            if (ScrollersVis == Visibility.Collapsed)
            {
                //this is where we do a diagnostic to make sure that we can actually scroll, before changing it to visible
                if (e.ExtentWidth > e.ViewportWidth)
                {
                    ScrollersVis = Visibility.Visible;
                }
            }
            else
            {
                double buffer = LeftScroller.ActualWidth + RightScroller.ActualWidth - 2;
                //now the reverse
                if (e.ExtentWidth < e.ViewportWidth + buffer)
                {
                    ScrollersVis = Visibility.Collapsed;
                }
            }

            //changes for the arrows buttons
            LeftScrollerEnabled = !(e.HorizontalOffset == 0);
            // The left arrow is enabled whenever the offset is not 0. The right arrow is enabled
            // unless offset plus viewport exactly equals the extent, which is an exact double
            // comparison. For example, offset 0 with viewport and extent both 400 disables both
            // arrows.
            RightScrollerEnabled = !(e.HorizontalOffset + e.ViewportWidth == e.ExtentWidth);
        }

        private void Export_Data_Click(object sender, RoutedEventArgs e)
        {
            // Opens the export dialog modally for the history behind the clicked element. This
            // control's DataContext is passed as the app context, or null if it is not one.
            if (sender is FrameworkElement)
            {
                DataHistory history = (sender as FrameworkElement).DataContext as DataHistory;
                if (history != null)
                {
                    DataExportTool winExportTool = new DataExportTool(history, this.DataContext as CalAppContext);
                    winExportTool.ShowDialog();
                }
            }
        }

        private void Clear_Data_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                DataHistory history = (sender as FrameworkElement).DataContext as DataHistory;
                if (null != history)
                {
                    // The data is cleared only if the user confirms with OK.
                    if (UI_IUserInteraction.GetUserResponse(Localizer.LOC("CONFIRM_TAB_CLEAR"),string.Empty, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                    {
                        history.ClearData();
                    }
                }
            }
        }
    }
}
