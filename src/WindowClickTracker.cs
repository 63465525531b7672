using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CalUI
{
    /// <summary>
    /// Class to intercept mouse clicks at the window level
    /// Generates events for subscribed controls that are NOT children of the control raising the the click
    /// Prevents event 'bubbling' that occurs in WPF
    /// </summary>
    public static class WindowClickTracker
    {
        private static object syncLock = new object();
        static Dictionary<UIElement, MouseButtonEventHandler> NotificationList = new Dictionary<UIElement, MouseButtonEventHandler>();
        static Window WindowToWatch;

        /// <summary>
        /// Give this a window and we can emulate the "control already has focus" WPF problem
        /// </summary>
        public static void SetWindowToWatch(Window window)
        {
            if (WindowToWatch != null)
            {
                WindowToWatch.PreviewMouseDown -= CatchMouseDown;
            }
            WindowToWatch = window;
            WindowToWatch.PreviewMouseDown += CatchMouseDown;
        }

        private static void CatchMouseDown(object sender, MouseButtonEventArgs e)
        {
            lock (syncLock)
            {
                UIElement sourceElement = e.OriginalSource as UIElement;
                DependencyObject sourceLogicalParent = sourceElement;
                if (sourceElement != null)
                {
                    if (!(WindowToWatch.IsAncestorOf(sourceElement)))
                    {
                        //take care of situations where the items are not formally aware of their parents
                        //like ItemsSource controls
                        List<DependencyObject> logicalParentList = new List<DependencyObject>();
                        DependencyObject parentObject;
                        for (parentObject = VisualTreeHelper.GetParent(sourceElement); parentObject != null; parentObject = VisualTreeHelper.GetParent(parentObject))
                        {
                            logicalParentList.Add(parentObject);
                        }
                        //get the last object
                        DependencyObject lastObject = null;
                        if (logicalParentList.Count > 0)
                        {
                            lastObject = LogicalTreeHelper.GetParent(logicalParentList[logicalParentList.Count - 1]);
                        }
                        if (lastObject != null)
                        {
                            sourceLogicalParent = lastObject;
                        }
                    }

                    foreach (KeyValuePair<UIElement, MouseButtonEventHandler> kvp in new Dictionary<UIElement, MouseButtonEventHandler>(NotificationList))
                    {
                        if (!(kvp.Key.IsAncestorOf(sourceLogicalParent)))
                        {
                            kvp.Value(sender, e);
                        }
                    }
                }
            }
            e.Handled = false; //allow the event to complete
        }

        public static void RegisterForOutOfElementClick(UIElement element, MouseButtonEventHandler eventHandler)
        {
            lock (syncLock)
            {
                if (NotificationList.ContainsKey(element))
                {
                    NotificationList[element] = eventHandler;
                }
                else
                {
                    NotificationList.Add(element, eventHandler);
                }
            }
        }

        public static void DeregisterForOutOfElementClick(UIElement element, MouseButtonEventHandler eventHandler)
        {
            lock (syncLock)
            {
                if (NotificationList.ContainsKey(element))
                {
                    NotificationList.Remove(element);
                }
            }
        }
    }//endclass WindowClickTracker
}
