using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Cal.CalIO;

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        CalMAN_Workflow.ILutRetargetWindow NewLutRetargetWindow(CalMAN_Workflow.RetargetLUTSettings settings);
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// The window that retargets a 3D LUT from an AutoCal log.
    /// </summary>
    public partial interface ILutRetargetWindow
    {
        System.Windows.Forms.DialogResult ShowDialog();
    }

    /// <summary>
    /// A LUT retarget: the display whose 3D output path is written, the AutoCal log (DisplayInfo)
    /// of its measurement, and the options that give the new target.
    /// </summary>
    public partial class RetargetLUTSettings
    {
        public RetargetLUTSettings(DisplayHardwareResponse display)
        {
            Display = display;
            Options = new ColorspaceOptions();
            AvailableLogs = Directory.GetFiles(Bootstrapper.GetSpecialPath(CalMAN_Directories.AutoCal_Logs_Directory), "*.xml");
            DisplayInfo = AvailableLogs.FirstOrDefault();
            Gamuts = GamutTargets.Load(Bootstrapper.Instance == null ? UsersFileInfo.DefaultUserDataDirPath : Bootstrapper.Instance.ConfigManager.UsersFileInfo.UserDataDirPath);
            Options.TargetGamut = Gamuts[0];
            if (display.OutputPath3D == null)
            {
                display.OutputPath3D = Path.Combine(Bootstrapper.GetSpecialPath(CalMAN_Directories.LUT3D), "Retarget");
            }
        }

        public DisplayHardwareResponse Display { get; private set; }

        /// <summary>The logs in the AutoCal logs folder.</summary>
        public string[] AvailableLogs { get; private set; }

        /// <summary>The path of the log retargeted from.</summary>
        public string DisplayInfo { get; set; }

        public ColorspaceOptions Options { get; private set; }

        public ObservableCollection<CalGamut> Gamuts { get; private set; }
    }

    public static class LutRetargeting
    {
        /// <summary>Writes the display's 3D LUT (size 33) from the options' target to the measurement of the log.</summary>
        public static void RetargetLUT_FromLog(this DisplayHardwareResponse display, string log, ColorspaceOptions options)
        {
            Profile measured = Profile.Load(log);
            measured.WriteCube(AutoCalSettings.WithExtension(display.OutputPath3D, display.SelectedCubeFormat), Profile.FromTarget(options, measured, 256), 33, false);
        }
    }
}
