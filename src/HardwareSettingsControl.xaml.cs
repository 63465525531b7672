/*
 * Shows one settings panel at a time, chosen by the SelectedSubType of a HardwareSettingsWindow
 * data context. When the data context changes, the control moves its PropertyChanged handler to
 * the new window's SubTypeProps and refreshes. Each refresh collapses the current panel and shows
 * the one for the subtype. That panel is built on first use with the window's childContextForVMS
 * and added to LayoutRoot collapsed. Built panels are kept and reused when the user switches back,
 * and Dispose disposes each one that exists.
 */
using CalMAN_Workflow;
using System;
using System.Windows;
using System.Windows.Controls;
using CalBinding;
using System.ComponentModel;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for HardwareSettingsControl.xaml
    /// </summary>
    public partial class HardwareSettingsControl : UserControl, IDisposable
    {
        public HardwareSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each panel stays null until its subtype is first selected and is then created only once.
        /// </summary>
        MeterSettings meterSettingsObj;
        SourceSettings sourceSettingsObj;
        DisplaySettings displaySettingsObj;
        DarkCal meterInitSettingObj;

        /// <summary>
        /// The panel last made current; null until a known subtype has been shown.
        /// </summary>
        UserControl currentSettings;


        private CalMAN_Workflow.HardwareSettingsWindow _childWindow;

        /// <summary>
        /// The setter unsubscribes from the old window before subscribing to the new one, and
        /// ignores an unchanged value, so no window's event is handled twice.
        /// </summary>
        private CalMAN_Workflow.HardwareSettingsWindow childWindow
        {
            get
            {
                return _childWindow;
            }
            set
            {
                if (_childWindow != value)
                {
                    if (_childWindow != null)
                    {
                        _childWindow.SubTypeProps.PropertyChanged -= SubTypeProps_PropertyChanged;
                    }
                    _childWindow = value;
                    if (_childWindow != null)
                    {
                        _childWindow.SubTypeProps.PropertyChanged += SubTypeProps_PropertyChanged;
                    }
                }
            }
        }

        void SubTypeProps_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSubType")
            {
                UpdateCurrentSettingsControl();
            }
        }

        /// <summary>
        /// A subtype that matches no case, or a null childWindow, leaves every panel collapsed
        /// while currentSettings still refers to the hidden one.
        /// </summary>
        private void UpdateCurrentSettingsControl()
        {
            // Hide the current settings control
            if (currentSettings != null)
                currentSettings.Visibility = Visibility.Collapsed;

            if (childWindow != null)
            {
                // Example: the first Colorimeter selection creates the meter panel and shows it.
                // Switching to SignalGenerator collapses the meter panel, and switching back shows
                // the same instance again without creating a new one.
                switch (childWindow.SubTypeProps.SelectedSubType)
                {
                    case Cal.CalIO.ChartSubType.Colorimeter:
                        if (meterSettingsObj == null)
                        {
                            CreateMeterSettings(childWindow.childContextForVMS);
                        }
                        SetCurrentSettings(meterSettingsObj, true);
                        break;
                    case Cal.CalIO.ChartSubType.SignalGenerator:
                        if (sourceSettingsObj == null)
                        {
                            CreateSourceSettings(childWindow.childContextForVMS);
                        }
                        SetCurrentSettings(sourceSettingsObj, true);
                        break;
                    case Cal.CalIO.ChartSubType.SignalAnalyzer:
                        if (displaySettingsObj == null)
                        {
                            CreateDisplaySettings(childWindow.childContextForVMS);
                        }
                        SetCurrentSettings(displaySettingsObj, true);
                        break;
                    // LightControl is served by the DarkCal panel.
                    case Cal.CalIO.ChartSubType.LightControl:
                        if (meterInitSettingObj == null)
                        {
                            CreateMeterInitSettings(childWindow.childContextForVMS);
                        }
                        SetCurrentSettings(meterInitSettingObj, true);
                        break;
                    default:
                        break;
                }
                
            }
        }

        /// <summary>
        /// All four Create methods set the Source context scope, start collapsed with a margin of
        /// 5, and append to LayoutRoot, so only the visibility change makes a panel appear.
        /// </summary>
        private void CreateMeterInitSettings(CalMAN_Workflow.ChildWindowBaseVM childContext)
        {
            meterInitSettingObj = new DarkCal(childContext);
            meterInitSettingObj.contextscope = CalMAN_Workflow.ContextScopes.Source;
            meterInitSettingObj.Visibility = Visibility.Collapsed;
            meterInitSettingObj.Margin = new Thickness(5);

            LayoutRoot.Children.Add(meterInitSettingObj);
        }

        private void CreateDisplaySettings(CalMAN_Workflow.ChildWindowBaseVM childContext)
        {
            displaySettingsObj = new DisplaySettings(childContext);
            displaySettingsObj.contextscope = CalMAN_Workflow.ContextScopes.Source;
            displaySettingsObj.Visibility = Visibility.Collapsed;
            displaySettingsObj.Margin = new Thickness(5);

            LayoutRoot.Children.Add(displaySettingsObj);
        }

        private void CreateSourceSettings(CalMAN_Workflow.ChildWindowBaseVM childContext)
        {
            sourceSettingsObj = new SourceSettings(childContext);
            sourceSettingsObj.contextscope = CalMAN_Workflow.ContextScopes.Source;
            sourceSettingsObj.Visibility = Visibility.Collapsed;
            sourceSettingsObj.Margin = new Thickness(5);

            LayoutRoot.Children.Add(sourceSettingsObj);
        }

        private void CreateMeterSettings(CalMAN_Workflow.ChildWindowBaseVM childContext)
        {
            meterSettingsObj = new MeterSettings(childContext);
            meterSettingsObj.Margin = new Thickness(5);
            meterSettingsObj.contextscope = CalMAN_Workflow.ContextScopes.Source;
            meterSettingsObj.Visibility = Visibility.Collapsed;
            LayoutRoot.Children.Add(meterSettingsObj);
        }

        /// <summary>
        /// With LicenseVal false, the control still becomes current but stays collapsed; every call
        /// here passes true.
        /// </summary>
        private void SetCurrentSettings(UserControl newSelectedControl, bool LicenseVal)
        {
            if (LicenseVal == true)
                newSelectedControl.Visibility = Visibility.Visible;

            currentSettings = newSelectedControl;
        }

        /// <summary>
        /// A data context that is not a HardwareSettingsWindow becomes null, which unsubscribes
        /// from the previous window and hides the current panel.
        /// </summary>
        private void UpdateDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
            childWindow = (e.NewValue as HardwareSettingsWindow);
            UpdateCurrentSettingsControl();
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Panels are disposed only when disposing is true, and only those that were created.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (meterSettingsObj != null)
                    {
                        meterSettingsObj.Dispose();
                    }
                    if (sourceSettingsObj != null)
                    {
                        sourceSettingsObj.Dispose();
                    }
                    if (displaySettingsObj != null)
                    {
                        displaySettingsObj.Dispose();
                    }
                    if (meterInitSettingObj != null)
                    {
                        meterInitSettingObj.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~HardwareSettingsControl()
        {
            Dispose(false);
        }
        #endregion
    }
}
