/*
 * Property editor for TextAlignmentProperty that only loads its XAML and reports its view model
 * type.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for TextAlignmentPropControl.xaml
    /// </summary>
    public partial class TextAlignmentPropControl : UserControl, IPropertyControl
    {
        public TextAlignmentPropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always typeof(TextAlignmentProperty), the view model this editor is paired with.
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return typeof(TextAlignmentProperty);
            }
        }
    }
}
