/*
 * Hosts the meter profiling panel: assigning TheAppContext builds a MeterProfilerVM, wraps it in a
 * private data context and makes that the DataContext, and the click handlers pass the user's
 * actions to that view model. The DataContext change handler moves the ProfileModeChanged
 * subscription from the old view model to the new one, disposes old view models this control
 * created, and syncs the mode combo box. The combo box and the view model keep each other in step:
 * mode changes from the view model are pushed into the combo box, and the user's picks are sent to
 * the view model and undone when refused.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cal.CalIO;
using Cal;
using System.Windows.Threading;
using CalAppPlatform;
namespace CalUI
{
    /// <summary>
    /// Interaction logic for MeterProfiler.xaml
    /// </summary>
    public partial class MeterProfiler : UserControl, IDisposable
    {
        #region Class Fields

        /// <summary>
        /// Kept only so Dispose can drop the reference.
        /// </summary>
        CalMAN_Workflow.CalAppContext _TheAppContext;
        #endregion

        public MeterProfiler()
        {
            InitializeComponent();
        }

        #region IDisposable interface

        protected bool disposedValue = false;

        #endregion

        #region Dependency Object

        /// <summary>
        /// Write-only; each assignment replaces the view model with a new one, and the DataContext
        /// change handler disposes the old one because this control created it.
        /// </summary>
        public CalMAN_Workflow.CalAppContext TheAppContext
        {
            set
            {
                _TheAppContext = value;
                var vm = new CalMAN_Workflow.MeterProfilerVM(value);
                DataContext = new SimpleMeterProfilerDataContext(vm);
            }
        }
        


        /// <summary>
        /// Returns null whenever the DataContext does not implement IMeterProfilerDataContext; the
        /// handlers below that do not check for null assume it is set.
        /// </summary>
        public MeterProfilerVM profilerVM
        {
            get
            {
                if((DataContext is CalMAN_Workflow.IMeterProfilerDataContext))
                {
                    return (DataContext as CalMAN_Workflow.IMeterProfilerDataContext).ProfilerVM;
                }
                return null;
            }
        }
        #endregion

        #region Class Events
        void profilerVM_ProfileModeChanged(object sender, ProfileModeChangedEventArgs e)
        {
            // Queued with BeginInvoke on the control's dispatcher, so the combo box is only
            // touched on its own thread and the code raising the event does not wait.
            Dispatcher.BeginInvoke((Action)delegate
            {
                // Setting the selection raises ComboBox_SelectionChanged; when the profile already
                // uses the new mode, that handler makes no further call.
                ProfileMeterModeCombo.SelectedItem = e.NewMode;
            });
        }
        #endregion

        #region Public Methods
        public void SetTargetMeter(MeterHardwareResponse meter)
        {
            profilerVM.TargetContext.MeterResponse = meter;
        }
        #endregion

        #region Event Handlers

        private void AddProfileClick(object sender, RoutedEventArgs e)
        {
            profilerVM.AddProfile();
        }

        private void RemoveProfileClick(object sender, RoutedEventArgs e)
        {
            profilerVM.RemoveProfile();
        }

        private void SinglePassCreationClick(object sender, RoutedEventArgs e)
        {
            profilerVM.SinglePassCreation();
        }

        private void DualPassCreationClick(object sender, RoutedEventArgs e)
        {
            profilerVM.DualPassCreation();
        }

        private void FindMeter_Click(object sender, RoutedEventArgs e)
        {
            if (profilerVM != null)
            {
                profilerVM.TheAppContext.ShowFindMeter();
            }
        }

        private void Target_DarkCal(object sender, RoutedEventArgs e)
        {
            profilerVM.Calibrate(profilerVM.TargetContext);
        }

        private void Ref_DarkCal(object sender, RoutedEventArgs e)
        {
            profilerVM.Calibrate(profilerVM.ReferenceContext);
        }

        private void RenameProfile(object sender, RoutedEventArgs e)
        {
            profilerVM.IsEditingName = true;
        }

        private void FinishRename(object sender, RoutedEventArgs e)
        {
            profilerVM.IsEditingName = false;
        }

        private void RenamePressedEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Clearing focus within this control's focus scope takes it off the name box
                // before editing ends.
                FocusManager.SetFocusedElement(this, null);
                profilerVM.IsEditingName = false;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (profilerVM != null)
            {
                var currentProfile = profilerVM.CurrentProfile;
                var selectedMode = ProfileMeterModeCombo.SelectedItem as MeterMode;
                // No call is made when the pick matches the profile's current mode or is not a
                // MeterMode; this also stops the revert below from triggering another attempt.
                if (currentProfile.ModeUsed != selectedMode && selectedMode != null)
                {
                    if (!profilerVM.SetProfileMode(selectedMode))
                    {
                        // A refused mode puts the previous mode back in the combo box; that raises
                        // this handler again, but the selection then matches ModeUsed and nothing
                        // more happens.
                        ProfileMeterModeCombo.SelectedItem = currentProfile.ModeUsed;
                    }
                }
            }
        }

        #endregion
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue is set even when nothing was released, so later calls do nothing.
            if (!disposedValue)
            {
                // Only an explicit Dispose touches the view model; the finalizer path clears just
                // the app context reference.
                if (disposing && profilerVM != null)
                {
                    var vm = profilerVM;
                    vm.ProfileModeChanged -= profilerVM_ProfileModeChanged;
                    // DataContext is a dependency property and may only be cleared on the UI
                    // thread, where the change handler disposes the view model; elsewhere it is
                    // left set and the view model is disposed here.
                    if (Dispatcher.CheckAccess())
                    {
                        DataContext = null;
                    }
                    else
                    {
                        vm.Dispose();
                    }
                }
                _TheAppContext = null;
            }
            disposedValue = true;
        }

        ~MeterProfiler()
        {
            Dispose(false);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            FrameworkElement focusableElement = e.OriginalSource as FrameworkElement;
            if (e.Key == Key.Return)
            {
                // Handle the event so it doesn't bubble out.
                e.Handled = true;
                // Move the focus.
                focusableElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void UserControl_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue as IMeterProfilerDataContext;
            var newValue = e.NewValue as IMeterProfilerDataContext;
            if (oldValue != null)
            {
                oldValue.ProfilerVM.ProfileModeChanged -= profilerVM_ProfileModeChanged;
            }
            // Only view models wrapped in SimpleMeterProfilerDataContext were created by this
            // control, so only those are disposed; other data contexts keep their view models.
            var simple = e.OldValue as SimpleMeterProfilerDataContext;
            if (simple != null)
            {
                simple.ProfilerVM.Dispose();
            }
            if (newValue != null)
            {
                newValue.ProfilerVM.ProfileModeChanged += profilerVM_ProfileModeChanged;
                // Starts the combo box at the mode of the target meter's current profile; every
                // link in this chain must be set or this line throws, and the assignment raises
                // ComboBox_SelectionChanged.
                ProfileMeterModeCombo.SelectedItem = newValue.ProfilerVM.TargetContext.MeterResponse.Meter.CurrentProfile.ModeUsed;
            }
        }
        /// <summary>
        /// A minimal wrapper whose type marks a view model as created and owned by this control.
        /// </summary>
        class SimpleMeterProfilerDataContext : CalMAN_Workflow.IMeterProfilerDataContext
        {
            public CalMAN_Workflow.MeterProfilerVM ProfilerVM
            {
                get;
                private set;
            }

            public SimpleMeterProfilerDataContext(CalMAN_Workflow.MeterProfilerVM vm)
            {
                ProfilerVM = vm;
            }
        }

        
    }
}
