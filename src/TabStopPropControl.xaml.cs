/*
 * Property editor for TabStopProperty with no handlers of its own beyond loading its XAML.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for TabStopPropControl.xaml
    /// </summary>
    public partial class TabStopPropControl : UserControl, IPropertyControl
    {
        public TabStopPropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always typeof(TabStopProperty), the view model this editor is paired with.
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return typeof(TabStopProperty);
            }
        }
    }
}
