/*
 * Window for editing video wall segments, bound to the global hardware settings. The button and
 * the window's closing event both run FindDuplicates, which publishes any repeated monitor IDs
 * through DuplicateIDs for binding. When there are no repeats, the button hides the window and a
 * close is cancelled and turned into a hide, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalAppPlatform;
using CalUI;
using System.CodeDom.Compiler;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for VideoWallSetupWindow.xaml
    /// </summary>
    public partial class VideoWallSetupWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        CalMAN_Workflow.CalAppContext AppContext;
        List<double> _DuplicateIDs = new List<double>();
        public VideoWallSetupWindow(CalMAN_Workflow.CalAppContext appContext)
        {
            this.InitializeComponent();
            this.AppContext = appContext;
            DataContext = appContext.GlobalHardware;
        }

        private void UniformityTopControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!FindDuplicates())
            {
                Hide();
                e.Cancel = true;
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!FindDuplicates())
            {
                Hide();
            }
        }

        private bool FindDuplicates()
        {
            
            var list = AppContext.GlobalHardware.DisplayResponse.WallSegments;


            List<double> seenIDs = new List<double>();
            List<double> duplicates = new List<double>();
            foreach(var item in list)
            {
                double current = item.MonitorID.Value;
                // Segments whose ID equals DisplayWallSegment.NotSet are skipped, so any number of
                // unassigned segments never count as duplicates.
                if (current != Cal.CalIO.DisplayWallSegment.NotSet.Value)
                {
                    // Each repeated ID is recorded once; for example, IDs 1, 2, 1, 1 give
                    // duplicates [1].
                    if (seenIDs.Contains(current))
                    {
                        if (!duplicates.Contains(current))
                        {
                            duplicates.Add(current);
                        }
                    }
                    else
                    {
                        seenIDs.Add(current);
                    }
                }
            }
            // A new list is assigned on every call, so the setter's reference check always passes
            // and PropertyChanged fires on each check, even when the contents are unchanged.
            DuplicateIDs = duplicates;
            return duplicates.Count > 0;
        }

        public List<double> DuplicateIDs
        {
            get => _DuplicateIDs; set           {
                if (value != _DuplicateIDs)
                {
                    _DuplicateIDs = value;
                    OnPropertyChanged("DuplicateIDs");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
