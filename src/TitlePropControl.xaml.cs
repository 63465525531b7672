/*
 * Property editor view whose only logic is naming TitleProperty as its view model type through
 * IPropertyControl.ViewModelType.
 */
namespace CalUI
{
    using CalMAN_Workflow;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TitlePropControl.xaml
    /// </summary>
    public partial class TitlePropControl : UserControl, IPropertyControl
    {
        public TitlePropControl()
        {
            this.InitializeComponent();
        }

        public Type ViewModelType
        {
            get
            {
                return typeof(TitleProperty);
            }
        }
    }
}
