/*
 * Modal window for building a semicolon-separated list of actions of the form Object.Action or
 * Object.Action(args). The constructor removes "Dev" actions when there is no developer license,
 * then selects the first actionable object. Changing the object resets the selected action, and
 * both setters show or hide the file-browse box and the layout picker. Add composes a command from
 * the current selections and appends it to ActionString. Delete and Clear rewrite ActionString,
 * and every change rebuilds CommandList from that text. Callers read ActionStringText after the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ActionCreator.xaml
    /// </summary>
    public partial class ActionCreator : Window, INotifyPropertyChanged, IActionCreator
    {
        /// <summary>List of all action objects.</summary>
        public ActionableObject[] AllActionList { get; private set; }

        /// <summary>
        /// Supplies the license checks, the workflow path and the current workflow's layout
        /// categories used by the layout picker.
        /// </summary>
        private CalAppContext MainAppContext;

        /// <summary>
        /// Prefix removed from browsed file names so the command holds a path relative to the
        /// workflow folder.
        /// </summary>
        protected string workflowpath = null;

        public event PropertyChangedEventHandler PropertyChanged;

        private ActionableObject _SelectedActionableObject;
        private aoAction _SelectedAction;

        /// <summary>
        /// MainAppContext must be assigned before SelectedActionableObject is set, because
        /// selecting a layout action opens the layout picker, which reads the current workflow.
        /// </summary>
        public ActionCreator(CalAppContext wVM, string currentString)
        {
            this.Owner = System.Windows.Application.Current.MainWindow;

            // FilterActions writes FilteredObjectActions onto each shared ActionableObject, so
            // that list is ready before the bindings are created.
            var allActions = ActionableObject.GetActions();

            foreach (ActionableObject aO in allActions)
            {
                FilterActions (wVM, aO);
            }

            AllActionList = allActions;

            InitializeComponent();

            MainAppContext = wVM;
            workflowpath = MainAppContext.WFLoadSave.WorkflowPath;
            ActionString.Text = currentString;
            
            // Assumes at least one actionable object, and that its filtered action list is not
            // empty.
            SelectedActionableObject = AllActionList[0];
            UpdateActionList();

            this.DataContext = this;
        }

        public ActionableObject SelectedActionableObject
        {
            get { return _SelectedActionableObject; }
            
            set 
            {
                // Assigning the object that is already selected does nothing, so the current
                // action is kept.
                if (SelectedActionableObject != value)
                {
                    _SelectedActionableObject = value;
                    OnPropertyChanged("SelectedActionableObject");

                    // Each change of object resets the action to the first allowed one; an empty
                    // filtered array makes this index throw.
                    SelectedAction = SelectedActionableObject.FilteredObjectActions[0];

                    // Runs after the SelectedAction setter has finished, so on a change of object
                    // this visibility choice is the one that remains.
                    DoSelectedActionObjectUpdates();
                }
            }
        }

        // FilteredObjectActions list and SelectedAction.  
        //   Use Filtered to display the list, and SelectedAction to get the current selected action.
        public aoAction SelectedAction
        {
            get { return _SelectedAction; }
            
            set 
            {
                if (_SelectedAction != value)
                {
                    _SelectedAction = value;
                    OnPropertyChanged("SelectedAction");
                    DoActionSelected();
                }
            }
        }

        public string ActionStringText
        {
            get { return ActionString.Text; }
        }
        #region UI Events

        /// <summary>
        /// Works on a copy of AllObjectActions and walks it backwards, so RemoveAt never shifts an
        /// entry that has not been checked yet. For example, with [Dev, A, Dev] and no developer
        /// license, it removes index 2 and then index 0, leaving [A].
        /// </summary>
        private void FilterActions(CalAppContext wVM, ActionableObject action)
        {
            var FilteredObjectActions = new System.Collections.Generic.List<aoAction>(action.AllObjectActions);

            for (int i = FilteredObjectActions.Count - 1; i >= 0; i--)
            {
                if ((FilteredObjectActions[i].Category == "Dev") && !wVM.LicensedFeatures.CurrentPermissions.Features.IsDeveloperLicense)
                {
                    FilteredObjectActions.RemoveAt(i);
                }
            }
            // Replaces the array on the shared ActionableObject itself, which is what the UI lists
            // bind to.
            action.FilteredObjectActions = FilteredObjectActions.ToArray();
        }

        private void DoSelectedActionObjectUpdates()
        {
            //also used for app
            if (SelectedActionableObject.Command == ActionAgents.App.ToString())
            {
                FileNameBrowseBox.Visibility = Visibility.Visible;
            }
            else
            {
                FileNameBrowseBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A null action leaves selected as "", which matches none of the commands below.
        /// </summary>
        private void DoActionSelected()
        {        
            string selected = "";
            
            if (SelectedAction != null)
            {
                 selected = SelectedAction.Command;
            }

            // The layout picker stays visible until Add or Clear hides it.
            if (selected == WorkflowActions.OpenlayoutFile.ToString())
            {
                ShowNamePrompt();
            }

            // File browsing for a workflow action is decided only while the Workflow agent is
            // selected.
            if (SelectedActionableObject.Command == ActionAgents.Workflow.ToString())
            {
                if (selected == WorkflowActions.OpenWorkflowFile.ToString())
                {
                    FileNameBrowseBox.Visibility = Visibility.Visible;
                }
                else
                {
                    FileNameBrowseBox.Visibility = Visibility.Collapsed;
                }
            }
        }
        

        /// <summary>
        /// The first command is stored without a leading separator; after that, each one is joined
        /// with ";".
        /// </summary>
        private void AddCommand(string c)
        {
            if (ActionString.Text == "")
            {
                ActionString.Text = c;
            }
            else
            {
                ActionString.Text = ActionString.Text + ";" + c;
            }

            UpdateActionList();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
			this.DialogResult = false;
			this.Close();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ActionString.Text = "";
            UpdateActionList();

            HideNamePrompt();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            this.AddCommand (this.GetCommand());
            HideNamePrompt();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            //need the row as if it was highlighted
            Button b = (Button)sender;
            // The button's DataContext is the row's string, and IndexOf returns the first equal
            // string, so with duplicate commands the first copy is removed.
            var selectedIndex = this.CommandList.Items.IndexOf(b.DataContext);
            System.Collections.Generic.List<string> cl = (System.Collections.Generic.List<string>)CommandList.ItemsSource;

            cl.RemoveAt(selectedIndex);

            CommandList.ItemsSource = cl;
            ActionString.Text = "";
            // Each command gets a trailing ";". For example, ["A.x","B.y"] becomes "A.x;B.y;", and
            // UpdateActionList drops the empty piece after the final separator.
            foreach (string s in CommandList.Items)
            {
                ActionString.Text = ActionString.Text + s + ";";
            }
            UpdateActionList();
        }

        private void CommandList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the selection at once, so rows never stay highlighted.
            CommandList.SelectedIndex = -1;            
        }

        private void FileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
			var dialog = new Microsoft.Win32.OpenFileDialog();

			//Set the filter
			dialog.Filter = this.GetFileBrowseFilter();

			if (dialog.ShowDialog() == true)
			{
				if (System.IO.File.Exists(dialog.FileName))
				{
                    // Replace removes every occurrence of workflowpath. For example, with
                    // workflowpath "C:\wf\" and file "C:\wf\sub\a.wf", the box gets "sub\a.wf".
                    FileNameBox.Text = dialog.FileName.Replace(this.workflowpath, "");

				}
			}

        }

        /// <summary>
        /// Starts from the document filter and switches to the workflow filter only when the
        /// Workflow agent and OpenWorkflowFile are both selected. Any exception, such as a null
        /// selection, keeps the document filter.
        /// </summary>
        private string GetFileBrowseFilter()
        {
			string filter = "";
            filter = Localizer.LOC("FIND_DOCUMENT_FILTER");

            try
            {
                if ((this.ActionObjects.SelectedItem as ActionableObject).Command == ActionAgents.Workflow.ToString())
                {
                    if (this.FilteredObjectActions.Items.Count > 0 && this.FilteredObjectActions.SelectedItem != null)
                    {
                        if ((this.FilteredObjectActions.SelectedItem as aoAction).Command == WorkflowActions.OpenWorkflowFile.ToString())
                        {
                            filter = Localizer.LOC("FIND_WORKFLOW_FILTER");
                        }
                    }
                }
            }
            catch { }

			return filter;
        }

        private string GetCommand()
        {
            var right = "";
            // With no allowed actions, right stays "" and the command ends in a bare ".".
            if (this.FilteredObjectActions.Items.Count > 0)
            {
                right = (this.FilteredObjectActions.SelectedItem as aoAction).Command;
            }

            return GetCommand(right);
        }
        
        private string GetCommand(string right)
        {
            // Indexes AllActionList with the ListBox's SelectedIndex, so the list order must match
            // AllActionList.
            var left = AllActionList[this.ActionObjects.SelectedIndex].Command;
            string c = "";

            // For example, left "Workflow", right "OpenWorkflowFile" and box text "a.wf" give
            // "Workflow.OpenWorkflowFile(a.wf)".
            c = left + "." + right;

            if (WorkflowActions.OpenlayoutFile.ToString() == right)
            {
                // The layout arguments are the titles of the selected category and layout,
                // separated by a comma.
                c = c + "(" +
                    (AvailableCategories.SelectedItem as LayoutCategory).TitleProp.Title +
                    "," +
                    (AvailableLayouts.SelectedItem as LayoutReportBase).TitleProp.Title +
                    ")";
            }
            else if (WorkflowActions.OpenWorkflowFile.ToString() == right)
            {
                c = c + "(" + FileNameBox.Text + ")";
            }
            else if (ActionAgents.App.ToString() == left)
            {
                c = c + "(" + FileNameBox.Text + ")";
            }

            return c;
        }

        private void ShowNamePrompt()
        {
            AvailableCategories.ItemsSource = MainAppContext.CurrentWorkflow.LayoutCategories;
            // Assumes the workflow has at least one layout category.
            AvailableLayouts.ItemsSource = MainAppContext.CurrentWorkflow.LayoutCategories[0].Layouts;
            
            AvailableCategories.SelectedIndex = 0;
            AvailableLayouts.SelectedIndex = 0;

            LayoutSelector.Visibility = Visibility.Visible;
        }

        private void HideNamePrompt()
        {
            // Hidden still reserves the picker's layout space, unlike Collapsed.
            LayoutSelector.Visibility = Visibility.Hidden;
        }

        private void UpdateActionList()
        {
            char[] delim = { ';' };
            // RemoveEmptyEntries turns an empty string into an empty list and ignores stray
            // separators.
            CommandList.ItemsSource = new System.Collections.Generic.List<string>(ActionString.Text.Split(delim, StringSplitOptions.RemoveEmptyEntries));
        }

        private void AvailableCategories_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // The selected index maps straight into LayoutCategories, the list this ComboBox is
            // bound to.
            AvailableLayouts.ItemsSource = MainAppContext.CurrentWorkflow.LayoutCategories[AvailableCategories.SelectedIndex].Layouts;
        }

        private void OnPropertyChanged (string propertyName)
        {
            // Copies the handler first, so it cannot turn null between the check and the call.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Opens a CalMAN_DialogBox as a Modal dialog box, using the parent window that calls this function.
        /// It is used to replace Window.ShowDialog.
        /// </summary>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // Util converts the WPF nullable-bool result into a Windows Forms DialogResult.
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }



		#endregion
	}
}
