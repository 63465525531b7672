/*
 * Shows an expiry notice. The constructor picks the first line's text from the days left, sets the
 * link text and makes the window its own DataContext, so its bindings read these properties.
 * Clicking a link opens the link's address outside the window.
 */
using CalAppPlatform;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ExpiryPrompt.xaml
    /// </summary>
    public partial class ExpiryPrompt : Window
    {
        public string Line1 { get; set; }
        public string Link1 { get; set; }
        public string Line2 { get; set; }
        public string Link2 { get; set; }

        public ExpiryPrompt(int nDaysLeft)
        {
            InitializeComponent();

            // A count of zero or more is formatted into the localized text, so 5 puts 5 into the
            // message. A negative count uses the other text, which takes no number.
            if (nDaysLeft >= 0)
            {
                Line1 = String.Format(Localizer.LOC("Expiry_Line1_0"), nDaysLeft);
            }
            else
            {
                Line1 = Localizer.LOC("Expiry_Line1_1");
            }
            Link1 = Localizer.LOC("Expiry_Link1");
            this.DataContext = this;
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the request handled stops any further handling of it after the address has
            // been opened.
            e.Handled = true;
        }

    }
}
