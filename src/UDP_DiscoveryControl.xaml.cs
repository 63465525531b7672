/*
 * Control that shows clients found by the Surveyor set in UDP_Surveyor and starts a survey when
 * asked. Setting the property enables cross-thread collection access for the surveyor's
 * ClientsFound list. Bindings inside mainDockPanel resolve against the control itself.
 */
using System.Windows;
using System.Windows.Controls;
using UDP_Discovery;

namespace CalUI
{
    public partial class UDP_DiscoveryControl : UserControl
    {
        public static readonly DependencyProperty UDP_SurveyorProperty = DependencyProperty.Register
        ("UDP_Surveyor", typeof(Surveyor), typeof(UDP_DiscoveryControl), new PropertyMetadata(Update_UDP_Surveyor));

        public UDP_DiscoveryControl()
        {
            InitializeComponent();
            // Lets the panel's XAML bind straight to UDP_Surveyor and the control's other
            // properties.
            mainDockPanel.DataContext = this;
        }

        public Surveyor UDP_Surveyor
        {
            get { return (Surveyor)GetValue(UDP_SurveyorProperty); }
            set { SetValue(UDP_SurveyorProperty, value); }
        }

        public static void Update_UDP_Surveyor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Surveyor oldSurveyor = e.OldValue as Surveyor;
            Surveyor newSurveyor = e.NewValue as Surveyor;
            // The surveyor fills its list on its own thread, under a lock on the list.
            if (newSurveyor != null)
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(newSurveyor.ClientsFound, newSurveyor.ClientsFound);
        }

        void SearchForClients(object sender, RoutedEventArgs e)
        {
            // Without a surveyor the search request does nothing.
            if (UDP_Surveyor != null) UDP_Surveyor.StartSurvey();
        }
    }
}
