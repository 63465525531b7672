/*
 * Edits a LayoutItemsProperty whose child windows appear as elements in this control. A mouse
 * click selects a window, and a remove action deletes one after a Yes/No confirmation. Both
 * handlers recover the ChildWindow from the clicked element's DataContext and hand it to the view
 * model. They do nothing when either the view model or the window cannot be found.
 */
using CalAppPlatform;
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for LayoutItemsPropControl.xaml
    /// </summary>
    public partial class LayoutItemsPropControl : System.Windows.Controls.UserControl, IPropertyControl
    {
        public LayoutItemsPropControl()
        {
            InitializeComponent();
        }

        public Type ViewModelType
        {
            get
            {
                return typeof(LayoutItemsProperty);
            }
        }


        /// <summary>
        /// Mouse-button handler that passes the clicked element's window to the view model's
        /// SelectWindow.
        /// </summary>
        private void SelectChildWindow(object sender, MouseButtonEventArgs e)
        {
            LayoutItemsProperty vm = this.DataContext as LayoutItemsProperty;
            if (vm != null)
            {
                ChildWindow childWindow = GetWindowFromSender(sender);
                if (childWindow != null)
                {
                    vm.SelectWindow(childWindow);
                }
            }
        }

        /// <summary>
        /// Returns null when the sender is not a FrameworkElement or its data context is not a
        /// ChildWindow, and callers treat that as nothing to act on.
        /// </summary>
        private static ChildWindow GetWindowFromSender(object sender)
        {
            ChildWindow retVal = null;
            FrameworkElement sourceElement = sender as FrameworkElement;
            if (sourceElement != null)
            {
                retVal = sourceElement.DataContext as ChildWindow;
            }
            return retVal;
        }



        private void RemoveChildWindow(object sender, RoutedEventArgs e)
        {
            LayoutItemsProperty vm = this.DataContext as LayoutItemsProperty;
            if (vm != null)
            {
                ChildWindow childWindow = GetWindowFromSender(sender);
                if (childWindow != null)
                {
                    //Double check
                    if (UI_IUserInteraction.GetUserResponse(string.Format(Localizer.LOC("CONFIRM_WINDOW_REMOVAL"), Localizer.LOC(childWindow.ItemType.ToString())), "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Reached only on a Yes answer. The prompt is the localized confirmation
                        // text with the localized name of the window's ItemType filled in.
                        vm.RemoveWIndow(childWindow);
                    }
                }
            }

        }


    }
}
