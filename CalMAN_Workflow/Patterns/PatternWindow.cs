/*
 * Shows the source's last pattern with the display's pattern 3-D LUT. Both values come from
 * bindings that start at this window and go through WorkflowParent. Each change of CurrentPattern
 * recomputes PatternWindowType through KindOf, so the control kind follows the pattern. UseICC,
 * MetadataMode and GamutOptions are read through the same parent's app context, with fallbacks
 * when there is none. The two checkboxes are added to the property panel after the base class's
 * properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A pattern window on a layout: it shows the pattern the source showed last, with the
    /// display's pattern LUT, levels expanded or not as its options say.
    /// </summary>
    public class PatternWindow : ChildWindow, IPatternControlContainer
    {
        /// <summary>
        /// The change callback passes the old kind to KindOf, so a null new pattern leaves
        /// PatternWindowType as it was.
        /// </summary>
        public static readonly SimpleDependencyProperty CurrentPatternProperty = SimpleDependencyProperty.Register("CurrentPattern", typeof(ISourcePattern), typeof(PatternWindow),
            (d, e) => ((PatternWindow)d).PatternWindowType = KindOf(e.NewValue as ISourcePattern, ((PatternWindow)d).PatternWindowType));
        public static readonly SimpleDependencyProperty CurrentVirtualLUTProperty = SimpleDependencyProperty.Register("CurrentVirtualLUT", typeof(PatternAdaptive3D_Spline), typeof(PatternWindow));
        public static readonly SimpleDependencyProperty PatternWindowTypeProperty = SimpleDependencyProperty.Register("PatternWindowType", typeof(PatternWindowTypes), typeof(PatternWindow));

        /// <summary>
        /// Getters of both checkbox properties never return null, because their setters replace a
        /// null value with a new property.
        /// </summary>
        private CheckBoxProperty expandLevels = new CheckBoxProperty(CheckBoxTypes.ExpandLevels);
        private CheckBoxProperty isForCalibration = new CheckBoxProperty(CheckBoxTypes.IsForCalibration) { IsRequested = true };

        public PatternWindow() : base(ChildWindowTypes.PatternWindow)
        {
            // CurrentPattern and CurrentVirtualLUT have no setters, so these two bindings are the
            // only way their values get set.
            SetBinding(CurrentPatternProperty, new SimpleDependencyObject.Binding("WorkflowParent.MainAppContext.GlobalHardware.SourceResponse.LastPattern") { Source = this });
            SetBinding(CurrentVirtualLUTProperty, new SimpleDependencyObject.Binding("WorkflowParent.MainAppContext.CurrentIOContext.DisplayResponse.Pattern3DLUT") { Source = this });
        }

        public CheckBoxProperty ExpandLevelsProp
        {
            get { return expandLevels; }
            set { expandLevels = value ?? new CheckBoxProperty(CheckBoxTypes.ExpandLevels); }
        }

        public CheckBoxProperty IsForCalibration
        {
            get { return isForCalibration; }
            set { isForCalibration = value ?? new CheckBoxProperty(CheckBoxTypes.IsForCalibration); }
        }

        public ISourcePattern CurrentPattern
        {
            get { return (ISourcePattern)GetValue(CurrentPatternProperty); }
        }

        public PatternAdaptive3D_Spline CurrentVirtualLUT
        {
            get { return (PatternAdaptive3D_Spline)GetValue(CurrentVirtualLUTProperty); }
        }

        /// <summary>
        /// Derived from CurrentPattern and never serialized; only the CurrentPattern change
        /// callback calls the private setter.
        /// </summary>
        [XmlIgnore]
        public PatternWindowTypes PatternWindowType
        {
            get { return (PatternWindowTypes)GetValue(PatternWindowTypeProperty); }
            private set { SetValue(PatternWindowTypeProperty, value); }
        }

        public bool UseICC
        {
            // False when there is no parent, app context or source.
            get { return Source != null && Source.ICC_PatternsEnabled; }
        }

        public HDRMetadataModes MetadataMode
        {
            // With no source, no HDR metadata is signalled.
            get { return Source == null ? HDRMetadataModes.None : Source.HDRMetaDataMode; }
        }

        public IOptions GamutOptions
        {
            // Null when the window has no parent context.
            get { return MainAppContext == null ? null : MainAppContext.CurrentIOContext.Options; }
        }

        private SourceHardwareResponse Source
        {
            get { return MainAppContext == null ? null : MainAppContext.GlobalHardware.SourceResponse; }
        }

        private CalAppContext MainAppContext
        {
            get { return WorkflowParent == null ? null : WorkflowParent.MainAppContext; }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            foreach (PropertiesControlVM property in base.GetProperties())
                yield return property;
            // The checkbox container always comes after the base class's properties.
            yield return new CheckBoxPropertyContainer(ExpandLevelsProp, IsForCalibration);
        }

        /// <summary>
        /// The control kind that draws a pattern: by its meta command, else ANSI for an ANSI
        /// pattern, else one colour; no pattern keeps the current kind.
        /// </summary>
        private static PatternWindowTypes KindOf(ISourcePattern pattern, PatternWindowTypes current)
        {
            // Returning current rather than a default keeps the last drawn kind when the source
            // reports no pattern.
            if (pattern == null)
                return current;
            // A null meta command is treated as empty, so it falls through to the ANSI check and
            // then to SingleColor.
            string meta = pattern.MetaCommand ?? "";
            // The matches are exact and case-sensitive: "brightness" matches no case and falls
            // through to SingleColor.
            switch (meta)
            {
                case "CONTRAST":
                case "BRIGHTNESS":
                    return PatternWindowTypes.Ramp;
                case "GRADIENT":
                    return PatternWindowTypes.Gradient;
                case "COLOR":
                case "TINT":
                    return PatternWindowTypes.Color;
                case "BRIGHTNESS_RAMP":
                    return PatternWindowTypes.BrightnessRamp;
                case "DV_CHECK":
                    return PatternWindowTypes.DolbyVision;
            }
            // Checked only after the switch, so an ANSI pattern whose meta command is, say,
            // "GRADIENT" gets Gradient.
            if (pattern is ANSI_Pattern)
                return PatternWindowTypes.ANSI;
            if (meta.Contains("X_USER"))
                return PatternWindowTypes.DolbyVision;
            // Substring test: "CCRA_5" matches no case, is not ANSI and has no "X_USER", so it
            // gives ColorCheckerRelativeAnalysis.
            return meta.Contains("CCRA_") ? PatternWindowTypes.ColorCheckerRelativeAnalysis : PatternWindowTypes.SingleColor;
        }
    }
}
