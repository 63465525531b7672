/*
 * Code-behind for a display-matching editor that works on a DisplayMatchingVM taken from an
 * IDisplayMatchingDataContext DataContext. A click either measures one display, or measures a list
 * of displays one at a time, where each measurement's completion callback starts the next one.
 * After the last measurement, cleanup runs and then targets are calculated, or calculated and
 * saved. Each click handler does nothing when the DataContext gives no view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalMAN_Workflow;
using Cal.CalIO;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for DisplayMatchingEditor.xaml
    /// </summary>
    public partial class DisplayMatchingEditor : UserControl
    {
        public DisplayMatchingEditor()
        {
            InitializeComponent();
        }
        /// <summary>
        /// This is read again from the DataContext on every access, so it follows DataContext
        /// changes. It is null when the DataContext lacks the interface or its MatchingVM is null.
        /// </summary>
        private DisplayMatchingVM matchingVM
        {
            get { return (this.DataContext as IDisplayMatchingDataContext)?.MatchingVM; }
        }
        private void EditSession(object sender, RoutedEventArgs e)
        {
            if (matchingVM != null) { matchingVM.TheAppContext.EditCalibration(); }
        }
        public bool VerifcationOnly
        {
            // Reports false when there is no view model.
            get { return (matchingVM != null ? matchingVM.VerificationOnly : false); }
            set
            {
                if (matchingVM != null) 
                {
                    // Turning verification-only on also unchecks the advanced-option check box.
                    // Without a view model the value is dropped and the check box is left as it
                    // is.
                    if (value) { AdvancedOptionCB.IsChecked = false; }
                    matchingVM.VerificationOnly = value; 
                }
            }
        }
        public bool IncludeGamut 
        {
            get { return matchingVM.IncludeGamut;  } 
        }
        private void MeasureDisplayClick(object sender, RoutedEventArgs e)
        {
            if (matchingVM != null)
            {
                // The clicked element's DataContext tells which display row to measure. Rows whose
                // DataContext is not a WorkstationDisplayInfo are ignored.
                WorkstationDisplayInfo myInfo = (sender as FrameworkElement).DataContext as WorkstationDisplayInfo;
                if (myInfo != null)
                {
                    // After this single measurement, cleanup runs with no follow-up action, so no
                    // targets are calculated.
                    matchingVM.MeasureDisplay(myInfo, delegate 
                    {
                        matchingVM.MeasureDisplayCleanup(null);
                    });
                }
            }
        }
        private void CalcTargets(object sender, RoutedEventArgs e)
        {
            if (matchingVM != null) { matchingVM.CalcTargets(false); }
        }
        private void SaveTargets(object sender, RoutedEventArgs e)
        {
            if (matchingVM != null) { matchingVM.SaveTargets(); }
        }
        private void MeasureAll(object sender, RoutedEventArgs e)
        {
            if (matchingVM != null) 
            {
                // Keeps rows that are not the total row and that either have no segment info or
                // have a segment whose MonitorID is set. For example, a row whose
                // SegmentInfo.MonitorID equals NotSet is skipped.
                List<WorkstationDisplayInfo> displays = matchingVM.DisplaysInfo.Where(wdi => (wdi.SegmentInfo != null && wdi.SegmentInfo.MonitorID != DisplayWallSegment.NotSet || wdi.SegmentInfo == null) && !wdi.IsTotalRow).ToList();
                MeasureDisplaysRecursive(displays);
            }
        }
        private void MeasureDisplaysRecursive(List<WorkstationDisplayInfo> displays)
        {
            if (matchingVM != null && displays != null)
            { 
                // Copying means that removing the head leaves the caller's list unchanged. The
                // callback captures this copy with the remaining displays.
                List<WorkstationDisplayInfo> myDisplayList = displays.ToList();
                if (myDisplayList.Count > 0)
                {
                    WorkstationDisplayInfo myDisplay = myDisplayList[0];
                    myDisplayList.Remove(myDisplay);
                    // The next call is made only from the completion callback, so measurements run
                    // strictly one after another. With three displays, the chain is three
                    // measurements followed by the empty-list branch.
                    matchingVM.MeasureDisplay(myDisplay, delegate 
                    {
                        MeasureDisplaysRecursive(myDisplayList);
                    });
                }
                else
                {
                    matchingVM.MeasureDisplayCleanup(delegate
                    {
                        // In verification-only mode, targets are only recalculated, with the flag
                        // set to true. Otherwise they are calculated and saved.
                        if (VerifcationOnly) { matchingVM.CalcTargets(true); } // Only calculates full display set if previous calcs of LUts are found
                        else { DoCalcAndSave(); }
                    });
                }
            }
        }
        private void CalcAndSave(object sender, RoutedEventArgs e)
        {
            DoCalcAndSave();
        }
        private void DoCalcAndSave()
        {
            if (matchingVM != null) { matchingVM.CalcTargets(false); matchingVM.SaveTargets(); }
        }
        private void VerifyAll(object sender, RoutedEventArgs e)
        {
            if (matchingVM != null)
            {
                List<WorkstationDisplayInfo> displays = matchingVM.DisplaysInfo.ToList();
                // First throws InvalidOperationException if there is no total row. Otherwise every
                // display except that first total row is measured, without the segment filter that
                // MeasureAll applies.
                WorkstationDisplayInfo summary = displays.First(row => row.IsTotalRow);
                displays.Remove(summary);
                MeasureDisplaysRecursive(displays);
            }
        }
    }
}
