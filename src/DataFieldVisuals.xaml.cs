/*
 * Hosts the generated control for the DataFieldWindow held in this control's DataContext. It
 * rebuilds that control when the context changes or the window raises UpdateVisualsRequest. Each
 * rebuild removes the previous visual and clears its bindings, then asks
 * DataFieldInnerContentsFacotry for the inner control. It binds tab order and margins, and wraps
 * the control through DataFieldScalingPanelFactory before adding it to LayoutRoot. A flag
 * suppresses update requests during a rebuild, and requests from other threads are marshalled to
 * the dispatcher.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using Cal.CalIO;
using CalMAN_Workflow;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using CalAppPlatform;
using System.Windows.Resources;
using System.Net.Cache;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Windows.Media.Animation;
using System.Windows.Controls.Ribbon;
using Keys = System.Windows.Forms.Keys;
using Binding = System.Windows.Data.Binding;


namespace CalUI
{
    /// <summary>
    /// Interaction logic for DataFieldVisuals.xaml
    /// </summary>
    public partial class DataFieldVisuals : System.Windows.Controls.UserControl
    {
        #region Fields (6) 

        /// <summary>
        /// Holds the visual last added to LayoutRoot, which is removed at the start of the next
        /// rebuild.
        /// </summary>
        private UIElement currentVisual;
        /// <summary>
        /// True only while CreateVisuals runs. Update requests are ignored while it is set, because
        /// building changes properties on the window's ScalingProp.
        /// </summary>
        bool InVisualCreation = false;
        #endregion Fields 

        #region Constructors (1) 

        public DataFieldVisuals()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (3) 

        // Private Methods (3) 
        private void CreateVisuals()
        {
            DataFieldWindow ThisField = this.DataContext as DataFieldWindow;

            try
            {
                if (ThisField != null)
                {
                    if (currentVisual != null)
                    {        
                        LayoutRoot.Children.Remove(currentVisual);
                        // Clearing the bindings detaches the old visual from the window's
                        // properties, so it stops tracking them after removal.
                        System.Windows.Data.BindingOperations.ClearAllBindings( currentVisual);
                    }
                    InVisualCreation = true;
                    FrameworkElement innerContent = DataFieldInnerContentsFacotry.GetInnerContent(ThisField);

                    // TextBlocks are not Controls, so only editable controls take part in tab
                    // order through TabStopProp.
                    if (innerContent is Control)
                    {
                        System.Windows.Data.BindingOperations.SetBinding(innerContent, Control.TabIndexProperty, new Binding("TabIndex") { Source = ThisField.TabStopProp });
                        System.Windows.Data.BindingOperations.SetBinding(innerContent, Control.IsTabStopProperty, new Binding("IsTabStop") { Source = ThisField.TabStopProp });
                    }


                    //control MultiScaleTypeStretchBox which offers callbacks when inner content changes
                    //to be able to synchronize scaling when multiple fields are being worked on
                    FrameworkElement visuals = DataFieldScalingPanelFactory.GetFinalVisuals(ThisField, innerContent);

                    LayoutRoot.Children.Add(visuals);
                    //set margins depending on edit mode
                    if (innerContent is TextBox || innerContent is NumericTextBox)
                    {
                        // Text boxes get their margin from EnableMarginConverter driven by the
                        // window's IsInDesignMode, with 6 as the converter parameter.
                        System.Windows.Data.BindingOperations.SetBinding(
                            visuals, System.Windows.FrameworkElement.MarginProperty,
                            new Binding("IsInDesignMode") { Source = ThisField, Converter = new EnableMarginConverter(), ConverterParameter = 6 });
                    }

                    currentVisual = visuals;







                }

            }

            catch (Exception ex)
            {
                // Build errors are logged rather than rethrown, and an empty Grid that is not in
                // LayoutRoot becomes the tracked visual.
                AppLogger.WriteExceptionMessage(ex);
                currentVisual = new Grid();

            }
            finally
            {
                // The flag is reset in finally so that a failed build does not block later update
                // requests.
                InVisualCreation = false;
            }
        }


        /// <summary>
        /// Moves the UpdateVisualsRequest subscription from the old window to the new one, then
        /// rebuilds. Removing a newly created delegate works because delegate equality compares
        /// target and method.
        /// </summary>
        private void DataFieldUpdated(object sender, DependencyPropertyChangedEventArgs e)
        {
            DataFieldWindow oldField = e.OldValue as DataFieldWindow;

            DataFieldWindow newField = e.NewValue as DataFieldWindow;

            if (oldField != null)
            {
                oldField.UpdateVisualsRequest -= new EventHandler(newField_UpdateVisualsRequest);
            }
            if (newField != null)
            {
                newField.UpdateVisualsRequest += new EventHandler(newField_UpdateVisualsRequest);
            }
            CreateVisuals();
        }

        private void newField_UpdateVisualsRequest(object sender, EventArgs e)
        {
            if (!InVisualCreation)
            {
                // Requests on the UI thread rebuild at once. Others are queued to the dispatcher
                // at DataBind priority and call CreateVisuals later without checking the flag
                // again.
                if (this.Dispatcher.CheckAccess())
                {
                    CreateVisuals();
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() => CreateVisuals()), System.Windows.Threading.DispatcherPriority.DataBind, null);
                }
            }
        }



        #endregion Methods 
    }
}
