/*
 * Property editor for TextContentProperty that only loads its XAML and reports its view model
 * type, with no event handlers.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for TextContentPropControl.xaml
    /// </summary>
    public partial class TextContentPropControl : UserControl, IPropertyControl
    {
        public TextContentPropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always typeof(TextContentProperty), the view model this editor is paired with.
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return typeof(TextContentProperty);
            }
        }
    }
}
