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
