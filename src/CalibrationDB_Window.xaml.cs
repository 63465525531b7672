/*
 * Hosts one database editing control at a time (session, identity, calibrator, client, location,
 * workstation, display, save or find) inside dbControlContainer, and moves between them when the
 * hosted control raises ModeChangeRequest. Each request goes through
 * currentModeControl_ModeChangeRequest, which shows a result message, calls SetMode to swap or
 * update the hosted control, and keeps a stack of earlier requests so a LastMode request can go
 * back one step. Show and ShowDialog reset that stack with a CloseMainWindow entry, so stepping
 * back past the first mode hides the window. Closing only hides the window, so one instance is
 * reused, and a timer clears the message text shortly after it is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for CalibrationDB_Window.xaml
    /// </summary>
    public partial class CalibrationDB_Window : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Creates the window and its message-clearing timer; MainAppContext has to be assigned
        /// before any mode is requested, because SetMode and the message handler read it.
        /// </summary>
        public CalibrationDB_Window()
        {
            InitializeComponent();
            // The due time of 0 makes the callback run once straight away, and the infinite period
            // means it never repeats by itself; currentModeControl_ModeChangeRequest later re-arms
            // it with Change.
            ShowMessage = new System.Threading.Timer(state =>
            {
                // The timer callback runs on a thread-pool thread, so the TextBlock is cleared
                // through the window's Dispatcher rather than touched directly.
                this.Dispatcher.BeginInvoke(new Action(() => 
                {
                    MessageBlock.Text = "";
                }));
            }, null, 0, System.Threading.Timeout.Infinite);
        }

        #region private variables
        private MainMenuControlVM MenuVM;
        private CalMAN_Workflow.CalAppContext _MainAppContext;
        /// <summary>
        /// Requests that have been applied, most recent on top; the bottom entry is always the
        /// CloseMainWindow entry that Show and ShowDialog push.
        /// </summary>
        private Stack<CalibrationModeChangeEventArgs> previousModes = new Stack<CalibrationModeChangeEventArgs>();
        /// <summary>
        /// Starts as UnSet, so the first real request always differs from it and builds a control
        /// in SetMode.
        /// </summary>
        private CalibrationDB_Window_Mode _CurrentMode = CalibrationDB_Window_Mode.UnSet;
        /// <summary>
        /// The control currently shown in dbControlContainer; the window is subscribed to its
        /// ModeChangeRequest for as long as it is shown.
        /// </summary>
        private IDB_Control currentModeControl;
        #endregion

        #region public properties
        public CalMAN_Workflow.CalAppContext MainAppContext
        {
            get { return _MainAppContext; }
            set 
            {
                // Setting DataContext here lets the hosted controls, which read DataContext as a
                // CalAppContext, receive the context once they are added to the container.
                _MainAppContext = value;
                this.DataContext = value;
                // The menu view model is built only for the first non-null context; later
                // assignments keep the existing MenuVM.
                if (MenuVM == null && value != null)
                {
                    MenuVM = new MainMenuControlVM(value);
                }
            }
        }
        #endregion

        #region Internal db Set/Get
        protected CalibrationDB_Window_Mode CurrentMode { get { return _CurrentMode; } }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Swaps the hosted control when the requested mode differs from the current one; otherwise
        /// it only passes the new state and target to the control already shown.
        /// </summary>
        private void SetMode(CalibrationModeChangeEventArgs args)
        {
            if (args.RequestedMode != _CurrentMode)
            {
                //remove from visible area and remove the event handler
                if (currentModeControl != null)
                {
                    // The old control is unsubscribed before it is removed, so a control that is
                    // no longer shown cannot drive mode changes.
                    currentModeControl.ModeChangeRequest -= currentModeControl_ModeChangeRequest;
                    dbControlContainer.Children.Remove(currentModeControl as UserControl);
                }
                //If control for mode should not already exist then make on and set it as the current one.
                WorkflowMenuItemInfo bestStart;
                // Each case builds a fresh control, so any entry that has not been saved is
                // discarded when the mode changes.
                switch (args.RequestedMode)
                {
                    case CalibrationDB_Window_Mode.StartSession:
                        //Check for Edit Session Controls else New Starrt Sesstion
                        if (args.RequestedState == CalibrationDB_Control_State.Edit)
                        {

                            // Edit state builds the session control in edit form; any other
                            // requested state uses the default constructor.
                            currentModeControl = new NewEditSession(CalibrationDB_Control_State.Edit, CalibrationDB_Window_Mode.StartSession);
                        }
                        else {
                            currentModeControl = new NewEditSession();
                        }
                        // Preselects a workflow in the session control; GetBestStartingWorkflow
                        // first tries the target object as a relative workflow path and then falls
                        // back to the workflow currently loaded.
                        bestStart = GetBestStartingWorkflow(args);
                        if (bestStart != null)
                            (currentModeControl as NewEditSession).SelectedWorkflow = bestStart;
                        break;
                    case CalibrationDB_Window_Mode.IdentityMode:
                        currentModeControl = new NewEditIdentity();
                        break;
                    case CalibrationDB_Window_Mode.CalibratorMode:
                        currentModeControl = new NewEditCalibrator();
                        break;
                    case CalibrationDB_Window_Mode.ClientMode:
                        currentModeControl = new NewEditClient();
                        break;
                    case CalibrationDB_Window_Mode.LocationMode:
                        currentModeControl = new NewEditClientLocation();
                        break;
                    case CalibrationDB_Window_Mode.WorkstationMode:
                        currentModeControl = new NewEditWorkstation();
                        // The workstation control receives the active session's location when no
                        // target was given, and IsArray is turned on for it.
                        if (args.TargetStateObj == null)  // if could not set a workstation rec then this is the best fallback
                            args.TargetStateObj = MainAppContext.ActiveCalibrationSession.Location;
                        (currentModeControl as NewEditWorkstation).IsArray = true;
                        break;
                    case CalibrationDB_Window_Mode.DisplayMode:
                        currentModeControl = new NewEditDisplays();
                        break;
                    case CalibrationDB_Window_Mode.SaveSession:
                        currentModeControl = new SaveSession();
                        break;
                    case CalibrationDB_Window_Mode.FindSession:
                        currentModeControl = new FindSession();
                        break;
                    case CalibrationDB_Window_Mode.CloseMainWindow:
                        // Close is intercepted by OnClosing, which hides the window and cancels
                        // the close, so this mode hides the dialog and leaves no control hosted.
                        Close();
                        currentModeControl = null;
                        break;
                    // For these two modes currentModeControl is not reassigned, so the control
                    // that was just removed still sits in the field and is reattached and added
                    // again below.
                    case CalibrationDB_Window_Mode.LastMode:
                    case CalibrationDB_Window_Mode.UnSet:
                        break;
                    default:
                        throw new Exception("Cannot set db window to " + CurrentMode.ToString());
                }
                // The mode is recorded before the new control is attached, so a control that
                // raises ModeChangeRequest right away is compared against the new mode.
                _CurrentMode = args.RequestedMode;
                OnPropertyChanged("CurrentMode");
                if (currentModeControl != null)
                {
                    // Subscribing, then setting ControlState, then adding to the container and
                    // only then calling SetTargetToState means the control has its state and its
                    // DataContext when it receives its target.
                    currentModeControl.ModeChangeRequest += currentModeControl_ModeChangeRequest;
                    currentModeControl.ControlState = args.RequestedState;
                    dbControlContainer.Children.Add(currentModeControl as UserControl);
                    currentModeControl.SetTargetToState(args.TargetStateObj);
                }
            }
            //same mode just update the state and the targetObj
            else if(currentModeControl != null)
            {
                // Same mode: the existing control and any edits in it are kept, and only its state
                // and target change.
                currentModeControl.ControlState = args.RequestedState;
                currentModeControl.SetTargetToState(args.TargetStateObj);
            }
        }

        /// <summary>
        /// Picks the workflow menu item to preselect for a new or edited session, and does not
        /// return null in normal use.
        /// </summary>
        private WorkflowMenuItemInfo GetBestStartingWorkflow(CalibrationModeChangeEventArgs args)
        {
            WorkflowMenuItemInfo bestStart = null;
            //try to start with worksflow pointed to in record.
            if (args.TargetStateObj != null)
            {
                // Only a string target is treated as a workflow path; it is joined to
                // WFLoadSave.WorkflowPath and matched without its extension.
                string workflowPath = args.TargetStateObj as string;
                if (workflowPath != null)
                {
                    workflowPath = System.IO.Path.Combine(MainAppContext.WFLoadSave.WorkflowPath, workflowPath);
                    bestStart = GetWorkflowMatch(MenuVM, workflowPath);
                }
            }
            //failed to find a matching record in the menu(there will always be one
            if (bestStart == null)
            {//find the workflow thatis actively being edited
                // ChangeExtension with null strips the extension, because GetWorkflowMatch adds
                // ".cwfx" itself. GetWorkflowMatch returns the browse item instead of null, so
                // this branch runs only when the target is null or not a string.
                string CurrentWorkflowFile = System.IO.Path.ChangeExtension(MainAppContext.CurrentWorkflow.WorkflowFileName, null);
                bestStart = GetWorkflowMatch(MenuVM, CurrentWorkflowFile);
            }
            return bestStart;
        }
        /// <summary>
        /// Returns the first menu item whose path ends with the given path plus ".cwfx"; for
        /// example, the path "Workflows\Basic" matches an item whose path ends in
        /// "Workflows\Basic.cwfx". When no item matches it returns the item flagged IsBrowse, and
        /// First throws if there is none.
        /// </summary>
        private static WorkflowMenuItemInfo GetWorkflowMatch(MainMenuControlVM menuVM, string workflowPath)
        {
            foreach (var item in menuVM.WorkflowMenuItems)
            {
                if (item.Info != null && item.Info.Path.EndsWith(workflowPath + ".cwfx"))
                    return item;
            }
            //not found so just return the Browse for Menu
            return menuVM.WorkflowMenuItems.First(x => x.IsBrowse);
        }

        /// <summary>
        /// Single entry point for every mode change: the initial request from Show/ShowDialog and
        /// every request raised by a hosted control.
        /// </summary>
        private void currentModeControl_ModeChangeRequest(object senders, CalibrationModeChangeEventArgs e)
        {
            if (e.ResultMessage == CalibrationDB_Result_Message.DB_Created)
            {
                MessageBlock.Text = "";
            }
            else
            {
                // CurrentMode is read before SetMode runs, so the message names the mode the
                // request came from; for example, a cancel raised from DisplayMode shows the
                // localized cancel text followed by the localized display mode name.
                MessageBlock.Text = CalAppPlatform.Localizer.LOC(e.ResultMessage.ToString()) + " " +
                    MainAppContext.CalDB.Localizer.Localize(this.CurrentMode.ToString());
            }

            // A forward request is applied and then pushed, so the top of the stack is always the
            // mode being shown.
            if (e.RequestedMode != CalibrationDB_Window_Mode.LastMode)
            {
                SetMode(e);
                previousModes.Push(e);
            }
            else if (previousModes.Count > 1)
            {
                // The top entry is the mode being left; removing it exposes the previous request,
                // which is reapplied. With only the CloseMainWindow entry left (Count of 1), a
                // LastMode request changes nothing.
                previousModes.Pop();
                var newArgs = previousModes.Peek();
                SetMode(newArgs);
                if (currentModeControl != null)
                {
                    currentModeControl.ControlState = newArgs.RequestedState;
                    // The returned control gets the target from the LastMode request, not the one
                    // stored on the stack, so a record just created (for example a new display) is
                    // passed back to the mode that asked for it.
                    currentModeControl.SetTargetToState(e.TargetStateObj);
                }
            }
            // Re-arms the one-shot timer so the message clears 750 ms later; calling Change again
            // before it fires restarts that delay.
            if (e.ResultMessage != CalibrationDB_Result_Message.DB_Created)
                ShowMessage.Change(750, System.Threading.Timeout.Infinite);
        }
        #endregion
        #region public methods

        /// <summary>
        /// Shows the window modally in the requested mode; null, UnSet and LastMode requests are
        /// ignored and nothing is shown.
        /// </summary>
        public void ShowDialog(CalibrationModeChangeEventArgs e)
        {
            if (e != null && (e.RequestedMode != CalibrationDB_Window_Mode.UnSet && e.RequestedMode != CalibrationDB_Window_Mode.LastMode))
            {
                this.Owner = Application.Current.MainWindow;
                // The stack is cleared because the same window instance is hidden and reused
                // between calls.
                previousModes.Clear(); 
                //if user does not save this class then close the main window.
                previousModes.Push(new CalibrationModeChangeEventArgs(CalibrationDB_Window_Mode.CloseMainWindow));
                // Routing the first request through the handler both builds the control and pushes
                // the request above the CloseMainWindow entry.
                currentModeControl_ModeChangeRequest(this, e);
                this.IsOpen = true;
                // Recentering is queued on the dispatcher so it runs after the window has been
                // shown and laid out rather than before.
                this.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        Util.RecenterWindow(this);
                    }));
                // This call resolves to the parameterless Window.ShowDialog, which blocks until
                // the window is hidden.
                this.ShowDialog();
            }
        }

        /// <summary>
        /// Same setup as the modal overload, but Window.Show returns at once and the window stays
        /// modeless.
        /// </summary>
        public void Show(CalibrationModeChangeEventArgs e)
        {
            if (e != null && (e.RequestedMode != CalibrationDB_Window_Mode.UnSet && e.RequestedMode != CalibrationDB_Window_Mode.LastMode))
            {
                this.Owner = Application.Current.MainWindow;
                previousModes.Clear();
                //if user does not save this class then close the main window.
                previousModes.Push(new CalibrationModeChangeEventArgs(CalibrationDB_Window_Mode.CloseMainWindow));
                currentModeControl_ModeChangeRequest(this, e);
                this.IsOpen = true;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Util.RecenterWindow(this);
                }));
                this.Show();
            }
        }


        public bool IsOpen { get; set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Cancelling the close keeps the window alive so Show or ShowDialog can reuse it; IsOpen
        /// becomes false and the window is only hidden.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            this.Hide();
            this.IsOpen = false;
            e.Cancel = true;
        }
        #endregion
        #region Inotifyproperty
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region disposable
        /// <summary>
        /// Timer that clears the message text after it has been shown.
        /// </summary>
        private System.Threading.Timer ShowMessage;
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Protected dispose method for inheritence.
        /// </summary>
        /// <param name="disposing">Set to true if unmanaged and managed resources will be managed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup is done, and only on an explicit Dispose call, which disposes
            // the message timer.
            if (!disposedValue)
            {
                if (disposing)
                {
                    ShowMessage.Dispose();
                }
            }
            disposedValue = true;
        }

        /// <summary>
        /// Default IDisposable interface method to free up the unmanaged and managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Default IDisposable Destructor
        /// </summary>
        ~CalibrationDB_Window()
        {
            // From the finalizer nothing is disposed, because the timer may already have been
            // finalized.
            Dispose(false);
        }
        #endregion


    }
}
