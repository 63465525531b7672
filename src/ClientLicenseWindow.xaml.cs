/*
 * A WPF window that asks the user what to do when an unlicensed display client connects to the
 * application. The window is its own DataContext, so the XAML binds to the visibility and message
 * properties below. The authorize action asks the client licensing object to license the display,
 * records the result in Authorized, and swaps the request panel for a confirmation panel. Display
 * and AppLic are shared by every getter, and the constructor sets both before the first binding
 * pass reads them.
 */
using Cal.CalIO;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Concurrent;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ClientLicenseWindow.xaml
    /// </summary>
    public partial class ClientLicenseWindow : Window, INotifyPropertyChanged, IClientLicenseWindow
    {
        #region Fields and Properties

        /// <summary>
        /// Starting state: not authorized, request panel visible, confirmation panel collapsed;
        /// AuthorizeClient flips the two panels.
        /// </summary>
        bool _Authorized = false;
        Visibility _ConfirmationVisbility = Visibility.Collapsed;
        Visibility _RequestVisibility = Visibility.Visible;

        public CalDisplay Display { get; private set; }
        public ApplicationLicensing AppLic { get; set; }
        /// <summary>
        /// Reads through AppLic on every access, so AppLic must be set before any binding or
        /// property that uses ClientLics is evaluated.
        /// </summary>
        public ClientLicensing ClientLics { get { return AppLic.ClientLicenses; } }

        public bool PreviouslyLicensed
        {
            get
            {
                // True only when a display is set and some issued license carries the same client
                // serial number; a null Display returns false before ClientLics is touched.
                return Display != null && ClientLics.IssuedLicenses.Any(lic => lic.ClientSerialNumber == Display.ClientSerialNumber);
            }
        }

        #endregion

        /// <summary>
        /// For use when a client that has not been licensed connects to CalMAN. This allows us to ask the user what they would like to do.
        /// </summary>
        /// <param name="displayToUnlock"></param>
        public ClientLicenseWindow(CalDisplay displayToUnlock, ApplicationLicensing appLic)
        {
            // Assigned first because ClientLics, and so ShowAuthorize, dereference AppLic once
            // bindings start.
            AppLic = appLic;

            Owner = System.Windows.Application.Current.MainWindow;

            InitializeComponent();
            this.Display = displayToUnlock;
            // Display is assigned before the window becomes its own DataContext, so the first
            // binding pass already sees the display's serial number in the messages.
            this.DataContext = this;
        }

        #region Event Handlers

        /// <summary>
        /// For use when we want to just close the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {           
            Close();
        }

        private void AuthorizeClient(object sender, RoutedEventArgs e)
        {
            //Check again, dupilicates can happen.
            if (Display != null)
            {
                // The licensing result becomes Authorized, which raises PropertyChanged only when
                // the value actually changes.
                Authorized = ClientLics.DoClientLicensing(this.Display);

                if(Authorized)
                {
                    confirmationBlock.Text = "Client successfully licensed";
                }
                else
                {
                    confirmationBlock.Text = "An error occoured attempting to license the client.";
                }

                // The panels swap on success and on failure alike, so the user always sees the
                // outcome; when Display is null nothing changes.
                RequestVisibility = Visibility.Collapsed;
                ConfirmationVisbility = Visibility.Visible;

            }
        }

        #endregion

        #region Properties and Mehtods

        public bool Authorized
        {
            get
            {
                return _Authorized;
            }
            set
            {
                // Notifies only on a real change, so setting the same value twice raises no event.
                if (value != _Authorized)
                {
                    _Authorized = value;
                    OnPropertyChanged("Authorized");
                }
            }
        }
        
        /// <summary>
        /// Raises no change notification, so it is read only when a binding evaluates; visible when
        /// this serial already holds a license or at least one license is free, e.g. zero available
        /// and no matching issued license gives Collapsed.
        /// </summary>
        public Visibility ShowAuthorize
        {
            get 
            {
                if (PreviouslyLicensed || ClientLics.AvailableLics > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility RequestVisibility
        {
            get
            {
                return _RequestVisibility;
            }
            set
            {
                if (value != _RequestVisibility)
                {
                    _RequestVisibility = value;
                    OnPropertyChanged("RequestVisibility");
                }
            }
        }

        public Visibility ConfirmationVisbility
        {
            get
            {
                return _ConfirmationVisbility;
            }
            set
            {
                if (value != _ConfirmationVisbility)
                {
                    _ConfirmationVisbility = value;
                    OnPropertyChanged("ConfirmationVisbility");
                }
            }
        }

        public string ClientNeedsLicMessage
        {
            get
            {
                if (Display != null)
                {
                    // The localized text's "{0}" placeholder is replaced with the client serial
                    // number; without a display the message is empty.
                    return Localizer.LOC("CLIENT_LICENSING_NEEDS_LIC").Replace("{0}", Display.ClientSerialNumber);
                }

                return "";
            }
        }

        public string NoLicsAvailableMessage
        {
            get
            {
                // The "Company" brand key fills the "{0}" placeholder of the no-licenses message.
                string brand = Util.GetBrandKey("Company");
                return Localizer.LOC("CLIENT_LICENSING_NO_LICS").Replace("{0}", brand);
            }
        }

        public string PreviouslyLicMessage
        {
            get
            {
                if (Display != null)
                {
                    return Localizer.LOC("CLIENT_LICENSING_PREVIOUS").Replace("{0}", Display.ClientSerialNumber);
                }

                return "";
            }
        }

        #endregion

        #region Property Changed Requirements

        void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Explicit interface implementation that forwards to Window.Show, so callers holding only
        /// the interface open the window modelessly.
        /// </summary>
        void IClientLicenseWindow.Show()
        {
            Show();
        }
    }
}
