/*
 * Lets the user search recorded calibration sessions in the database and open the chosen one. The
 * search box holds a localized placeholder when it is empty, and that placeholder is treated as an
 * empty search when DoSearch asks CalDB for matching summaries in the background. The grid columns
 * are built in code so that their headers follow the database localizer and their visibility
 * follows the licensed database features. Opening a session or a browsed file first asks the host
 * window to close and then loads the workflow into the application context.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using CalAppPlatform;
using Cal.CalDB;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for FindSession.xaml
    /// </summary>
    public partial class FindSession : UserControl,IDB_Control, INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        public event CalibrationModeChangeHandler ModeChangeRequest;

        #endregion
        #region Private vars
        /// <summary>
        /// Localized placeholder text; the search box holds it whenever it is empty.
        /// </summary>
        private readonly string SearchPlaceHolder;
        private string _SearchText;
        #endregion
        public FindSession()
        {
            // The placeholder is read before InitializeComponent, so it is available when
            // SearchText is first set below.
            this.SearchPlaceHolder = CalAppPlatform.Localizer.LOC("SEARCH_HOLDER");
            InitializeComponent();
            DataContextChanged += FindSession_DataContextChanged;
            SearchText = SearchPlaceHolder;
            // Columns are created after InitializeComponent because they are added to calsGrid and
            // use resources that FindResource looks up.
            CreateColumns();
        }

        void FindSession_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // CalDB is taken from the context only when DataContext is a CalAppContext, and the
            // change is raised so the column header bindings, which go through CalDB.Localizer,
            // are evaluated again.
            if (DataContext is CalMAN_Workflow.CalAppContext)
            {
                this.CalDB = (DataContext as CalMAN_Workflow.CalAppContext).CalDB;
                OnPropertyChanged("CalDB");
            }
        }
        #region Properties
        public ICalDB_Source CalDB { get; private set; }
        /// <summary>
        /// This control always reports the New state and ignores any state that is assigned to it.
        /// </summary>
        public CalibrationDB_Control_State ControlState { get { return CalibrationDB_Control_State.New; }  set { } }
        
        public void SetTargetToState(object state)
        {
            //do nothing
        }
        
        /// <summary>
        /// Called to execute a search on bound calibration sessions.
        /// </summary>
        private void DoSearch()
        {
            if (CalDB != null)
            {
                // The placeholder is turned into an empty search string, so a search made without
                // typing passes "" to SearchCalibrations.
                string search =  SearchText == SearchPlaceHolder ? "" : SearchText;
                // The search runs off the UI thread; the change is raised once the results are in.
                Cal.CalIO.Utility.BackgroundVoid(() => 
                {
                    // The result array replaces SummariesFound as a whole; the grid is refreshed
                    // only through the change notification that follows.
                    this.SummariesFound = CalDB.SearchCalibrations(-1, -1, -1, -1, -1, -1, search);
                    OnPropertyChanged("SummariesFound");
                });
            }
        }
        public string SearchText 
        {
            get { return _SearchText; }
            set 
            {
                // Notification is raised only on a real change, so setting the same text twice
                // does not notify bindings.
                if (value != _SearchText)
                {
                    _SearchText = value;
                    OnPropertyChanged("SearchText");
                }
            }
        }

        public CalibrationSummary[] SummariesFound { get; private set; }

        #endregion

        #region Control Events

        protected void OnModeChangeRequest(CalibrationDB_Window_Mode mode)
        {
            if (ModeChangeRequest != null)
            {
                // The request carries only the mode, so the host window gets its default result
                // message and no target object.
                ModeChangeRequest(this, new CalibrationModeChangeEventArgs(mode));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Clear the placenholder text so all text is searchable.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearSearch(object sender, RoutedEventArgs e)
        {
            // Only the placeholder is cleared; text the user typed is left untouched.
            if(SearchPlaceHolder == SearchText)
                this.SearchText = "";
        }
        /// <summary>
        /// Replace the placeholder just in case there is nothing added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReplaceSearch(object sender, RoutedEventArgs e)
        {
            // Only an empty box gets the placeholder back; whitespace typed by the user is kept.
            if ("" == SearchText)
            {
                SearchText = SearchPlaceHolder;
            }
        }
        #endregion
        #region DataGrid
        /// <summary>
        /// Builds the result columns in display order; Date and calibration name have no visibility
        /// path and so are always shown, while the others follow the licensed database features.
        /// </summary>
        private void CreateColumns()
        {
            DataGridTextColumn column;
            column = GetTextColumn("Calibration_Date", "Date", null);
            this.calsGrid.Columns.Add(column);

            column = GetTextColumn("Calibration_Name", "CalibrationName", null);
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Client_Name", "Client.Name", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleClient");
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Location_Name", "Location.Name", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleLocation");
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Workstation_Name", "Workstation.Name", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleWorkstation");
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Display_Display", "Displays.Name", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleDisplay");
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Display_Serial", "Displays.Serial", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleDisplay");
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Identity_Name", "Identity.Name", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleIdentity");
            this.calsGrid.Columns.Add(column);
            column = GetTextColumn("Calibrator_Name", "Calibrator.Name", "LicensedFeatures.CurrentPermissions.DB_Features.IsVisibleCalibrator");
            this.calsGrid.Columns.Add(column);         
        }


        /// <summary>
        /// headerParameter is the localization key for the header, dataPath is the property path on
        /// each CalibrationSummary row, and visibilityPath, if given, is a boolean path below this
        /// control's DataContext.
        /// </summary>
        private DataGridTextColumn GetTextColumn(string headerParameter, string dataPath, string visibilityPath)
        {
            var headerConv = (IMultiValueConverter)FindResource("CustomerDBConverter");
            var boolConv = (IValueConverter)FindResource("BooleanToVisibilityConverter");

            DataGridTextColumn column = new DataGridTextColumn();
            MultiBinding header = new MultiBinding();
            // Both bindings start from this control so the header is converted again when CalDB,
            // its localizer or the selected language definition changes.
            header.Bindings.Add(new Binding("CalDB.Localizer") { Source = this }); //the localizer itself this triggers a refresh
            header.Bindings.Add(new Binding("CalDB.Localizer.SelectedDefinition") { Source = this }); //the localizer itself this triggers a refresh
            header.Converter = headerConv;
            header.ConverterParameter = headerParameter;  //the key to lookup in the DB
            BindingOperations.SetBinding(column, DataGridColumn.HeaderProperty, header);
            if (!string.IsNullOrWhiteSpace(visibilityPath))
            {
                // A DataGridColumn is not part of the visual tree and cannot inherit a
                // DataContext, so visibility binds to this control's DataContext explicitly
                // through Source.
                var vis = new Binding("DataContext." + visibilityPath);
                vis.Converter = boolConv;
                vis.Source = this;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, vis);
            }
            column.Binding = new Binding(dataPath);
            column.CanUserSort = true;
            return column;
        }
        #endregion

        #region User interaction
        private void OpenToReportClick(object sender, RoutedEventArgs e)
        {
            LoadFromSelectedDB_Item(CalMAN_Workflow.WindowDisplayModes.ReportMode);
        }
        /// <summary>
        /// Load the selected item and show it in the editor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            LoadFromSelectedDB_Item(CalMAN_Workflow.WindowDisplayModes.Editor);
        }

        private void LoadFromSelectedDB_Item(CalMAN_Workflow.WindowDisplayModes mainWindowMode)
        {
            // Nothing happens unless DataContext is a CalAppContext and the selected summary
            // points to a file that still exists.
            CalMAN_Workflow.CalAppContext context = this.DataContext as CalMAN_Workflow.CalAppContext;
            if (context != null)
            {
                CalibrationSummary summary = (CalibrationSummary)this.calsGrid.SelectedItem;
                if (summary != null && summary.Path.Exists)
                {
                    // The host window is asked to close first, so the database window is hidden
                    // before the session is loaded into the main window.
                    OnModeChangeRequest(CalibrationDB_Window_Mode.CloseMainWindow);
                    //only works if a main window otherwise will not be there.
                    Window1VM vm = context as Window1VM;
                    if (vm != null)
                    {
                        vm.CurrentWindowMode = mainWindowMode;
                    }
                    // The new session is filled from the summary before the logo line below, which
                    // reads its Identity.
                    context.ActiveCalibrationSession = new TemporaryCalibration()
                    {
                        CalibrationID = summary.CalibrationID,
                        Identity = summary.Identity,
                        Calibrator = summary.Calibrator,
                        Client = summary.Client,
                        Location = summary.Location,
                        Workstation = summary.Workstation,
                        Display = summary.Displays,
                        Name = summary.CalibrationName,
                        Description = summary.Description,
                        PreNotes = summary.PreNotes,
                        PostNotes = summary.PostNotes,
                        CalibrationFileName = summary.Path.Name,
                        CalibrationFileNameFullPath = summary.Path.FullName
                    };
                    ((CalMAN_Workflow.WorkflowBase)context.CurrentReport).NamedImages.COMPANY_LOGO.CurrentImageData = ImageByteConverter.GetBytes(context.ActiveCalibrationSession.Identity == null ? null : context.ActiveCalibrationSession.Identity.Logo);
                    // The whole workflow state is restored from the summary's file using the Full
                    // restore type.
                    context.WFLoadSave.LoadWorkFlowFromFile(summary.Path.FullName, -1, CalMAN_Workflow.WorkflowSaveRestoreTypes.Full);
                    context.IsSessionUnrecorded = false;
                    // A session loaded from the database counts as already recorded and not yet
                    // started.
                    context.IsSessionStarted = false;
                }
            }
        }
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            OnModeChangeRequest(CalibrationDB_Window_Mode.CloseMainWindow);
        }

        private void BrowseForCDFX_Click(object sender, RoutedEventArgs e)
        {
            CalMAN_Workflow.CalAppContext context = this.DataContext as CalMAN_Workflow.CalAppContext;
            string filename;
            // The window is asked to close and the file is loaded only when the file prompt
            // returns true.
            if (context != null && context.WFLoadSave.PromptCdfxFileName(out filename))
            {
                OnModeChangeRequest(CalibrationDB_Window_Mode.CloseMainWindow);
                context.WFLoadSave.LoadWorkFlowFromFile(filename, -1, CalMAN_Workflow.WorkflowSaveRestoreTypes.Full);
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DoSearch();
        }
        #endregion
    }
}
