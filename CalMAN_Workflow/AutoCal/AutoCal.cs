using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;
using CalBinding;

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        CalMAN_Workflow.IAutoCalSetupWindow NewAutoCalSetupWindow(CalMAN_Workflow.MasterAutoCalSetting settings);

        /// <summary>Shows the context's IO status while its run updates the device; disposing closes it.</summary>
        IDisposable ShowBlockingIO(CalContext context, string deviceName);
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// The kinds of AutoCal.
    /// </summary>
    public enum AutoCalTypes
    {
        Grayscale,
        Gamut,
        GamutSat,
        Cube,
        Luminance,
        TwoPoint,
        ICC
    }

    /// <summary>
    /// The window that edits the settings of an AutoCal before it runs.
    /// </summary>
    public interface IAutoCalSetupWindow
    {
        DialogResult ShowDialog();
    }

    /// <summary>
    /// A hardware action that runs a delegate in its IO context.
    /// </summary>
    internal class AutoCalAction : IIOHardwareAction
    {
        private readonly Action<CalContext> action;

        public AutoCalAction(Action<CalContext> action)
        {
            this.action = action;
        }

        public void Execute(CalContext context)
        {
            action(context);
        }
    }

    /// <summary>
    /// An AutoCal being prepared: its kind, the IO context it runs in and the settings of its
    /// kind, which the setup window edits.
    /// </summary>
    public partial class MasterAutoCalSetting
    {
        public MasterAutoCalSetting(AutoCalTypes type, CalContext context)
        {
            Type = type;
            Context = context;
            switch (type)
            {
                case AutoCalTypes.Grayscale: Setting = new GrayscaleAutoCalSettings(context); break;
                case AutoCalTypes.Gamut: Setting = new GamutAutoCalSettings(context); break;
                case AutoCalTypes.GamutSat: Setting = new GamutSatAutoCalSettings(context); break;
                case AutoCalTypes.Cube: Setting = new CubeAutoCalSetup(context); break;
                case AutoCalTypes.Luminance: Setting = new LuminanceAutoCalSettings(context); break;
                case AutoCalTypes.TwoPoint: Setting = new TwoPointAutoCalSettings(context); break;
                default: Setting = new ICC_AutoCalSettings(context); break;
            }
        }

        public AutoCalTypes Type { get; private set; }
        public CalContext Context { get; private set; }
        public AutoCalSettings Setting { get; private set; }

        /// <summary>
        /// Shows the setup window; on OK queues the run, whose end is told to the user and then
        /// to done (with the error, or null). False when the user cancelled.
        /// </summary>
        public bool Prepare(Action<Exception> done)
        {
            if (UI_Provider.Provider.NewAutoCalSetupWindow(this).ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            IDisposable blocking = UI_Provider.Provider.ShowBlockingIO(Context, Setting.Display == null ? null : Setting.Display.DisplayName);
            ContextIOCommand command = null;
            command = new ContextIOCommand(new AutoCalAction(c => Setting.Run()), Context, state =>
            {
                blocking.Dispose();
                UI_IUserInteraction.ShowUserMessage(command.Error == null ? Localizer.LOC("AUTOCAL_COMPLETE") : command.Error.Message, Localizer.LOC(Type.ToString()),
                    command.Error == null ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                if (done != null)
                {
                    done(command.Error);
                }
            }, null);
            IOManager.Instance.EnqueueSyncCommand(command);
            return true;
        }
    }

    /// <summary>
    /// The settings of one kind of AutoCal, and its run (on the IO thread).
    /// </summary>
    public abstract class AutoCalSettings : SimpleDependencyObject
    {
        protected AutoCalSettings(CalContext context)
        {
            Context = context;
            Options = context.Options as ColorspaceOptions ?? new ColorspaceOptions();
        }

        public CalContext Context { get; private set; }
        public ColorspaceOptions Options { get; private set; }

        public DisplayHardwareResponse Display
        {
            get { return Context.DisplayResponse; }
        }

        public abstract void Run();

        protected DisplayHardwareResponse RequireDisplay()
        {
            if (Display == null || Display.Display == null)
            {
                throw new InvalidOperationException(Localizer.LOC("NO_DISPLAY_CONNECTED"));
            }
            return Display;
        }

        protected double[] Read(double red, double green, double blue)
        {
            return Options.Read(Context, red, green, blue);
        }

        /// <summary>The path with the extension of the format's file filter (e.g. ".cube").</summary>
        internal static string WithExtension(string path, LutFormat format)
        {
            return path + format.FileSearchFilter.Substring(format.FileSearchFilter.LastIndexOf('*') + 1);
        }
    }

    /// <summary>
    /// Grayscale AutoCal: measures the display at the chosen levels and makes per-channel curves
    /// (a 1D LUT) that bring its grays to the target white and gamma; written to the display's 1D
    /// output path and loaded into a display that takes one.
    /// </summary>
    public class GrayscaleAutoCalSettings : AutoCalSettings
    {
        public GrayscaleAutoCalSettings(CalContext context) : base(context)
        {
            Levels = Options.SelectedGrayscaleLevels;
            if (Display != null && Display.OutputPath1D == null)
            {
                Display.OutputPath1D = Path.Combine(Bootstrapper.GetSpecialPath(CalMAN_Directories.LUT), "Grayscale");
            }
        }

        public IEnumerable<CalLevels> AvailableLevels
        {
            get { return Options.AvailableGrayscaleLevels; }
        }

        public CalLevels Levels { get; set; }

        public override void Run()
        {
            DisplayHardwareResponse display = RequireDisplay();
            Context.RequireMeterAndSource();
            bool loads = display.Display.Available1DFormats.Any();
            double[] identity = { 0, 1 };
            var loading = new BlockingIOEventArg(Localizer.LOC("LOADING_1D_LUT"), BlockingStatusTypes.Simple, false);
            if (loads)
            {
                Context.ReportStatus(loading);
                display.Display.Load1DLut(new[] { identity, identity, identity });
            }
            Profile measured = Profile.Measure(Context, Options, Levels == null ? new double[0] : Levels.Stimuli(), null);
            double[][] lut = measured.Build1DLut(Profile.FromTarget(Options, measured, 256), 256);
            Profile.Write1DLut(WithExtension(display.OutputPath1D, display.Selected1DFormat), lut);
            if (loads)
            {
                Context.ReportStatus(loading);
                display.Display.Load1DLut(lut);
            }
        }
    }

    /// <summary>
    /// An AutoCal that turns display controls until readings reach their targets: Newton steps
    /// on a Jacobian measured by moving each control a twentieth of its range.
    /// </summary>
    public abstract class ControlAutoCalSettings : AutoCalSettings
    {
        protected ControlAutoCalSettings(CalContext context, double tolerance) : base(context)
        {
            Tolerance = tolerance;
            MaxIterations = 8;
        }

        public int MaxIterations { get; set; }

        /// <summary>How far from its target each reading may end.</summary>
        public double Tolerance { get; set; }

        /// <summary>x and y of an XYZ.</summary>
        protected static double[] Chromaticity(double[] xyz)
        {
            return new[] { xyz[0] / xyz.Sum(), xyz[1] / xyz.Sum() };
        }

        /// <summary>True when the readings were within tolerance before any control was turned.</summary>
        protected bool Tune(string[] keys, Func<double[]> measure, double[] target)
        {
            NumericDynamicControl[] controls = keys.Select(Control).ToArray();
            Context.ReportStatus(new BlockingIOEventArg(Localizer.LOC("AUTOCAL_ADJUSTING") + " " + string.Join(", ", keys), BlockingStatusTypes.Simple, true));
            for (int pass = 0; pass < MaxIterations; pass++)
            {
                double[] reading = measure();
                double[] error = target.Select((t, i) => t - reading[i]).ToArray();
                if (error.All(e => Math.Abs(e) < Tolerance))
                {
                    return pass == 0;
                }
                var jacobian = new double[target.Length][];
                for (int i = 0; i < target.Length; i++)
                {
                    jacobian[i] = new double[controls.Length];
                }
                for (int j = 0; j < controls.Length; j++)
                {
                    NumericDynamicControl control = controls[j];
                    double start = control.Value;
                    double step = (control.Max - control.Min) / 20 * (start + (control.Max - control.Min) / 20 > control.Max ? -1 : 1);
                    control.Value = start + step;
                    double[] moved = measure();
                    control.Value = start;
                    for (int i = 0; i < target.Length; i++)
                    {
                        jacobian[i][j] = (moved[i] - reading[i]) / step;
                    }
                }
                double[] delta = Profile.Solve(jacobian, error);
                for (int j = 0; j < controls.Length; j++)
                {
                    controls[j].Value = Math.Max(controls[j].Min, Math.Min(controls[j].Max, controls[j].Value + delta[j]));
                }
            }
            return false;
        }

        private NumericDynamicControl Control(string key)
        {
            DynamicControl control;
            if (!RequireDisplay().Display.Controls.TryGetValue(key, out control) || !(control is NumericDynamicControl))
            {
                throw new InvalidOperationException(Display.DisplayName + ": " + Localizer.LOC("NO_CONTROL") + " " + key);
            }
            return (NumericDynamicControl)control;
        }
    }

    /// <summary>
    /// Luminance AutoCal: sets the backlight so that white reaches the target luminance (cd/m²).
    /// </summary>
    public class LuminanceAutoCalSettings : ControlAutoCalSettings
    {
        public LuminanceAutoCalSettings(CalContext context) : base(context, 0.5)
        {
            TargetLuminance = 100;
        }

        public double TargetLuminance { get; set; }

        public override void Run()
        {
            Tune(new[] { "Backlight" }, () => new[] { Read(1, 1, 1)[1] }, new[] { TargetLuminance });
        }
    }

    /// <summary>
    /// Two-point AutoCal: brings the gray at the high level to the target white with two RGB gains,
    /// then the gray at the low level with the same two offsets, again until both grays are
    /// within tolerance (at most MaxIterations times). The channel the target white needs most
    /// (by the primaries read at the high level) is left alone.
    /// </summary>
    public class TwoPointAutoCalSettings : ControlAutoCalSettings
    {
        private static readonly string[] Channels = { "Red", "Green", "Blue" };

        public TwoPointAutoCalSettings(CalContext context) : base(context, 0.001)
        {
            HighLevel = 100;
            LowLevel = 20;
        }

        /// <summary>Stimulus, in percent, of the gray the gains are set at.</summary>
        public double HighLevel { get; set; }

        /// <summary>Stimulus, in percent, of the gray the offsets are set at.</summary>
        public double LowLevel { get; set; }

        public override void Run()
        {
            double high = HighLevel / 100, low = LowLevel / 100;
            double[] white = Options.TargetGamut.White;
            double[][] primaries = { Read(high, 0, 0), Read(0, high, 0), Read(0, 0, high) };
            double[] need = Profile.Multiply(Profile.Invert(Enumerable.Range(0, 3).Select(k => primaries.Select(p => p[k]).ToArray()).ToArray()),
                new[] { white[0] / white[1], 1, (1 - white[0] - white[1]) / white[1] });
            string[] tuned = Channels.Where((c, i) => i != Array.IndexOf(need, need.Max())).ToArray();
            // The offsets move the high gray too: both are tuned until neither needs turning.
            for (int round = 0; round < MaxIterations; round++)
            {
                if (Tune(tuned.Select(c => c + "Gain").ToArray(), () => Chromaticity(Read(high, high, high)), white)
                    & Tune(tuned.Select(c => c + "Offset").ToArray(), () => Chromaticity(Read(low, low, low)), white))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Gamut AutoCal: turns each primary's CMS saturation and hue until its chromaticity is the
    /// target's.
    /// </summary>
    public class GamutAutoCalSettings : ControlAutoCalSettings
    {
        private static readonly GamutColor[] Primaries = { GamutColor.Red, GamutColor.Green, GamutColor.Blue };

        public GamutAutoCalSettings(CalContext context) : base(context, 0.002)
        {
        }

        public override void Run()
        {
            double[] white = Options.TargetGamut.White;
            Func<double[], double> distance = xy => Math.Sqrt(Math.Pow(xy[0] - white[0], 2) + Math.Pow(xy[1] - white[1], 2));
            foreach (GamutColor color in Primaries)
            {
                Func<double[]> xy = () => Chromaticity(Read(color == GamutColor.Red ? 1 : 0, color == GamutColor.Green ? 1 : 0, color == GamutColor.Blue ? 1 : 0));
                double[] target = Options.TargetGamut.XY(color);
                if (this is GamutSatAutoCalSettings)
                {
                    Tune(new[] { color + "Saturation" }, () => new[] { distance(xy()) }, new[] { distance(target) });
                }
                else
                {
                    Tune(new[] { color + "Saturation", color + "Hue" }, xy, target);
                }
            }
        }
    }

    /// <summary>
    /// Gamut saturation AutoCal: turns only each primary's CMS saturation, until its distance from
    /// the target white is the target primary's.
    /// </summary>
    public class GamutSatAutoCalSettings : GamutAutoCalSettings
    {
        public GamutSatAutoCalSettings(CalContext context) : base(context)
        {
        }
    }

    /// <summary>
    /// ICC creation: measures the display with StepCount levels per channel and writes the model
    /// as an ICC profile at ProfilePath.
    /// </summary>
    public class ICC_AutoCalSettings : AutoCalSettings
    {
        public ICC_AutoCalSettings(CalContext context) : base(context)
        {
            StepCount = 17;
            ProfilePath = Path.Combine(Bootstrapper.GetSpecialPath(CalMAN_Directories.AutoCal_Logs_Directory), "Display.icc");
        }

        public int StepCount { get; set; }
        public string ProfilePath { get; set; }

        public override void Run()
        {
            Profile profile = Profile.Measure(Context, Options, Enumerable.Range(0, StepCount).Select(i => i / (StepCount - 1.0)), null);
            ICC_Manager.WriteICC(profile, ProfilePath, profile.DisplayName ?? Path.GetFileNameWithoutExtension(ProfilePath));
        }
    }

    /// <summary>
    /// The kinds of cube calibration. Those named Standard with a number give the LUT size;
    /// those starting "RGB" correct only each channel's tone.
    /// </summary>
    public enum CubeCalibrationTypes
    {
        None,
        RGB,
        Linear,
        Uniformity,
        Full,
        RGB_Average,
        Full_Average,
        RGB_Global,
        Full_Global,
        Full_GlobalIterative,
        Full_LocalIterative,
        Full_Median,
        CCMW,
        Linear3x3,
        Full_Hybrid,
        Full_Matrix,
        Standard,
        Standard17,
        Standard33,
        Standard65,
        Standard65_2,
        Standard65_3,
        Standard65_4
    }

    /// <summary>
    /// Cube (3D LUT) AutoCal: measures the display (ramps of PointsCount levels, and the chosen
    /// imported patch set, which the primaries are fitted to), keeps the measurement as a log at
    /// ProfilePath and writes a 3D LUT from the target to the display at its 3D output path.
    /// </summary>
    public class CubeAutoCalSetup : AutoCalSettings
    {
        private List<double[]> patches;
        private bool validate;
        private string profilePath;

        public CubeAutoCalSetup(CalContext context) : base(context)
        {
            PointsCount = 17;
            SelectedCubeCalType = CubeCalibrationTypes.Standard17.ToString();
            ProfilePath = Path.Combine(Bootstrapper.GetSpecialPath(CalMAN_Directories.AutoCal_Logs_Directory), "AutoCal");
            AvailableCubeCalTypes_ForceRefresh();
            if (Display != null && Display.OutputPath3D == null)
            {
                Display.OutputPath3D = Path.Combine(Bootstrapper.GetSpecialPath(CalMAN_Directories.LUT3D), "AutoCal");
            }
        }

        /// <summary>The cube types, then the imported patch sets by name.</summary>
        public ObservableCollection<string> AvailableCubeCalTypes { get; private set; }

        public string SelectedCubeCalType { get; set; }

        public int PointsCount { get; set; }

        /// <summary>Where the measurement log is written, without extension.</summary>
        public string ProfilePath
        {
            get { return profilePath; }
            set
            {
                profilePath = value;
                OnPropertyChanged("ProfilePath");
            }
        }

        private static string PatchsetDirectory
        {
            get { return Path.Combine(Path.GetDirectoryName(Bootstrapper.Instance.ConfigManager.UsersFileInfo.SettingsFilePath), "Patchsets"); }
        }

        /// <summary>With validation on, a patch set with a malformed line fails.</summary>
        public bool SetValidateMDFF(bool validate)
        {
            this.validate = validate;
            return true;
        }

        /// <summary>
        /// Reads a CSV patch set: lines of red, green and blue drives, 0..1 (0..255 when any value
        /// is above 1). True when it holds patches (and, with validation, every line is one).
        /// </summary>
        public bool GenerateMDFF(string path)
        {
            var read = new List<double[]>();
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                double[] values = line.Split(',', ';', '\t').Select(v => { double d; return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN; }).ToArray();
                if (values.Length == 3 && values.All(v => v >= 0 && v <= 255))
                {
                    read.Add(values);
                }
                else if (validate)
                {
                    return false;
                }
            }
            double scale = read.Any(p => p.Any(v => v > 1)) ? 255 : 1;
            patches = read.Select(p => p.Select(v => v / scale).ToArray()).ToList();
            return patches.Count > 0;
        }

        public void AvailableCubeCalTypes_ForceRefresh()
        {
            IEnumerable<string> sets = Directory.Exists(PatchsetDirectory) ? Directory.GetFiles(PatchsetDirectory, "*.csv").Select(Path.GetFileNameWithoutExtension) : new string[0];
            AvailableCubeCalTypes = new ObservableCollection<string>(Enum.GetNames(typeof(CubeCalibrationTypes)).Skip(1).Concat(sets));
            OnPropertyChanged("AvailableCubeCalTypes");
        }

        /// <summary>Queues the measurement of the source's pattern delay.</summary>
        public void RunPatternOptimization()
        {
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(new OptimziePatternDelayCommand(), Context));
        }

        public override void Run()
        {
            DisplayHardwareResponse display = RequireDisplay();
            CubeCalibrationTypes type;
            bool isSet = !Enum.TryParse(SelectedCubeCalType, out type);
            if (isSet && !GenerateMDFF(Path.Combine(PatchsetDirectory, SelectedCubeCalType + ".csv")))
            {
                throw new InvalidDataException(Localizer.LOC("PATCHSET_IMPORT_FAIL").Replace("{0}", SelectedCubeCalType));
            }
            Profile measured = Profile.Measure(Context, Options, Enumerable.Range(0, PointsCount).Select(i => i / (PointsCount - 1.0)), isSet ? patches : null);
            measured.Save(ProfilePath + ".xml");
            Match size = Regex.Match(SelectedCubeCalType, @"^Standard(\d+)");
            measured.WriteCube(WithExtension(display.OutputPath3D, display.SelectedCubeFormat), Profile.FromTarget(Options, measured, 256),
                size.Success && !isSet ? int.Parse(size.Groups[1].Value) : 17, SelectedCubeCalType.StartsWith("RGB"));
        }
    }

    public abstract partial class CalAppContext
    {
        private ObservableCollection<CalGamut> gamutTargetList;

        /// <summary>The display actions (AutoCal) are run here, the measuring ones in CalAppContext.Measure.cs.</summary>
        static CalAppContext()
        {
            AppActions.SetAgentHandler(ActionAgents.Display, a => a.AppContext.PerformDisplayAction(a));
            SetMeasureActions();
        }

        /// <summary>The gamut targets: the built-in ones, then the user's.</summary>
        public ObservableCollection<CalGamut> GamutTargetList
        {
            get { return gamutTargetList ?? (gamutTargetList = GamutTargets.Load(ConfigManager.UsersFileInfo.UserDataDirPath)); }
        }

        public void SaveGamutTargets()
        {
            GamutTargets.Save(ConfigManager.UsersFileInfo.UserDataDirPath, GamutTargetList);
        }

        /// <summary>
        /// AutoCalCurrent(kind) prepares an AutoCal of the kind named (grayscale when none),
        /// SetAllGamutSat a gamut saturation one, AutoCal&lt;kind&gt; one of its kind, on the
        /// action's data or the workflow's options.
        /// </summary>
        private void PerformDisplayAction(DecodedAppAction action)
        {
            AutoCalTypes type = AutoCalTypes.GamutSat;
            if ((DisplayActions)action.Action == DisplayActions.AutoCalCurrent && !(action.Arguments.Length > 0 && Enum.TryParse(action.Arguments[0], true, out type)))
            {
                type = AutoCalTypes.Grayscale;
            }
            else if ((DisplayActions)action.Action > DisplayActions.SetAllGamutSat)
            {
                type = (AutoCalTypes)Enum.Parse(typeof(AutoCalTypes), action.Action.ToString().Substring("AutoCal".Length));
            }
            CalContext context = action.IOContext ?? TheContextManager.GetNewContext(CurrentWorkflow == null ? new ColorspaceOptions() : CurrentWorkflow.ColorspaceOptions);
            Action<Exception> release = e =>
            {
                if (context != action.IOContext)
                {
                    context.Dispose();
                }
            };
            if (!new MasterAutoCalSetting(type, context).Prepare(release))
            {
                release(null);
            }
        }
    }
}
