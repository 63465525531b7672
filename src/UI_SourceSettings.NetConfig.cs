using System.Windows;
using CalAppPlatform;

namespace CalUI
{
    public partial class UI_SourceSettings
    {
        /// <summary>
        /// Writes the network settings file of the chosen source, when it is a network source.
        /// </summary>
        private void OpenNetConfig(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as UI_SourceSettingsVM;
            SourceNetConfig config = vm == null || vm.SelectedDeviceInfo == null ? null : vm.SelectedDeviceInfo.SourceInit.SourceInfo.NetConfig;
            if (config != null)
                new Popup_Windows.NetConfig(config).ShowDialog();
        }
    }
}
