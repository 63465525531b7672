/*
 * Property editor view for SubTypeChartProperty, which it reports as its view model type through
 * IPropertyControl.ViewModelType. It adds a Title dependency property whose default is the
 * localized CHART_TYPE string.
 */
namespace CalUI
{
    using CalAppPlatform;
    using CalMAN_Workflow;
    using System;
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Interaction logic for SubTypeChartPropControl.xaml
    /// </summary>
    public partial class SubTypeChartPropControl : UserControl, IPropertyControl
    {
        /// <summary>
        /// The default is looked up through Localizer once, when the static fields initialize.
        /// Controls that keep the default therefore show the string as it was at that moment.
        /// </summary>
        public static DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SubTypeChartPropControl), new PropertyMetadata(Localizer.LOC("CHART_TYPE"), new PropertyChangedCallback(PropCallBack)));

        public SubTypeChartPropControl()
        {
            this.InitializeComponent();
        }

        // Properties
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        private static void PropCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            object oldValue = e.OldValue;
            object newValue = e.NewValue;
        }

        public Type ViewModelType
        {
            get
            {
                return typeof(SubTypeChartProperty);
            }
        }
    }
}
