/*
 * Backs the preferences panel. The control is its own DataContext and exposes the app context,
 * options and chart choices to XAML bindings. It handles panel navigation, file browsing, ambient
 * offset reads, help and design mode. UpdateIlluminate recomputes the illuminant white point
 * (illum_x, illum_y) when the illuminant, the app context, the selected CMF or the illuminant
 * combo box changes, using the CMF from app settings, or the CIE 1931 observer when no context is
 * set. Each ambient read runs a meter command on its own temporary grayscale IO context, which the
 * command's callback disposes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cal.CalIO;
using CalMAN_Workflow;
using System.Printing;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for UI_Prefrences.xaml
    /// </summary>
    public partial class UI_Prefrences
        : UserControl
            , INotifyPropertyChanged
            , IConfingPanel
    {
        #region Events

        /// <summary>
        /// PanelMode, illum_x, illum_y, CurrentIlluminate and ConfigManager are plain CLR
        /// properties, so they notify bindings through this event rather than the dependency
        /// property system.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            PropertyChangedEventHandler eh = PropertyChanged;

            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Copy of MainAppContext made by UpdateIlluminate; the design mode checkbox does nothing
        /// until an update has run with a context set.
        /// </summary>
        CalAppContext appContext = null;
        PreferencesPanelModes _PanelMode = PreferencesPanelModes.WorkFlow;
        private double _illum_x;
        private double _illum_y;
        /// <summary>
        /// Static and shared by every instance; the constructor assigns this array directly as the
        /// delta E selector's ItemsSource.
        /// </summary>
        private static readonly ChartSubType[] _AvailableDeltaEChartSubTypes =
        {
            ChartSubType.DeltaE00,
            ChartSubType.DeltaE76,
            ChartSubType.DeltaECMCUV,
            ChartSubType.DeltaECMCdc,
            ChartSubType.DeltaEITPUV,
            ChartSubType.LabScale,
            ChartSubType.RGBScale,
            ChartSubType.DeltaERGBScale,
            ChartSubType.DeltaEDuv,
            ChartSubType.DeltaER,
            ChartSubType.ErrorAxisRGBYCMYScale,
        };
        public ChartSubType[] AvailableDeltaEChartSubTypes
        {
            get
            {
                return _AvailableDeltaEChartSubTypes;
            }
        }

        /// <summary>
        /// With this default, the constructor's first update computes the D65 white point under the
        /// CIE 1931 observer, because MainAppContext is still null then.
        /// </summary>
        IlluminatTypes _CurrentIlluminate = IlluminatTypes.D65;

        public static readonly DependencyProperty MainAppContextProperty =
            DependencyProperty.Register("MainAppContext", typeof(CalAppContext),
                typeof(UI_Prefrences), new PropertyMetadata(MainAppContextChanged));

        /// <summary>
        /// A change here only triggers a recompute; UpdateIlluminate takes the CMF from the app
        /// settings, not from this property.
        /// </summary>
        public static readonly DependencyProperty SelectedCMFProperty =
            DependencyProperty.Register("SelectedCMF", typeof(ColorMatchingFunction),
                typeof(UI_Prefrences), new PropertyMetadata(CMF_Changed));

        /// <summary>
        /// No change callback; the value arrives through the long-path binding set in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty OptionsProperty =
            DependencyProperty.Register("Options", typeof(IOptions), typeof(UI_Prefrences));

        public UI_Prefrences()
        {
            this.InitializeComponent();

            this.LumaUnitsSelector.ItemsSource = Enum.GetValues(typeof(LumaUnits));

            var stimUnitsArray = Enum.GetValues(typeof(StimulusUnits));

            var stimUnitsList = new List<StimulusUnits>();

            foreach (var item in stimUnitsArray)
            {
                stimUnitsList.Add((StimulusUnits)item);
            }
            // These two units are not offered; Remove returns false without error if a value is
            // absent.
            stimUnitsList.Remove(StimulusUnits.ProPhoto);
            stimUnitsList.Remove(StimulusUnits.N_A_IRE);
            this.StimulusUnitsSelector.ItemsSource = stimUnitsList;

            // Self as DataContext lets the XAML bind straight to this control's own properties,
            // such as PanelMode and illum_x.
            this.DataContext = this;

            // The path is re-evaluated whenever MainAppContext or any notifying link along it
            // changes; while a link is null, Options takes the property default, null.
            this.SetBinding(UI_Prefrences.OptionsProperty, new Binding("MainAppContext.CurrentWorkflow.SelectedCategory.SelectedLayout.ColorspaceOptionsProp.Options")
            {
                Source = this,
            });

            this.ChartDeltaESubTypeSelector.ItemsSource = AvailableDeltaEChartSubTypes;
            this.UpdateIlluminate();
        }

        public CalAppContext MainAppContext
        {
            get
            {
                return (CalAppContext)GetValue(UI_Prefrences.MainAppContextProperty);
            }
            set
            {
                SetValue(UI_Prefrences.MainAppContextProperty, value);
            }
        }

        public ColorMatchingFunction SelectedCMF
        {
            get { return (ColorMatchingFunction)GetValue(SelectedCMFProperty); }
            set { SetValue(SelectedCMFProperty, value); }
        }

        /// <summary>
        /// ConfigManager is re-announced, because that property reads through MainAppContext and
        /// has no storage of its own; the illuminant follows the context's observer.
        /// </summary>
        static void MainAppContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var PrefControl = sender as UI_Prefrences;
            if (PrefControl != null)
            {
                PrefControl.OnPropertyChanged("ConfigManager");
                PrefControl.UpdateIlluminate();
            }
        }

        static void CMF_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var PrefControl = sender as UI_Prefrences;
            if (PrefControl != null)
            {
                PrefControl.UpdateIlluminate();
            }
        }

        /// <summary>
        /// Pass-through with no backing field that returns null while no context is set.
        /// </summary>
        public ConfigurationManager ConfigManager
        {
            get
            {
                if (MainAppContext != null)
                    return MainAppContext.ConfigManager;
                return null;
            }
        }

        public IOptions Options
        {
            get
            {
                return (IOptions)GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        public PreferencesPanelModes PanelMode
        {
            get
            {
                return _PanelMode;
            }
            set
            {
                // Assigning the current mode raises nothing; a real change notifies the bindings
                // that switch the visible section, and ShowHelp reads the new mode.
                if (value != _PanelMode)
                {
                    _PanelMode = value;
                    OnPropertyChanged("PanelMode");
                }
            }
        }

        void WorkflowBrowse(object sender, RoutedEventArgs e)
        {
            if (MainAppContext != null)
            {
                string newWorkflow;
                // Only a confirmed prompt stores the chosen path; cancelling leaves the setting
                // unchanged.
                if (MainAppContext.WFLoadSave.PromptLoadWorkflowFileName(out newWorkflow))
                {
                    MainAppContext.CurrentAppSettings.UI_Preferences.SpecificWorkflowPath = newWorkflow;
                }
            }
        }

        void ReportBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            if (MainAppContext != null)
            {
                string workflowName;
                // As in WorkflowBrowse, only a confirmed prompt updates SpecificReportPath.
                if (MainAppContext.WFLoadSave.PromptLoadReportFileName(out workflowName))
                {
                    MainAppContext.CurrentAppSettings.UI_Preferences.SpecificReportPath = workflowName;
                }
            }
        }

        void WorkflowBasic_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PanelMode = PreferencesPanelModes.WorkFlow;
        }

        void WorkflowAdvanced_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PanelMode = PreferencesPanelModes.Advanced;
        }

        void AppColor_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PanelMode = PreferencesPanelModes.AppColor;
        }

        void AppPrefs_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PanelMode = PreferencesPanelModes.AppPreferences;
        }

        void OpenGamutEditor(object sender, RoutedEventArgs e)
        {
            // Only a Window1VM can open the gamut editor; with any other context type, this
            // handler does nothing.
            var cm5Context = MainAppContext as Window1VM;
            if (cm5Context != null)
            {
                cm5Context.ShowGamutTargetEditor();
            }
        }

        void Read_Y_Offset(object sender, RoutedEventArgs e)
        {
            ReadOffset(true);
        }

        void Read_XYZ_Offset(object sender, RoutedEventArgs e)
        {
            ReadOffset(false);
        }

        /// <summary>
        /// isY_Only chooses between the Y-only and XYZ ambient dark adaptation reads; without a
        /// context, nothing is queued.
        /// </summary>
        void ReadOffset(bool isY_Only)
        {
            if (MainAppContext != null)
            {
                var commandType = isY_Only ? MeterCommandTypes.ReadAmbientDarkAdaptationY : MeterCommandTypes.ReadAmbientDarkAdaptationXYZ;
                // Get a pure grayscale IO context to run the ambient meter measurement in. It may have previously pointed
                // at a different pattern where we don't want to take our measurement from.
                var ioContext = MainAppContext.CurrentWorkflow.ColorspaceOptions.GetChildOptions(
                                                        "UI Ambient Read", new[] { BaseOptions.SelectedGrayscaleLevelsProp },
                                                        new[] { BaseOptions.SelectedGrayscaleLevelsProp });
                // A new IO context is created for each read and disposed by the completion
                // callback below, so each click owns its own context.
                var grayscaleIoContext = MainAppContext.TheContextManager.GetNewContext((IOptions)ioContext);
                // Picks the first grayscale level set whose mask includes the black level, so the
                // meter reads black; if none matches, the selection inherited from the child
                // options stays.
                var forceBlackLevels = grayscaleIoContext.Options.AvailableGrayscaleLevels.FirstOrDefault(
                    level => level.PatternMask[grayscaleIoContext.Options.BlackLevel]);
                if (forceBlackLevels != null)
                {
                    grayscaleIoContext.Options.SelectedGrayscaleLevels = forceBlackLevels;
                }
                // The lambda given to the command is the only place the temporary context is
                // disposed.
                var command = new ContextIOCommand(
                    new MeterCommand(RunType.Measure, commandType), grayscaleIoContext,
                    (a) =>
                    {
                        grayscaleIoContext.Dispose();
                    }, null);

                // This is the same IO manager queue that the specialty pattern control enqueues
                // on.
                IOManager.Instance.EnqueueSyncCommand(command);
            }
        }

        public double illum_x
        {
            get
            {
                return _illum_x;
            }
            set
            {
                // Only a real change notifies, so recomputing an identical white point raises no
                // event.
                if (value != _illum_x)
                {
                    _illum_x = value;
                    OnPropertyChanged("illum_x");
                }
            }
        }

        public double illum_y
        {
            get
            {
                return _illum_y;
            }
            set
            {
                if (value != _illum_y)
                {
                    _illum_y = value;
                    OnPropertyChanged("illum_y");
                }
            }
        }

        public IlluminatTypes CurrentIlluminate
        {
            get
            {
                return _CurrentIlluminate;
            }
            set
            {
                // A new illuminant is announced first and then illum_x and illum_y are recomputed,
                // so bindings see both changes.
                if (value != _CurrentIlluminate)
                {
                    _CurrentIlluminate = value;
                    OnPropertyChanged("CurrentIlluminate");
                    this.UpdateIlluminate();
                }
            }
        }

        /// <summary>
        /// Looks up the illuminant and the formula for the chosen CMF, then publishes the two
        /// values from Formulas.Illuminant_To_xy as illum_x and illum_y.
        /// </summary>
        void UpdateIlluminate()
        {
            var newIlluminant = Illuminants.GetIlluminant(this.CurrentIlluminate);

            var newCMF = ColorMatchingFunction.CIE1931StdObserver;

            if (MainAppContext != null)
            {
                newCMF = MainAppContext.CurrentAppSettings.UI_Preferences.UI_OptionsSource.SPD_ConversionMode;

                // The field keeps the last non-null context, because a null MainAppContext skips
                // this assignment.
                appContext = MainAppContext;
            }

            var formula = Formulas.GetColorMatchingFunction(newCMF);

            double x, y;

            Formulas.Illuminant_To_xy(formula, newIlluminant, out x, out y);

            this.illum_x = x;
            this.illum_y = y;
        }

        private void ShowHelp(object sender, RoutedEventArgs e)
        {
            // Each of the four panel modes opens its own help topic; any other mode opens nothing.
            switch (PanelMode)
            {
                case PreferencesPanelModes.WorkFlow:
                    CalAppContext.RoboHelp.OpenHelpTopic(HelpTopicType.Preferences_WorkFlow);
                    break;
                case PreferencesPanelModes.Advanced:
                    CalAppContext.RoboHelp.OpenHelpTopic(HelpTopicType.Preferences_Advanced);
                    break;
                case PreferencesPanelModes.AppColor:
                    CalAppContext.RoboHelp.OpenHelpTopic(HelpTopicType.Preferences_AppColor);
                    break;
                case PreferencesPanelModes.AppPreferences:
                    CalAppContext.RoboHelp.OpenHelpTopic(HelpTopicType.AppPreferences);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Recomputes from the current CurrentIlluminate; this handler does not set it.
        /// </summary>
        private void ComboBox_Selected(object sender, RoutedEventArgs e)
        {
            UpdateIlluminate();
        }

        private void CheckBox_DesignMode_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null || appContext == null)
                return;
            // IsChecked is a nullable bool; the indeterminate (null) state counts as design mode
            // off.
            bool isDesignMode = checkBox.IsChecked.HasValue && checkBox.IsChecked.Value;
            appContext.HandleUserRequestedDesignMode(isDesignMode);
            // The IsChecked property on the check box no longer directly binds to the Design Mode 
            // setting, rather it is set indirectly as a result of the above HandleUserRequestedDesignMode 
            // function call.
            var bindingExpression = BindingOperations.GetBindingExpression(checkBox, CheckBox.IsCheckedProperty);
            // UpdateTarget reloads the box from its binding source, so it shows the state that the
            // request left behind, not only the user's click.
            if (bindingExpression != null)
                bindingExpression.UpdateTarget();
        }
    }
}
