/*
 * Property editor for ToolTipProperty with no handlers of its own beyond loading its XAML.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ToolTipPropControl.xaml
    /// </summary>
    public partial class ToolTipPropControl : UserControl, IPropertyControl
    {
        public ToolTipPropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always typeof(ToolTipProperty), the view model this editor is paired with.
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return typeof(ToolTipProperty);
            }
        }

    }
}
