/*
 * Gives the user buttons to add, refresh and remove licenses, to activate offline through request
 * and response files, and to add client licenses. Each action goes through the licensing object of
 * the window context, which is read back from whatever DataContext the control holds. Setting
 * ChildContext wraps a context in a small adapter and makes it the DataContext. Input is checked
 * before any licensing call, and failures are shown to the user as localized messages. No error is
 * raised to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



using CalMAN_Workflow;
using CalAppPlatform;
using Microsoft.Win32;
using System.IO;

namespace CalUI
{
    /// <summary>
    /// A control for managing the application licenses: activation online and offline, refresh, removal and client licenses.
    /// </summary>
    public partial class LicenseSettings : UserControl
    {
        /// <summary>
        /// Adapter that lets a bare window context serve as the DataContext; the ChildContext
        /// getter unwraps it through the shared interface.
        /// </summary>
        private class SimpleLicenseSettingContext : ILicenseSettingsDataContext
        {
            public ChildWindowBaseVM LicenseContext { get; private set; }
            
            public SimpleLicenseSettingContext(ChildWindowBaseVM childBaseVM)
            {
                LicenseContext = childBaseVM;
            }
        }
        public LicenseSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed depending on whether used standalone, or child of a workflow 
        /// </summary>
        public ChildWindowBaseVM ChildContext
        {
            get
            {
                // Any DataContext that does not implement the license interface yields null, which
                // makes the guarded click handlers do nothing.
                var cwb = this.DataContext as ILicenseSettingsDataContext;
                if (cwb != null)
                {
                    return cwb.LicenseContext;
                }

                return null;
            }
            set
            {
                // This replaces the whole DataContext, so anything bound to the previous one is
                // lost.
                this.DataContext = new SimpleLicenseSettingContext(value);
            }
        }

        /// <summary>
        /// Button click event that removes all licenses from the license devices after the user confirms
        /// </summary>
        /// <param name="sender">Object fires the event</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (ChildContext != null)
            {
                var devices = ChildContext.Loader.LicenseControler.LicenseDevices;

                // Licenses are cleared only on an explicit Yes; any other answer leaves them in
                // place.
                if (UI_IUserInteraction.GetUserResponse(Localizer.LOC("THIS_WILL_REMOVE_ALL_LICENSES") + Environment.NewLine + Environment.NewLine + Localizer.LOC("ARE_YOU_SURE"), Localizer.LOC("ARE_YOU_SURE"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.Yes)
                {
                    // The wait cursor covers only the blocking call and is restored as soon as it
                    // returns.
                    Cursor = Cursors.Wait;
                    ChildContext.AppLicensing.ClearAllLicenses(devices, true);
                    Cursor = Cursors.Arrow;
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (ChildContext != null)
            {
                var devices = ChildContext.Loader.LicenseControler.LicenseDevices;
                Cursor = Cursors.Wait;
                var result = ChildContext.AppLicensing.RefreshLicenses(devices, true);
                Cursor = Cursors.Arrow;
                // A false result is reported as "license not found"; nothing else is shown on
                // success.
                if (!result)
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_LICENSE_NOT_FOUND"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }

        private void WriteFile(string filename, string content)
        {
            try
            {
                // An existing file is deleted first, so the new content fully replaces it rather
                // than overwriting part of it.
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }

                // Create the file.
                using (FileStream fs = System.IO.File.Create(filename))
                {
                    // GetBytes does not emit the encoding's preamble, so the file holds only the
                    // UTF-8 bytes of the content, with no byte order mark.
                    Byte[] title = new UTF8Encoding(true).GetBytes(content);
                    fs.Write(title, 0, title.Length);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the caller cannot tell whether the file was
                // written.
                AppLogger.WriteExceptionMessage(e);
            }
        }

        private string LoadFile(string filename)
        {
            string content = string.Empty;
            try
            {
                using (StreamReader sr = File.OpenText(filename))
                {
                    string s = string.Empty;
                    // Lines are joined with their line breaks dropped, so a file holding "ab" and
                    // "cd" on two lines gives "abcd".
                    while ((s = sr.ReadLine()) != null)
                    {
                        content += s;
                    }
                }
            }
            catch (Exception e)
            {
                // On a read error the text read so far is returned (empty if nothing was read),
                // after the exception is logged.
                AppLogger.WriteExceptionMessage(e);
            }

            return content;
        }

        private void OfflineRequest_Click(object sender, RoutedEventArgs e)
        {
            if (ChildContext != null)
            {
                // Checks run in order: empty ID, empty password, then a non-numeric ID; the first
                // that fails shows its message and moves focus to the offending box.
                var pwd = Password.Text;

                //invalid license id, do not activate
                if (string.IsNullOrEmpty(LicenseID.Text))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_ID_EMPTY"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    LicenseID.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(Password.Text))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_PASSWORD_EMPTY"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    Password.Focus();
                    return;
                }

                int id;
                // A value such as "12a" or one beyond the range of int fails TryParse and is
                // rejected here.
                if (!int.TryParse(LicenseID.Text, out id))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_ID_INVALID"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    LicenseID.Focus();
                    return;
                }

                SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                saveFileDialog1.Filter = Localizer.LOC("LICENSE_REQUEST_FILTER");
                saveFileDialog1.Title = Localizer.LOC("LICENSE_REQUEST_TITLE");
                saveFileDialog1.FileName = Localizer.LOC("LICENSE_REQUEST_FILENAME");

                // The request is generated only after the user confirms a file name; cancelling
                // writes nothing.
                if (saveFileDialog1.ShowDialog() == true)
                {
                    var requestFile = saveFileDialog1.FileName;
                    // The request text comes from the licensing object for this ID and password
                    // and is saved as the chosen file.
                    var activate = ChildContext.AppLicensing.GenerateLicenseRequesHtml(id, pwd);
                    WriteFile(requestFile, activate);
                    Cursor = Cursors.Arrow;
                }
            }
        }

        private void ActivateOffline_Click(object sender, RoutedEventArgs e)
        {
            if (ChildContext != null)
            {
                OpenFileDialog saveFileDialog = new OpenFileDialog();
                saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                saveFileDialog.Filter = Localizer.LOC("LICENSE_RESPONSE_FILTER");
                saveFileDialog.Title = Localizer.LOC("LICENSE_RESPONSE_TITLE");
                saveFileDialog.FileName = Localizer.LOC("LICENSE_RESPONSE_FILENAME");
                bool? result = saveFileDialog.ShowDialog();

                // ShowDialog can return null or false; only an explicit true goes on to read the
                // file.
                if (result.HasValue && result.Value)
                {
                    var responseFile = LoadFile(saveFileDialog.FileName);
                    // An empty or unreadable file is skipped silently; only a failed activation of
                    // non-empty content shows a message.
                    if (!string.IsNullOrEmpty(responseFile))
                    {
                        if (!ChildContext.AppLicensing.ManualActivationFromResponse(responseFile))
                        {
                            UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_FAILED_TO_ACTIVATE"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                        }
                    }
                    Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Button click event that activates the license with the entered license id and password
        /// </summary>
        /// <param name="sender">Object fires the event</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            if(ChildContext != null)
            {
                // The wait cursor is set before validation, so every early return below restores
                // the arrow itself.
                this.Cursor = Cursors.Wait;

                //invalid license id, do not activate
                if (string.IsNullOrEmpty(LicenseID.Text))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_ID_EMPTY"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    Cursor = Cursors.Arrow;
                    return;
                }

                if (string.IsNullOrEmpty(Password.Text))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_PASSWORD_EMPTY"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    Cursor = Cursors.Arrow;
                    return;
                }
                int id;
                if(!int.TryParse(LicenseID.Text, out id))
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_ID_INVALID"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                    Cursor = Cursors.Arrow;
                    return;
                }
                var result = ChildContext.AppLicensing.AddLicense(id, Password.Text);
                Cursor = Cursors.Arrow;
                if (!result)
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_LICENSE_NOT_FOUND"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                }

                // This flag is checked whether or not AddLicense succeeded, so both messages can
                // appear for one click.
                if (ChildContext.AppLicensing.LicNotInCatFile)
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_LICENSE_NOT_IN_CAT_FILE"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                }


                //develpers licenses treat certain instruments as production instruments
                if (ChildContext.ParentWorkflow.MainAppContext.LicensedFeatures.CurrentPermissions.Features.IsDeveloperLicense)
                {
                    ChildContext.ParentWorkflow.LockPosProp.OptionsDesignLock.Add("Dev");
                }
                else
                {
                    ChildContext.ParentWorkflow.LockPosProp.OptionsDesignLock.Remove("Dev");
                }
            }
        }

        private void AddClientLicnese_Click(object sender, RoutedEventArgs e)
        {
            bool isClient = false;
            // The first and last '@' differ only when the text holds two or more of them; "a@b@c"
            // gives 1 and 3 and is rejected, while "a@b" gives 1 and 1, and text with no '@' gives
            // -1 twice, so both pass.
            var firstPos = ClientLicenseID.Text.IndexOf('@');
            var lastPos = ClientLicenseID.Text.LastIndexOf('@');

            if (firstPos != -1 && lastPos != -1 && lastPos != firstPos)
            {
                isClient = true;
            }

            //invalid client license id
            if (isClient)
            {
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_INVALID_CLIENT"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }


            // The client ID is passed on as typed; a false result is reported as "license not
            // found".
            var result = ChildContext.AppLicensing.AddClientLicense(ClientLicenseID.Text);
            Cursor = Cursors.Arrow;
            if (!result)
            {
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("LICENSE_LICENSE_NOT_FOUND"), "", System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

    }
}
