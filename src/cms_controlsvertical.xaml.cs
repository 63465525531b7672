/*
 * Code-behind for a user control whose buttons reset, commit or reload CMS values through the DDC
 * view model of the I_DDC_Provider set as its DataContext. Each handler first gets the provider
 * from DisplayWrapper, so the DataContext must be set before any button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalAppPlatform;
using CalMAN_Workflow;
using SharpGL.SceneGraph;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for CMS_ControlsVertical.xaml
    /// </summary>
    public partial class CMS_ControlsVertical : UserControl
    {
        public CMS_ControlsVertical()
        {
            InitializeComponent();
        }
        private void ResetCMS_DDC(object sender, RoutedEventArgs e)
        {
            I_DDC_Provider mydisplay = DisplayWrapper();
            mydisplay.DDC_VM.Reset_CMS_ToDefault();
        }
        private void CommitValues(object sender, RoutedEventArgs e)
        {
            I_DDC_Provider mydisplay = DisplayWrapper();
            mydisplay.DDC_VM.CommitValues();
        }
        private void ReloadCMS_DDC(object sender, RoutedEventArgs e)
        {
            I_DDC_Provider mydisplay = DisplayWrapper();
            mydisplay.DDC_VM.ReloadCMS_Controls();
        }
        private I_DDC_Provider DisplayWrapper()
        {
            // A null DataContext and a DataContext that does not implement I_DDC_Provider both
            // throw ArgumentNullException, so the handlers never get a null provider.
            if (this.DataContext == null) { throw new ArgumentNullException("DataContext"); }
            if (this.DataContext is I_DDC_Provider) { return (this.DataContext as I_DDC_Provider); }
            throw new ArgumentNullException("DataContext", "DataContext is does not have a DisplayControlWrapper element");
        }
    }
}
