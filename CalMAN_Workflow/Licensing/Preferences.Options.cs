using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    public partial class Preferences
    {
        private OptionsSource optionsSource = new OptionsSource();

        /// <summary>
        /// The colour options the preferences panel sets for the whole program.
        /// </summary>
        public OptionsSource UI_OptionsSource
        {
            get { return optionsSource; }
            set { optionsSource = value ?? new OptionsSource(); }
        }
    }

    public partial class ColorspaceOptions
    {
        private ChartSubType chartDeltaESubType = ChartSubType.DeltaE00;

        public LumaUnits LumaUnits { get; set; }

        public StimulusUnits StimulusUnits { get; set; }

        public ChartSubType ChartDeltaESubType
        {
            get { return chartDeltaESubType; }
            set { chartDeltaESubType = value; }
        }

        /// <summary>
        /// A copy of these options for a job of their own (named by name), which the job may change
        /// without changing these: of ownOptions, those also in copiedOptions keep these options'
        /// values and the others start at their defaults.
        /// </summary>
        public ColorspaceOptions GetChildOptions(string name, BaseOptions[] ownOptions, BaseOptions[] copiedOptions)
        {
            var serializer = new XmlSerializer(typeof(ColorspaceOptions));
            var text = new StringWriter();
            serializer.Serialize(text, this);
            var child = (ColorspaceOptions)serializer.Deserialize(new StringReader(text.ToString()));
            var defaults = new ColorspaceOptions();
            foreach (BaseOptions option in ownOptions.Except(copiedOptions))
            {
                PropertyInfo property = typeof(ColorspaceOptions).GetProperty(option.ToString().Substring(0, option.ToString().Length - "Prop".Length));
                property.SetValue(child, property.GetValue(defaults));
            }
            AppLogger.LogMessage(LoggingCategory.Developer, "Options made for " + name);
            return child;
        }
    }

    /// <summary>
    /// The options a copy of a workflow's options (GetChildOptions) can hold apart; each is the
    /// name of the option's property followed by "Prop".
    /// </summary>
    public enum BaseOptions
    {
        SelectedGrayscaleLevelsProp
    }

    /// <summary>
    /// Colour options kept with the preferences.
    /// </summary>
    public class OptionsSource : SimpleDependencyObject
    {
        private ColorMatchingFunction spdConversionMode = ColorMatchingFunction.CIE1931StdObserver;

        /// <summary>
        /// The observer spectra are converted to XYZ with.
        /// </summary>
        public ColorMatchingFunction SPD_ConversionMode
        {
            get { return spdConversionMode; }
            set
            {
                if (spdConversionMode != value)
                {
                    spdConversionMode = value;
                    OnPropertyChanged("SPD_ConversionMode");
                }
            }
        }
    }

    /// <summary>
    /// The pages of the preferences panel.
    /// </summary>
    public enum PreferencesPanelModes
    {
        WorkFlow,
        Advanced,
        AppColor,
        AppPreferences
    }

    /// <summary>
    /// Help topics the program opens by itself.
    /// </summary>
    public enum HelpTopicType
    {
        Preferences_WorkFlow,
        Preferences_Advanced,
        Preferences_AppColor,
        AppPreferences
    }

    /// <summary>
    /// A settings panel of the main window.
    /// </summary>
    public interface IConfingPanel
    {
    }
}
