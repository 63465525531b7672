/*
 * Small window that shows a message and a hyperlink, and passes the link's absolute URI to
 * Process.Start when it is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

namespace CalUI.Popup_Windows
{
    /// <summary>
    /// Interaction logic for VerPrompt.xaml
    /// </summary>
    public partial class VerPrompt : Window
    {
        public VerPrompt()
        {
            InitializeComponent();
        }

        public VerPrompt(string str, string lnk)
        {
            InitializeComponent();
            // The Uri constructor throws on a null or malformed string; in that case the message
            // becomes "Invalid URL:" and the link has no target. Either way, the link text is the
            // raw lnk string.
            try
            {
                link.NavigateUri = new System.Uri(lnk);
                txtInfo.Text = str;
            }
            catch (Exception)
            {
               link.NavigateUri = null;
               txtInfo.Text = "Invalid URL:";
            }
            link.Inlines.Clear();
            link.Inlines.Add(lnk);
        }
        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
