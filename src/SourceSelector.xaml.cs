/*
 * A modal window for picking data sources from a workflow's layout categories, layouts and
 * histories, with itself as the binding source. Picking a category selects a layout, picking a
 * layout selects its first history, and each history change rewrites the path text box. In
 * multi-source mode the picked contexts collect in SelectedContexts through the Add and Delete
 * buttons; otherwise the opening selection follows the first supplied context's position.
 * ShowDialog reports the OK or Cancel choice as a Windows Forms result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Cal.CalIO;
using CalMAN_Workflow;
using System.ComponentModel;
using CalBinding;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for SourceSelector.xaml
    /// </summary>
    public partial class SourceSelector : Window, INotifyPropertyChanged, ISourceSelector
    {
        public CalMAN_Workflow.Workflow TheWorkflow { get; private set; }

        #region INotifyPropertyChanging/Changed

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public CalMAN_Workflow.DataSourceMode CurrentMode { get; private set; }
        public ObservableCollection<ContextWithLocation> SelectedContexts { get; private set; }

        public SourceSelector(CalMAN_Workflow.Workflow parentWorkflow, IContextInfo[] selectedContexts, DataSourceMode selectMode)
        {
            this.CurrentMode = selectMode;
            this.SelectedContexts = new ObservableCollection<ContextWithLocation>();

            //I am not using a global function here to force myself to get an update to application.current.mainwindow. There is a nullreference error under certain conditions and it happens here
            this.Owner = Application.Current.MainWindow;

            // This must run before any selection is set, because the selection setters write to
            // DataSourcePathTB, which this call creates.
            InitializeComponent();
            // Assigned before DataContext (it raises no change notice), so the category list
            // binds to the workflow's categories.
            this.TheWorkflow = parentWorkflow;
            this.DataContext = this;
            if (TheWorkflow != null)
            {
                // This starts the chain: the first category brings its layout, that layout's first
                // history and the path text, so the window opens with a selection even when
                // InitByMode finds no match.
                this.SelectedLayoutCategory = TheWorkflow.LayoutCategories[0];
                this.InitByMode(selectedContexts);
            }
        }

        //Sets all initial branches based on a startup context for DataSourceMode.LinkBack, and for DataSourceMode.Multi it will make the list full of all selected contexts
        private void InitByMode(IContextInfo[] selectedContexts)
        {
            // Multi-source mode adds each supplied context that is a CalContext and skips other
            // IContextInfo types; any other mode uses only the first supplied context.
            if(this.CurrentMode == DataSourceMode.MultiSource)
            {
                foreach (IContextInfo info in selectedContexts)
                {
                    if (info is CalContext)
                    { 
                        this.SelectedContexts.Add(new ContextWithLocation(info as CalContext, TheWorkflow));
                    }
                }
            }
            else
            {
                WorkflowContextIndex theIndex;
                // TryFindIndex gives three positions. For example, Index1 = 2, Index2 = 0 and
                // Index3 = 1 pick the third category, its first layout and that layout's second
                // history. An empty array or a context that isn't found keeps the first-category
                // default.
                if (selectedContexts.Length != 0 && TheWorkflow.TryFindIndex(selectedContexts[0], out theIndex))
                {
                    // Setting the category resets the layout and history to their defaults, so the
                    // layout and history are assigned after it and override them.
                    this.SelectedLayoutCategory = TheWorkflow.LayoutCategories[theIndex.Index1];
                    this.SelectedLayout = this.SelectedLayoutCategory.Layouts[theIndex.Index2];
                    this.SelectedHistory = this.SelectedLayout.History[theIndex.Index3] as DataHistory;
                    this.SetDataSourceText();
                }
            }
        }

        //Sets DataSourceText based on the current DataHistory
        private void SetDataSourceText()
        {
            WorkflowContextIndex index;
            // The result of TryFindIndex isn't checked; whatever index it leaves is written as the
            // path text.
            this.TheWorkflow.TryFindIndex(this.SelectedHistory.calContext, out index);
            this.DataSourcePathTB.Text = index.ToString();
        }

        //OK if OK was clicked
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // For a modal window, setting DialogResult makes the base ShowDialog return true,
            // which ShowDialog below then converts.
            this.DialogResult = true;
            this.Close();
        }

        //Cancel if cancel or X was clicked
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private LayoutCategory _SelectedLayoutCategory;
        public LayoutCategory SelectedLayoutCategory
        {
            get
            {
                return this._SelectedLayoutCategory;
            }
            set
            {
                // The equality check keeps a repeated assignment from running the layout and
                // history updates again and from raising a change notice.
                if (this._SelectedLayoutCategory != value)
                {
                    this._SelectedLayoutCategory = value;
                    // A category keeps its own SelectedLayout. When it has none, the first layout
                    // is used, so the category needs at least one layout.
                    if (this._SelectedLayoutCategory.SelectedLayout != null)
                        this.SelectedLayout = this._SelectedLayoutCategory.SelectedLayout;
                    else
                        this.SelectedLayout = this._SelectedLayoutCategory.Layouts[0];

                    // This runs after the nested layout and history updates, so the text shows the
                    // final history.
                    this.SetDataSourceText();
                    this.OnPropertyChanged("SelectedLayoutCategory");
                }
            }
        }

        private Layout _SelectedLayout;
        public Layout SelectedLayout
        {
            get
            {
                return this._SelectedLayout;
            }
            set
            {
                if (this._SelectedLayout != value)
                {
                    this._SelectedLayout = value;
                    // Every layout change resets the history to the layout's first entry, even if
                    // another history was picked before.
                    this.SelectedHistory = this._SelectedLayout.History[0] as DataHistory;

                    this.OnPropertyChanged("SelectedLayout");
                }
            }
        }

        private DataHistory _SelectedHistory;
        public DataHistory SelectedHistory
        {
            get
            {
                return this._SelectedHistory;
            }
            set
            {
                if (this._SelectedHistory != value)
                {
                    this._SelectedHistory = value;
                    this.SetDataSourceText();

                    this.OnPropertyChanged("SelectedHistory");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the list entry it belongs to. Clicks that don't
            // come from a Button are ignored, and removing an entry that isn't in the list changes
            // nothing.
            Button button = e.OriginalSource as Button;
            if(button != null)
            {
                ContextWithLocation context = button.DataContext as ContextWithLocation;
                this.SelectedContexts.Remove(context);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Each click adds a new entry for the current history, so the same source can appear
            // in the list more than once.
            if(this.SelectedHistory != null)
            {
                this.SelectedContexts.Add(new ContextWithLocation(this.SelectedHistory.calContext as CalContext, this.TheWorkflow));
            }
        }

        /// <summary>
        /// This hides Window.ShowDialog with new, so only calls made through a SourceSelector
        /// reference get the converted result; calls made through a Window reference still return a
        /// bool?.
        /// </summary>
        public new System.Windows.Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }
    }
}
