/*
 * Hosts a panel of property editors and shows only those whose view model appears in the bound
 * PropertyList. Setting PropertyList runs a callback that walks the children of propertyPanel.
 * Each child that implements IPropertyControl is matched by exact type against the list: a match
 * becomes its DataContext and the child is shown, otherwise it is collapsed and its DataContext is
 * set to null. Children that do not implement IPropertyControl are left as they are. ActiveElement
 * is only stored here for binding.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for PropertyMasterControl.xaml
    /// </summary>
    public partial class PropertyMasterControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Unlike PropertyList, this has no change callback, so setting it triggers no code in this
        /// control.
        /// </summary>
        public static DependencyProperty ActiveElementProperty = DependencyProperty.Register("ActiveElement", typeof(IActivate), typeof(PropertyMasterControl));

        public IActivate ActiveElement
        {
            get { return ((IActivate)GetValue(ActiveElementProperty)); }
            set
            {
                SetValue(ActiveElementProperty, value);
            }
        }

        /// <summary>
        /// The callback fires only when the collection reference changes; items added to or removed
        /// from the same collection do not rerun the matching.
        /// </summary>
        public static DependencyProperty PropertyListProperty = DependencyProperty.Register("PropertyList", typeof(ReadOnlyObservableCollection<PropertiesControlVM>),
                                                                    typeof(PropertyMasterControl),
                        new PropertyMetadata(new PropertyChangedCallback(PropertyListChangedCallback)));

        public ReadOnlyObservableCollection<PropertiesControlVM> PropertyList
        {
            get { return ((ReadOnlyObservableCollection<PropertiesControlVM>)GetValue(PropertyListProperty)); }
            set
            {
                SetValue(PropertyListProperty, value);
            }
        }

        private static void PropertyListChangedCallback(DependencyObject ownerObject, DependencyPropertyChangedEventArgs e)
        {
            PropertyMasterControl control = ownerObject as PropertyMasterControl;

            if (control != null)
            {
                control.UpdatePropertyBindings(e);
            }
        }

        /// <summary>
        /// Callback when the property list changes.  
        /// Updates property control bindings to 
        /// the view models in the new list.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UpdatePropertyBindings(DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null when the value is cleared or of another type, which
            // ResetPropertyVMs treats as hide everything.
            ReadOnlyObservableCollection<PropertiesControlVM> newList = e.NewValue as ReadOnlyObservableCollection<PropertiesControlVM>;

            ResetPropertyVMs(newList);

        }

        private void ResetPropertyVMs(ReadOnlyObservableCollection<PropertiesControlVM> newList)
        {
            if (newList != null)
            {
                foreach (var tempControl in propertyPanel.Children)
                {
                    if (tempControl is IPropertyControl)
                    {
                        // Matching compares GetType() for equality, so a subclass of ViewModelType
                        // does not match; if several entries share the type, the first one wins.
                        // The lambda parameter reuses the name PropertiesControlVM as a variable.
                        PropertiesControlVM subVM = newList.FirstOrDefault(PropertiesControlVM => ((tempControl as IPropertyControl).ViewModelType == PropertiesControlVM.GetType()));

                        // For example, a list holding only a PageCountProperty shows the page
                        // count editor and collapses every other editor, clearing their
                        // DataContext.
                        if (subVM != null)
                        {
                            (tempControl as Control).DataContext = subVM;
                            (tempControl as UIElement).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            (tempControl as UIElement).Visibility = Visibility.Collapsed;
                            (tempControl as Control).DataContext = subVM;
                        }

                    }
                }
            }
            else
            {
                // With no list, editors are collapsed but keep their previous DataContext, unlike
                // the branch above, which clears it.
                foreach (var tempControl in propertyPanel.Children)
                {
                    if (tempControl is IPropertyControl)
                    {
                        (tempControl as UIElement).Visibility = Visibility.Collapsed;
                    }
                }
            }
        }



        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyMasterControl" /> class.
        /// </summary>
        public PropertyMasterControl()
        {
            InitializeComponent();
        }
    }
}
