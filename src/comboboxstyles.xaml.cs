using CalMAN_Workflow;
using Cal.CalIO;
using System;
using System.Collections.Generic;


namespace CalUI
{
    /// <summary>
    /// Provides a Resource Dictionary that extends the standard Windows Presentation Foundation.
    /// Resource Dictionaries.
    /// </summary>
    public partial class MyResourceDictionary : System.Windows.ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyResourceDictionary" /> class.
        /// </summary>
        public MyResourceDictionary()
        {
            // Loads the XAML that wires ComboBoxOptionStyle's SelectionChanged to
            // ComboBoxOptionSelected; without it the handler never runs.
            InitializeComponent();
        }

        /// <summary>
        /// Processes a change in the currently selected index in a combobox, to update field logic.
        /// </summary>
        /// <param name="sender">The Framework element sending the event.</param>
        /// <param name="e">Event data.</param>
        private void ComboBoxOptionSelected(object sender, EventArgs e)
        {
            System.Windows.FrameworkElement myItem = sender as System.Windows.FrameworkElement;
            if (myItem != null)
            {
                // Combo boxes whose DataContext is not a DataFieldWindow are ignored.
                DataFieldWindow dataFieldWindow = myItem.DataContext as DataFieldWindow;
                if (dataFieldWindow != null)
                {
                        // Only multi-object fields rerun their actions; other field types ignore
                        // selection changes.
                        if (dataFieldWindow.CurrentDataField is BoundMultiObjFieldValue)
                        {
                            CalAppContext context = dataFieldWindow.ContainingWorkflow.MainAppContext;
                            CalContext ioContext = context.CurrentIOContext;
                            // Pre, main and post logic run in this order, all against the same app
                            // and IO context read once above.
                            AppActions.PerformAction(dataFieldWindow.ConditionalActionProperty.PreLogicAction, context, ioContext);
                            AppActions.PerformAction(dataFieldWindow.ConditionalActionProperty.LogicActionString, context, ioContext);
                            AppActions.PerformAction(dataFieldWindow.ConditionalActionProperty.PostLogicAction, context, ioContext);
                        }
                    }
                }
            }
    }
}
