/*
 * Produces a net_config.ini file for a networked device from the embedded template. The
 * constructor fills the template's placeholders once and stores the result back in content.
 * Window_Loaded then selects the start tab, scans visible Wi-Fi networks through netsh and fills
 * the combo boxes. Each save handler builds a fresh string from content, so repeated saves start
 * from the same text; it then asks for a path and closes the window once its checks pass. The
 * first handler uses a network picked from the list, and the second takes a typed name plus
 * explicit on/off states for both interfaces.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using CalAppPlatform;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

namespace CalUI.Popup_Windows
{
    /// <summary>
    /// Interaction logic for NetConfig.xaml
    /// </summary>
    public partial class NetConfig : Window
    {
        /// <summary>
        /// Template for net_config.ini. The literals "ssid=PelmeZa", "secret=abc",
        /// "[wifi]\nstate=on" and "[wired]\nstate=on" are matched by the Save handlers, so
        /// editing them here breaks those substitutions.
        /// </summary>
        private string content =
        @"#
# The values below are *EXAMPLES*. Please copy or rename this file to net_config.ini,
# copy it to a USB stick, edit the parameters, and attach it to a <SourceNetConfig.DeviceName> unit.
#
# ========================================================================
# ==== Adjust all parameters with appropriate values for your network ====
# ========================================================================
#
# fqdn is not mandatory. The default value of '<SourceNetConfig.FQDN>' will be used if this
# parameter is not set. Changing the fqdn will reboot the device.
#
# Please choose an interface to use, set it to 'state=on', and set the other
# interface to 'state=off'. If using both interfaces, please make sure they are
# connected to different subnets. Ask your IT admin.
#
# WIFI supports 2.4GHz, 802.11a/b/g/n protocols.
# At this point, only WIFI mode WPA2 is supported.
#
# If using DHCP on an interface, please set 'ipv4_address=dhcp'. When doing so,
# all other ipv4_* and dns_servers parameters will be ignored.
#
# If using static IP, please configure ipv4_address, ipv4_netmask, ipv4_gateway
# and dns_servers with the appropriate values for your network.
#
# NOTE: If a parameter is repeated throughout the file, its last occurrence will be used.
#
[general]
fqdn=<SourceNetConfig.FQDN>
#
[wifi]
state=on
mode=WPA2
ssid=PelmeZa
secret=abc
ipv4_address=dhcp
#ipv4_address=192.168.2.250
#ipv4_netmask=255.255.255.0
#ipv4_gateway=192.168.2.1
#dns_servers=192.168.2.1

[wired]
state=on
ipv4_address=dhcp
#ipv4_address=192.168.200.90
#ipv4_netmask=255.255.255.0
#ipv4_gateway=192.168.200.252
#dns_servers=192.168.200.252,192.168.200.250
";
        /// <summary>
        /// Names found by the last scan; null until Window_Loaded calls GetAvailableWifis.
        /// </summary>
        private List<string> availableWifis;
        public NetConfig(SourceNetConfig config)
        {
            // A null config fails at once, before InitializeComponent builds any controls.
            if (config == null)
                throw new ArgumentNullException("config");
            InitializeComponent();
            // Owned by the application's main window, so the dialog stays in front of it.
            this.Owner = System.Windows.Application.Current.MainWindow;
            // Only string properties with non-empty values replace anything: the as-cast yields
            // null for other types, and a placeholder whose value is empty stays as literal text.
            // For example, an FQDN of "unit-7" replaces both occurrences of
            // "<SourceNetConfig.FQDN>", in the comment and on the fqdn= line.
            foreach (PropertyInfo prop in config.GetType().GetProperties())
            {
                // Fill the placeholders of the template with the values of SourceNetConfig
                string key = string.Format("<{0}.{1}>", typeof(SourceNetConfig).Name, prop.Name);
                string value = prop.GetValue(config) as string;
                if (string.IsNullOrEmpty(value) == false)
                    content = content.Replace(key, value);
            }
        }

        /// <summary>
        /// Defaults to 0, the first tab.
        /// </summary>
        private int _InitialSelectedTab = 0;
        /// <summary>
        /// Gets or sets a value determining the initial tab in the UI when the window appears
        /// </summary>
        public int InitialSelectedTab
        {
            get { return _InitialSelectedTab; }
            set
            {
                // Out-of-range indexes are ignored and the previous value is kept; the check reads
                // TabCtrl, which exists once the constructor has run.
                if (value >= 0 && value < TabCtrl.Items.Count)
                    _InitialSelectedTab = value;
            }
        }

        /// <summary>
        /// Runs netsh without a window and keeps the network names from its output. Splitting on
        /// line ends and on ":" puts each label and its value in adjacent pieces. A piece that
        /// begins with "SSID" (case-sensitive, no leading spaces) is therefore followed by the
        /// network name, which is trimmed. A name that contains ":" is cut at that character.
        /// </summary>
        private void GetAvailableWifis()
        {
            availableWifis = new List<string>();
            availableWifis.Clear();

            Process myprocess = new Process();
            myprocess.StartInfo.CreateNoWindow = true;
            myprocess.StartInfo.FileName = "netsh";
            myprocess.StartInfo.Arguments = "wlan show networks mode=bssid";
            myprocess.StartInfo.RedirectStandardOutput = true;
            myprocess.StartInfo.UseShellExecute = false;

            // Standard output is read to the end before WaitForExit, so the child process is never
            // left blocked on a full output pipe.
            myprocess.Start();
            string[] output = myprocess.StandardOutput.ReadToEnd().Split(new string[] { "\r\n", "\r", "\n", ":" }, StringSplitOptions.None);

            int i = 0;
            foreach (string item in output)
            {
                if (item.StartsWith("SSID"))
                {
                    string wifiName = output[i + 1];
                    availableWifis.Add(wifiName.Trim()); // add all available Wi-Fis to list.
                }
                i++;
            }
            myprocess.WaitForExit();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        { 
            // The tab index was already range-checked by the setter. Both state combos get "on"
            // and then "off" and start on "on", which matches the template's state=on lines.
            this.TabCtrl.SelectedIndex = this.InitialSelectedTab;
            GetAvailableWifis();
            foreach (string w in availableWifis)
                cboWifis.Items.Add(w);         

            cboWiFi.Items.Add("on");
            cboWiFi.Items.Add("off");

            cboWired.Items.Add("on");
            cboWired.Items.Add("off");

            cboWiFi.SelectedIndex = 0;
            cboWired.SelectedIndex = 0;
        }

        private void btnFileName_Click(object sender, RoutedEventArgs e)
        {           
            // With no network picked, the click does nothing and the window stays open. Only ssid
            // and secret change here, so both interfaces keep state=on from the template. The
            // window closes even if the file dialog is cancelled.
            if (cboWifis.SelectedItem != null)
            {
                string temp = content.Replace("ssid=PelmeZa", "ssid=" + cboWifis.SelectedItem.ToString()).Replace("secret=abc", "secret=" + txtPwd.Text);
         
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = "net_config.ini";
                saveFileDialog.Filter = "ini file (*.ini)|*.ini";
                if (saveFileDialog.ShowDialog() == true)
                {
                    File.WriteAllText(saveFileDialog.FileName, temp);
                }
                
                Close();
            }
        }

        private void btnFileName2_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order, and each failure shows a localized message and leaves the
            // window open. With Wi-Fi on, both a name and a password are required, and turning
            // both interfaces off is refused. The combo text is lowercased first, so case does not
            // matter.
            if (cboWiFi.Text.ToLower() == "on")
            {
                if (txtWifis.Text == string.Empty || txtPwd2.Text == string.Empty)
                {
                    UI_IUserInteraction.ShowUserMessage(Localizer.LOC("SSIDERR_ppf"), "Error", System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
            }
            if (cboWiFi.Text.ToLower() == "off" && cboWired.Text.ToLower() == "off")
            {
                UI_IUserInteraction.ShowUserMessage(Localizer.LOC("CBOWIFIWIREDERR_ppf"), "Error", System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // Line ends are made LF first, so the state replacements match whatever the template's
            // line ends are. The state is written exactly as the combo text shows it, "on" or "off".
            string temp = content.Replace("\r\n", "\n").Replace("ssid=PelmeZa", "ssid=" + txtWifis.Text).Replace("secret=abc", "secret=" + txtPwd2.Text)
                .Replace("[wifi]\nstate=on", "[wifi]\nstate=" + cboWiFi.Text).Replace("[wired]\nstate=on", "[wired]\nstate=" + cboWired.Text);

            // Cancelling writes nothing but still closes the window.
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "net_config.ini";
            saveFileDialog.Filter = "ini file (*.ini)|*.ini";
            if (saveFileDialog.ShowDialog() == true)
            {
                File.WriteAllText(saveFileDialog.FileName, temp);
            }

            Close();
        }
    }
}
