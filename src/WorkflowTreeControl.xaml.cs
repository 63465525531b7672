/*
 * Shows a workflow's layout categories as a WPF tree and turns context-menu and mouse actions into
 * edits of that workflow. Setting CurrentSelectedWorkflow rebinds the tree to its
 * LayoutCategories, expands them and reselects the workflow's remembered layout. Setting
 * CurrentSelectedLayout pushes an outside selection into the tree. Two selection records are kept:
 * the tree's SelectedItem, which delete, copy and paste use, and the tree's Tag, which the
 * Selected and mouse-down handlers fill and which move, rename and clear-data read. Copy and paste
 * go through CurrentAppContext.WorkflowCopyItem, and most handlers return early when
 * CurrentAppContext is null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using CalMAN_Workflow;
using System.Windows.Markup;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for WorkflowTreeControl.xaml
    /// </summary>
    public partial class WorkflowTreeControl : UserControl
    {
        /// <summary>
        /// Application context the control works against; the constructor binds DataContext to it,
        /// and the handlers read CurrentWorkflow, WorkflowCopyItem and WFLoadSave from it. No
        /// change callback is registered, so setting it does not by itself rebuild or expand the
        /// tree.
        /// </summary>
        public static readonly DependencyProperty CurrentAppContextProperty =
            DependencyProperty.Register("CurrentAppContext", typeof(CalAppContext), typeof(WorkflowTreeControl));

        /// <summary>
        /// Selected component shown in the tree; every change runs UpdateSelectedItemCallback,
        /// which moves the tree's selection to the new value. Export and Import read it as a
        /// Layout.
        /// </summary>
        public static readonly DependencyProperty CurrentSelectedLayoutProperty =
            DependencyProperty.Register("CurrentSelectedLayout", typeof(WorkflowComponent), typeof(WorkflowTreeControl), new PropertyMetadata(UpdateSelectedItemCallback));

        /// <summary>
        /// Workflow whose categories fill the tree; every change runs UpdateWorkflowCallback, which
        /// replaces the tree's ItemsSource.
        /// </summary>
        public static readonly DependencyProperty CurrentSelectedWorkflowProperty =
            DependencyProperty.Register("CurrentSelectedWorkflow", typeof(Workflow), typeof(WorkflowTreeControl), new PropertyMetadata(UpdateWorkflowCallback));

        /// <summary>
        /// Raised by OnPrintRequested with the control as sender.
        /// </summary>
        public event RoutedEventHandler PrintRequest;


        public WorkflowTreeControl()
        {
            InitializeComponent();

            // Binds DataContext to this control's own CurrentAppContext, so bindings inside the
            // control resolve against the application context and follow it when it is replaced.
            this.SetBinding(DataContextProperty, new Binding { Source = this, Path = new PropertyPath("CurrentAppContext") });

            // Expands and selects only if CurrentAppContext already holds a context with a current
            // workflow; otherwise ExpandAll returns without touching the tree.
            ExpandAll();
        }

        public CalAppContext CurrentAppContext
        {
            get { return (CalAppContext)this.GetValue(CurrentAppContextProperty); }
            set { this.SetValue(CurrentAppContextProperty, value); }
        }

        public WorkflowComponent CurrentSelectedLayout
        {
            get { return (WorkflowComponent)this.GetValue(CurrentSelectedLayoutProperty); }
            set { this.SetValue(CurrentSelectedLayoutProperty, value); }
        }

        /// <summary>
        /// Static callback required by PropertyMetadata; forwards the change to the instance whose
        /// property changed.
        /// </summary>
        static void UpdateSelectedItemCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WorkflowTreeControl).UpdateSeletedItem(e);
        }

        private void UpdateSeletedItem(DependencyPropertyChangedEventArgs e)
        {
            //  Determine whether this functions was called from the Tree.SelectedItem binding
            //    since we don't want to be called from within a binding, we disallow changes
            //    originated from the bound value
            if (e.NewValue != this.WorkflowTree.SelectedItem)
            {
                // A null new value still differs from a non-null tree selection, so clearing the
                // property also reaches TreeViewHelper.SetSelectedItem, with null.
                TreeViewHelper.SetSelectedItem(WorkflowTree, e.NewValue);
            }
        }

        public Workflow CurrentSelectedWorkflow
        {
            get { return (Workflow)this.GetValue(CurrentSelectedWorkflowProperty); }
            set { this.SetValue(CurrentSelectedWorkflowProperty, value); }
        }

        /// <summary>
        /// Static callback required by PropertyMetadata; forwards the change to the instance's
        /// UpdateWorkflow.
        /// </summary>
        static void UpdateWorkflowCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WorkflowTreeControl).UpdateWorkflow(e);
        }

        private void UpdateWorkflow(DependencyPropertyChangedEventArgs e)
        {
            // A null or non-Workflow new value leaves TheWorkflow null, which empties the tree
            // below.
            Workflow TheWorkflow = e.NewValue as Workflow;

            // Clears any binding or local value on ItemsSource before the new source is set.
            this.WorkflowTree.ClearValue(TreeView.ItemsSourceProperty);

            if (TheWorkflow != null)
            {
                this.WorkflowTree.ItemsSource = TheWorkflow.LayoutCategories;
            }
            else
            {
                this.WorkflowTree.ItemsSource = null;
            }

            // ExpandAll works from CurrentAppContext.CurrentWorkflow, not from TheWorkflow, and
            // ends by selecting the first item in the tree.
            ExpandAll();

            if (TheWorkflow != null)
            {
                // Nothing is reselected when the workflow has no SelectedCategory or that category
                // has no SelectedLayout.
                if (TheWorkflow.SelectedCategory != null && TheWorkflow.SelectedCategory.SelectedLayout != null)
                {
                    // Runs after ExpandAll, so the workflow's remembered layout replaces the
                    // first-item selection that ExpandAll just made.
                    TheWorkflow.SelectedCategory.SelectedLayout._Select();
                }
            }
        }

        /// <summary>
        /// Expands every category of the current workflow and then selects the first top-level
        /// item. Does nothing when CurrentWorkflow is not set, and selects nothing when the tree
        /// is empty.
        /// </summary>
        private void ExpandAll()
        {
            // Returns before any dispatcher call, so nothing runs when no context is set.
            if (CurrentAppContext == null)
            {
                return;
            }

          
            // Dispatcher.Invoke runs the block synchronously on the control's UI thread, so
            // expansion and selection are finished before ExpandAll returns.
            this.Dispatcher.Invoke(() =>
            {
                if (CurrentAppContext.CurrentWorkflow == null)
                {
                    return;
                }
                foreach (LayoutCategory Cat in CurrentAppContext.CurrentWorkflow.LayoutCategories)
                {
                    // TreeViewHelper.ExpandItem receives the category object, not its
                    // TreeViewItem.
                    TreeViewHelper.ExpandItem(this.WorkflowTree, Cat);

                }
                if (WorkflowTree.Items.Count > 0)
                {
                    // Items[0] is the first data item of ItemsSource, a category when
                    // UpdateWorkflow has bound the tree to a workflow.
                    TreeViewHelper.SetSelectedItem(this.WorkflowTree, WorkflowTree.Items[0]);
                }
            }
            );

        }

        /// <summary>
        /// Copies the event into a local first, so a handler removed between the null check and the
        /// call cannot cause a null reference.
        /// </summary>
        private void OnPrintRequested(RoutedEventArgs clickArgs)      // Invoke the generic Click EventHandler
        {
            RoutedEventHandler theHandler = PrintRequest;

            if (theHandler != null)
            {
                theHandler(this, clickArgs);
            }
        }

        /// <summary>
        /// Moves the component last recorded in the tree's Tag one place up. A Layout moves within
        /// CurrentSelectedWorkflow.SelectedCategory and a LayoutCategory within the workflow; the
        /// exact GetType comparison means subclasses of either type are ignored.
        /// </summary>
        private void MoveUpLayout_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }
            WorkflowComponent selectedItem = this.WorkflowTree.Tag as WorkflowComponent;

            if (selectedItem != null)
            {
                if (selectedItem.GetType() == typeof(Layout))
                {
                    this.CurrentSelectedWorkflow.SelectedCategory.MoveUp(selectedItem as Layout);
                }
                else if (selectedItem.GetType() == typeof(LayoutCategory))
                {
                    this.CurrentSelectedWorkflow.MoveUp(selectedItem as LayoutCategory);
                }
            }
        }

        /// <summary>
        /// Mirror of MoveUpLayout_Click using MoveDown, with the same Tag source and exact-type
        /// tests.
        /// </summary>
        private void MoveDownLayout_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            WorkflowComponent selectedItem = this.WorkflowTree.Tag as WorkflowComponent;

            if (selectedItem != null)
            {
                if (selectedItem.GetType() == typeof(Layout))
                {
                    this.CurrentSelectedWorkflow.SelectedCategory.MoveDown(selectedItem as Layout);
                }
                else if (selectedItem.GetType() == typeof(LayoutCategory))
                {
                    this.CurrentSelectedWorkflow.MoveDown(selectedItem as LayoutCategory);
                }
            }
        }

        //Event that tracks the selected Layout
        private void WorkflowTree_Selected(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the TreeViewItem whose selection raised the routed event; any
            // other source is ignored.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if(item != null)
            {
                if (item.DataContext is WorkflowComponent)
                {
                    // Records the selection in Tag, where the move, rename and clear-data handlers
                    // read it; TextBlock_MouseDown writes the same Tag on clicks.
                    this.WorkflowTree.Tag = item.DataContext;
                }
            }
        }

        /// <summary>
        /// Adds a category to the app context's current workflow, not to CurrentSelectedWorkflow.
        /// </summary>
        private void NewCategory_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            if (CurrentAppContext.CurrentWorkflow == null)
            {
                return;
            }
            CurrentAppContext.CurrentWorkflow.AddNewLayoutCategory();
        }

        /// <summary>
        /// A new layout goes into the workflow's SelectedCategory, which need not be the category
        /// highlighted in the tree.
        /// </summary>
        private void NewLayout_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            // As in NewCategory_Click, CurrentWorkflow is checked for null before
            // SelectedCategory is read.
            if (CurrentAppContext.CurrentWorkflow == null || CurrentAppContext.CurrentWorkflow.SelectedCategory == null)
            {
                return;
            }
            CurrentAppContext.CurrentWorkflow.SelectedCategory.AddNewLayout();
        }

        private void DeleteLayout_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            if (CurrentAppContext.CurrentWorkflow == null)
            {
                return;
            }

            // Delete uses the tree's SelectedItem rather than Tag.
            WorkflowComponent selItem = this.WorkflowTree.SelectedItem as WorkflowComponent;

            if (selItem == null)
            {
                return;
            }
            // The is-test also accepts Layout subclasses; a Cancel answer leaves the layout in
            // place, and removal goes through CurrentSelectedWorkflow's SelectedCategory.
            if ( (selItem is Layout) && (CalAppPlatform.UI_IUserInteraction.GetUserResponse(CalAppPlatform.Localizer.LOC("CONFIRM_REMOVE_LAYOUT"),
                                                                               CalAppPlatform.Localizer.LOC("CONFIRM_DELETE"),
                                                                               System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                               System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK) )
            {
                CurrentSelectedWorkflow.SelectedCategory.RemoveLayout(selItem as Layout);
            }

            // Category removal needs an exact type match and its own confirmation; both checks
            // run, but a prompt appears only for an item that passes its type test.
            if ((selItem.GetType() == typeof(LayoutCategory)) && (CalAppPlatform.UI_IUserInteraction.GetUserResponse(CalAppPlatform.Localizer.LOC("CONFIRM_REMOVE_CATEGORY"),
                                                                     CalAppPlatform.Localizer.LOC("CONFIRM_DELETE"),
                                                                     System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                     System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK) )
            {
              
                  CurrentSelectedWorkflow.RemoveLayoutCategory(selItem as LayoutCategory);
            }
        }

        private void RenameLayout_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            // The entry renamed is the one stored in Tag, which may be a category.
            if (CurrentAppContext.CurrentWorkflow == null)
            {
                return;
            }

            // Prompt for new name
            PromptDialog theDialog = new PromptDialog(CalAppPlatform.Localizer.LOC("RENAME_LAYOUT"), CalAppPlatform.Localizer.LOC("RENAME_PROMPT"));
            // The dialog is built before this check but is shown only when Tag holds a component.
            WorkflowComponent selComponent = this.WorkflowTree.Tag as WorkflowComponent;
            if (selComponent != null)
            {
                // Prefills the box with the current title so the user edits it rather than
                // retyping it.
                theDialog.TextBox1.Text = selComponent.TitleProp.Title;
                theDialog.ShowDialog();
                // DialogResult is a nullable bool; the title changes only when it is true, so
                // Cancel or closing the window keeps the old title.
                if (theDialog.DialogResult.HasValue)
                {
                    if (theDialog.DialogResult.Value == true)
                    {
                        selComponent.TitleProp.Title = theDialog.TextBox1.Text;
                    }
                }
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock item = e.OriginalSource as TextBlock;
            if (item != null && item.DataContext is WorkflowComponent)
            {
                // Tag is set on any click on a component's text, even when the select call below
                // is skipped.
                this.WorkflowTree.Tag = item.DataContext;

                WorkflowComponent comp = item.DataContext as WorkflowComponent;
                Workflow wkFlow = comp.ParentWorkflow as Workflow;
                // comp cannot be null here, since DataContext passed the is-check; selection goes
                // ahead only when the component's ParentWorkflow is a Workflow.
                if (comp != null && wkFlow != null)
                {
                    comp._Select();       //This will invoke Selection properly
                }
            }
        }

        private void PropertiesMenuClick(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }
            // Passes a Main child-window request with no payload to the app context.
            CurrentAppContext.MakeChildWindowRequest(null, ChildWindowRequestType.Main);
        }

        private void HelpMenuClick(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }
            // Same request path as PropertiesMenuClick, with the GenericHelp type.
            CurrentAppContext.MakeChildWindowRequest(null, ChildWindowRequestType.GenericHelp);
        }

        private void PasteFromPointer_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            if (CurrentAppContext.CurrentWorkflow == null)
            {
                return;
            }

            // A selection is required even for a category paste, which does not use where the
            // selection is.
            WorkflowComponent selItem = this.WorkflowTree.SelectedItem as WorkflowComponent;

            if (selItem == null)
            {
                return;
            }

            if (CurrentAppContext.WorkflowCopyItem is LayoutCategory)
            {
                // Pastes into the current workflow from the copied category's XML save data rather
                // than passing the object itself.
                CurrentAppContext.CurrentWorkflow.AddNewLayoutCategory((CurrentAppContext.WorkflowCopyItem as LayoutCategory).GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow));
            }

            // The target category is the selected category or the parent of a selected layout or
            // report. For example, with layout L in category C selected and layout X copied,
            // selCat becomes C and C receives X's XML save data.
            if (CurrentAppContext.WorkflowCopyItem is LayoutReportBase)
            {
                LayoutCategory selCat = null;

                if (selItem is LayoutCategory)
                {
                    selCat = selItem as LayoutCategory;
                }

                if (selItem is LayoutReportBase)
                {
                    LayoutReportBase layItem = selItem as LayoutReportBase;
                    selCat = layItem.Parent as LayoutCategory;
                }

                // Only a copied Layout is pasted here; any other LayoutReportBase, or a selection
                // whose parent is not a category, adds nothing.
                if (selCat != null && CurrentAppContext.WorkflowCopyItem is Layout)
                {
                    selCat.AddNewLayout(((CurrentAppContext.WorkflowCopyItem as Layout).GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow)));
                }

            }

            // A copied ReportPage is pasted only when a Report is selected; the three paste
            // branches are independent, so each one tests the same copied item.
            if (CurrentAppContext.WorkflowCopyItem is ReportPage && selItem is Report)
            {
                (selItem as Report).AddNewReportPage((CurrentAppContext.WorkflowCopyItem as ReportPage).GetSaveData(WorkflowSaveRestoreTypes.XML_Workflow));
            }
        }
        
        private void SetCopyPointer_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }

            if (CurrentAppContext.CurrentWorkflow == null)
            {
                return;
            }

            WorkflowComponent workFlowItem = this.WorkflowTree.SelectedItem as WorkflowComponent;

            if (workFlowItem == null)
            {
                return;
            }

            // Stores a reference only; GetSaveData is called at paste time, so edits made to the
            // item after copying show up in what is pasted.
            CurrentAppContext.WorkflowCopyItem = workFlowItem;
            
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Works from CurrentSelectedLayout, not from the tree's selection or Tag, and does
            // nothing unless it holds a Layout.
            Layout theLayout = CurrentSelectedLayout as Layout;

            if (theLayout != null)
            {
                CurrentAppContext.WFLoadSave.SaveLayout(theLayout);
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            Layout theLayout = CurrentSelectedLayout as Layout;

            if (theLayout != null)
            {
                // The imported layout goes into the category that owns the selected layout.
                LayoutCategory theCategory = theLayout.Parent as LayoutCategory;
                if( theCategory != null)
                {
                    CurrentAppContext.WFLoadSave.AddLayout(theCategory);
                }
            }
        }

        private void ClearData_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentAppContext == null)
            {
                return;
            }
            // Reads the component from Tag, as the move handlers do, and asks for confirmation
            // with an empty caption before clearing.
            WorkflowComponent selectedItem = this.WorkflowTree.Tag as WorkflowComponent;

            if (selectedItem != null)
            {
                // Exact type tests: a Layout is cleared through its LayoutReportBase view and a
                // LayoutCategory through its own ClearData; any other component is left alone.
                if (selectedItem.GetType() == typeof(Layout))
                {
                    if (CalAppPlatform.UI_IUserInteraction.GetUserResponse(
                               CalAppPlatform.Localizer.LOC("CONFIRM_LAYOUT_CLEAR"),
                               "",
                               System.Windows.Forms.MessageBoxButtons.OKCancel,
                               System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                    {
                        (selectedItem as LayoutReportBase).ClearData();
                    }
                }
                else if (selectedItem.GetType() == typeof(LayoutCategory))
                {
                    if (CalAppPlatform.UI_IUserInteraction.GetUserResponse(
                              CalAppPlatform.Localizer.LOC("CONFIRM_CATEGORY_CLEAR"),
                              "",
                              System.Windows.Forms.MessageBoxButtons.OKCancel,
                              System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                    {
                        (selectedItem as LayoutCategory).ClearData();
                    }

                }
            }
        }
    }
}
