/*
 * Code-behind for a user control whose buttons reset or commit 1D DDC values, or load a 1D LUT
 * file, all through the I_DDC_Provider in its DataContext. Each handler gets the provider from
 * DisplayWrapper, which throws when the DataContext is missing or of another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalAppPlatform;
using CalMAN_Workflow;
using Microsoft.Win32;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for RGB_ControlsVertical.xaml
    /// </summary>
    public partial class RGB_ControlsVertical : UserControl
    {
        public RGB_ControlsVertical()
        {
            InitializeComponent();
        }
        private void ResetRGB_DDC(object sender, RoutedEventArgs e)
        {
            I_DDC_Provider mydisplay = DisplayWrapper();
            if (mydisplay != null) { mydisplay.DDC_VM.Reset_1D_ToDefault(); }
        }
        private void Load_1D_Lut(object sender, RoutedEventArgs e)
        {
           try
            { 
               I_DDC_Provider mydisplay = DisplayWrapper();
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.InitialDirectory = Cal.CalIO.Bootstrapper.GetSpecialPath(Cal.CalIO.CalMAN_Directories.LUT);
                // The dialog filter is built from the search filters of the current display's
                // available 1D formats, joined with '|'. Distinct drops duplicates, so a filter
                // shared by two formats appears only once.
                IEnumerable<string> formats = mydisplay.DDC_VM.CurrentDisplay.Available1DFormats
                    .Select(format => format.FileSearchFilter)
                    .Distinct();
                dlg.Filter = string.Join("|", formats);
                var myresult = dlg.ShowDialog();
                // ShowDialog returns a nullable bool, and only an explicit true loads the chosen
                // file. The 1D LUTs are then reloaded so the view model shows the new data.
                if (myresult != null && myresult.Value == true)
                {
                    mydisplay.DDC_VM.CurrentDisplay.Load1DLutFromFile(dlg.FileName);
                    mydisplay.DDC_VM.Reload1DLuts();
                }
            }
           catch (System.Exception myexception)
           {
               // Any exception here, including a DataContext error from DisplayWrapper or a failed
               // load, is logged instead of escaping the click handler.
               AppLogger.WriteExceptionMessage(myexception);
           }
        }
        private void CommitValues(object sender, RoutedEventArgs e)
        {
            I_DDC_Provider mydisplay = DisplayWrapper();
            if (mydisplay != null) { mydisplay.DDC_VM.CommitValues(); }
        }        
        private I_DDC_Provider DisplayWrapper()
        {
            if (this.DataContext == null) { throw new ArgumentNullException("DataContext"); }
            if (this.DataContext is I_DDC_Provider) { return (this.DataContext as I_DDC_Provider); } 
            throw new ArgumentNullException("DataContext", "DataContext is does not have a DisplayControlWrapper element");
        }
    }
}
