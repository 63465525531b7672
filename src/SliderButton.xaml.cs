/*
 * Provides a button control whose IsSelected dependency property scrolls the control into view
 * each time it becomes true. It also implements INotifyPropertyChanged through a protected
 * OnPropertyChanged helper.
 */
namespace CalUI
{
    using CalMAN_Workflow;
    /// <summary>
    /// Interaction logic for SliderButton.xaml
    /// </summary>
    public partial class SliderButton : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public SliderButton()
        {
            InitializeComponent();
        }

        #region IsSelected Property Handling
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IsSelectedProperty =
            System.Windows.DependencyProperty.Register("IsSelected", 
                typeof(bool), 
                typeof(SliderButton),
                    new System.Windows.FrameworkPropertyMetadata(OnSelected));

        /// <summary>
        /// Runs on every IsSelected change but acts only when the new value is true. BringIntoView
        /// asks an enclosing ScrollViewer to make this control visible, and deselecting does
        /// nothing.
        /// </summary>
        public static void OnSelected(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SliderButton This = (SliderButton)d;
            if (This.IsSelected)
                This.BringIntoView();
        }

        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            System.ComponentModel.PropertyChangedEventHandler PropertyChanged = this.PropertyChanged;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
