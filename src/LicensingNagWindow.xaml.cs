/*
 * Shows a licensing prompt whose header, message and button text come from one of two localized
 * text sets, exposed as change-notifying properties for XAML binding. The window starts with the
 * evaluation set, and SetExpiringText or SetEvalText switch sets by copying a TextState into the
 * three properties. Activate_Click checks the typed ID and password and asks the app context's
 * LicensedFeatures to add the license. It then compares the base license before and after the add,
 * and closes with a true dialog result only when the base license value changed or the permissions
 * are no longer evaluation.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using CalAppPlatform;
using System.ComponentModel;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for LicensingNagWindow.xaml
    /// </summary>
    public partial class LicensingNagWindow : Window, INotifyPropertyChanged
    {
        private string _HeaderText;
        private string _MessageText;
        private string _ButtonText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bundles the three display strings so that a whole wording set can be swapped in one
        /// call. As a struct, it is copied into SetTextState, and the window properties keep only
        /// the strings.
        /// </summary>
        private struct TextState
        {
            public string HeaderText { get; set; }
            public string MessageText { get; set; }
            public string ButtonText { get; set; }
        }

        /// <summary>
        /// Both wording sets are looked up through Localizer once, when these field initializers
        /// run during construction.
        /// </summary>
        private TextState EvalLic = new TextState() { HeaderText = Localizer.LOC("NO_LICENSE_HEADER"), MessageText = Localizer.LOC("NO_LICENSE_BLURB"), ButtonText = Localizer.LOC("CONTINUE_EVAL") };
        private TextState ExpiringLic = new TextState() { HeaderText = Localizer.LOC("EXPIRING_LICENSE_HEADER"), MessageText = Localizer.LOC("EXPIRING_LICENSE_BLURB"), ButtonText = Localizer.LOC("CONTINUE") };

        public LicensingNagWindow()
        {
            InitializeComponent();
            SetTextState(EvalLic);
        }


        public void SetExpiringText(int daysRemaining)
        {
            // Puts the day count in place of every {0} and writes the result back into the
            // ExpiringLic field, so after this call the stored header no longer contains {0}. With
            // daysRemaining 14, each {0} becomes 14.
            ExpiringLic.HeaderText = ExpiringLic.HeaderText.Replace("{0}", daysRemaining.ToString());
            SetTextState(ExpiringLic);
        }

        public void SetEvalText()
        {
            SetTextState(EvalLic);
        }

        private void SetTextState(TextState state)
        {
            this.HeaderText = state.HeaderText;
            this.MessageText = state.MessageText;
            ButtonText = state.ButtonText;
        }

        /// <summary>
        /// Does nothing unless the DataContext is a CalAppContext. The wait cursor is set first, so
        /// every early return below puts the arrow cursor back before leaving.
        /// </summary>
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.CalAppContext TheAppContext = DataContext as CalMAN_Workflow.CalAppContext;
            if (TheAppContext != null)
            {
                Cursor = Cursors.Wait;

                // The checks run in order: blank ID, then blank password, then an ID that is not a
                // whole int, such as 12a or a value one past int.MaxValue. Each check shows its
                // own localized message and returns.
                if (string.IsNullOrWhiteSpace(LicenseID.Text))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_ID_EMPTY"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                if(string.IsNullOrWhiteSpace(Password.Text))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_PASSWORD_EMPTY"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                int licenseID = 0;
                if(!int.TryParse(LicenseID.Text, out licenseID))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_ID_INVALID"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                // Reading the base license Value before and after AddLicense shows whether adding
                // the key changed the base license.
                int startingLicValue = ((CalMAN_Workflow.License)TheAppContext.LicensedFeatures.CurrentBaseLicense).Value;

                bool success = TheAppContext.LicensedFeatures.AddLicense(licenseID, Password.Text);
                int endingLicValue = ((CalMAN_Workflow.License)TheAppContext.LicensedFeatures.CurrentBaseLicense).Value;

                this.Cursor = Cursors.Arrow;

                if (success)
                {
                    // If the add succeeds but the base license value is unchanged and the
                    // permissions are still evaluation, nothing here closes the window or shows a
                    // message, and the window stays open.
                    if (startingLicValue != endingLicValue || !TheAppContext.LicensedFeatures.CurrentPermissions.IsEval)
                    {
                        string licName = ((CalMAN_Workflow.License)TheAppContext.LicensedFeatures.CurrentBaseLicense).DisplayString;
                        string workflowPath = TheAppContext.WFLoadSave.WorkflowPath;

                        string introWorkFlow = ((CalMAN_Workflow.License)TheAppContext.LicensedFeatures.CurrentBaseLicense).IntroWorkflow;
                        // When the new base license names an intro workflow, its path under the
                        // workflow folder is stored as the first-run workflow in the UI
                        // preferences.
                        if (!string.IsNullOrWhiteSpace(introWorkFlow))
                        {
                            TheAppContext.CurrentAppSettings.UI_Preferences.FirstRunWorkflowPath = System.IO.Path.Combine(workflowPath, introWorkFlow);
                        }

                        // The true result is set before the confirmation message and Close, so a
                        // modal caller sees success. The message fills {0} with the license
                        // display name.
                        this.DialogResult = true;
                        UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_UPDATED_START").Replace("{0}", licName), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                        Close();
                    }
                }
                else
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_LICENSE_NOT_FOUND"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                }

                // This is checked after both branches, so this notice can follow either the
                // success message or the not-found message.
                if(TheAppContext.LicensedFeatures.LicNotInCatFile)
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_LICENSE_NOT_IN_CAT_FILE"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so a modal ShowDialog call returns false.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public string HeaderText
        {
            get
            {
                return _HeaderText;
            }
            set
            {
                // PropertyChanged is raised only on an actual change, so calling SetTextState
                // again with the same strings causes no binding updates.
                if (value != _HeaderText)
                {
                    _HeaderText = value;
                    OnPropertyChanged("HeaderText");
                }
            }
        }

        public string MessageText
        {
            get
            {
                return _MessageText;
            }
            set
            {
                if (value != _MessageText)
                {
                    _MessageText = value;
                    OnPropertyChanged("MessageText");
                }
            }
        }

        public string ButtonText
        {
            get
            {
                return _ButtonText;
            }
            set
            {
                if (value != _ButtonText)
                {
                    _ButtonText = value;
                    OnPropertyChanged("ButtonText");
                }
            }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        } 
    }
}
