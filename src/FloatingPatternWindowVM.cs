/*
 * Supplies the state behind the floating pattern window. Bindings set in the constructor keep
 * CurrentPattern on the source's last pattern and CurrentVirtualLUT on the display response's 3D
 * LUT. Each new pattern runs through UpdateSeletedItem, which maps its MetaCommand to a
 * PatternWindowTypes value and raises a change notification for the view. Two check-box properties
 * carry the expand-levels preference and a fixed calibration flag, and the
 * IPatternControlContainer members read the app context on every access.
 */
using Cal.CalIO;
using CalBinding;
using CalMAN_Workflow;

namespace CalUI
{
    public class FloatingPatternWindowVM: SimpleDependencyObject, IPatternControlContainer
    {

        CalAppContext theAppContext;

        private PatternWindowTypes _PatternWindowType;
        private CheckBoxProperty _ExpandLevelsProp = new CheckBoxProperty(CheckBoxTypes.ExpandLevels);
        private CheckBoxProperty _IsForCalibration = new CheckBoxProperty(CheckBoxTypes.IsForCalibration);

        public FloatingPatternWindowVM(CalAppContext theAppContext)
        {
            this.theAppContext = theAppContext;

            // Expand-levels follows the user's preference setting through a binding, while the
            // calibration flag is simply fixed on.
            _ExpandLevelsProp.SetBinding(CheckBoxProperty.IsRequestedProperty, new Binding("UI_Preferences.ExpandPatterns") { Source = theAppContext.CurrentAppSettings });
            _IsForCalibration.IsRequested = true;
            var bind = new Binding("GlobalHardware.SourceResponse.LastPattern") { Source = theAppContext };
            BindingOperations.SetBinding(this, FloatingPatternWindowVM.CurrentPatternProperty, bind);
            bind = new Binding("CurrentIOContext.DisplayResponse.Pattern3DLUT") { Source = theAppContext };
            BindingOperations.SetBinding(this, FloatingPatternWindowVM.CurrentVirtualLUTProperty, bind);

        }

        public CheckBoxProperty ExpandLevelsProp { get { return _ExpandLevelsProp; } }

        public CheckBoxProperty IsForCalibration { get { return _IsForCalibration; } }

        /// <summary>
        /// Changes to this property, including those arriving through the constructor's binding, go
        /// to UpdateSelectedItemCallback, which hands them to UpdateSeletedItem on the owning
        /// instance.
        /// </summary>
        public static SimpleDependencyProperty CurrentPatternProperty = SimpleDependencyProperty.Register("CurrentPattern", typeof(ISourcePattern), typeof(FloatingPatternWindowVM), 
            new PropertyChangedCallback(UpdateSelectedItemCallback), null, new RGB_SourcePattern() { Is8Bit = true });
        public ISourcePattern CurrentPattern
        {
            get { return (ISourcePattern)this.GetValue(CurrentPatternProperty); }
            set { this.SetValue(CurrentPatternProperty, value); }
        }

        /// <summary>
        /// Kept in step with the current IO context's display response through the constructor's
        /// binding; no callback runs when it changes.
        /// </summary>
        public static SimpleDependencyProperty CurrentVirtualLUTProperty = SimpleDependencyProperty.Register("CurrentVirtualLUT", typeof(PatternAdaptive3D_Spline), typeof(FloatingPatternWindowVM));
        public Cal.CalIO.PatternAdaptive3D_Spline CurrentVirtualLUT
        {
            get { return (Cal.CalIO.PatternAdaptive3D_Spline)this.GetValue(CurrentVirtualLUTProperty); }
            set { this.SetValue(CurrentVirtualLUTProperty, value); }
        }
        private static void UpdateSelectedItemCallback(SimpleDependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FloatingPatternWindowVM).UpdateSeletedItem(e);
        }

        public PatternWindowTypes PatternWindowType
        {
            get { return _PatternWindowType; }
            // The private setter means only UpdateSeletedItem sets the kind. A repeated value
            // raises no notification, so two patterns in a row of the same kind cause no view
            // change.
            private set
            {
                if (value != _PatternWindowType)
                {
                    _PatternWindowType = value;
                    this.OnPropertyChanged("PatternWindowType");
                }
            }
        }
        /// <summary>
        /// Only the new value is used and the previous pattern is not consulted, so the kind
        /// depends on the latest pattern alone.
        /// </summary>
        private void UpdateSeletedItem(DependencyPropertyChangedEventArgs e)
        {
            ISourcePattern val = (e.NewValue as ISourcePattern);
            // With no pattern (no source, or none shown yet) the kind stays as it was.
            if (val == null)
            {
                return;
            }
            // A null MetaCommand matches no case and falls to default. Matching is exact and
            // case-sensitive, so "contrast" would not select Ramp.
            switch (val.MetaCommand)
            {
                case "CONTRAST":
                case "BRIGHTNESS":
                    this.PatternWindowType = PatternWindowTypes.Ramp;
                    break;
                case "GRADIENT":
                    this.PatternWindowType = PatternWindowTypes.Gradient;
                    break;
                case "COLOR":
                case "TINT":
                    this.PatternWindowType = PatternWindowTypes.Color;
                    break;
                case "BRIGHTNESS_RAMP":
                    this.PatternWindowType = PatternWindowTypes.BrightnessRamp;
                    break;
                case "DV_CHECK":
                    this.PatternWindowType = PatternWindowTypes.DolbyVision;
                    break;

                default:
                    // The type test comes before the substring tests, so an ANSI_Pattern stays
                    // ANSI even if its MetaCommand contains X_USER or CCRA_. Otherwise, for
                    // example, "CCRA_xyz" gives ColorCheckerRelativeAnalysis, and a pattern with a
                    // null MetaCommand gives SingleColor.
                    if (val is ANSI_Pattern)
                    {
                        this.PatternWindowType = PatternWindowTypes.ANSI;
                    }
                    else if (val.MetaCommand != null && val.MetaCommand.Contains("X_USER"))
                    {
                        this.PatternWindowType = PatternWindowTypes.DolbyVision;
                    }
                    else if (val.MetaCommand != null && val.MetaCommand.Contains("CCRA_"))
                    {
                        this.PatternWindowType = PatternWindowTypes.ColorCheckerRelativeAnalysis;
                    }
                    else
                    {
                        this.PatternWindowType = PatternWindowTypes.SingleColor;
                    }

                    break;
            }

        }


        #region PatternControlContainer Members

        /// <summary>
        /// These members read the live context each time, so they reflect the current IO context
        /// and source settings; without a source there is no ICC and no HDR signalling.
        /// </summary>
        public IOptions GamutOptions
        {
            get { return theAppContext.CurrentIOContext.Options; }
        }

        public bool UseICC
        {
            get { return theAppContext.GlobalHardware.SourceResponse != null && theAppContext.GlobalHardware.SourceResponse.ICC_PatternsEnabled; }
        }

        public HDRMetadataModes MetadataMode
        {
            get { return theAppContext.GlobalHardware.SourceResponse == null ? HDRMetadataModes.None : theAppContext.GlobalHardware.SourceResponse.HDRMetaDataMode; }
        }

        #endregion
    }
}
