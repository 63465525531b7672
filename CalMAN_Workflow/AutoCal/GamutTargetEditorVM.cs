using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cal.CalIO;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What the gamut target editor binds to.
    /// </summary>
    public interface IGamutTargetDataContext
    {
        GamutTargetEditorVM GamutVM { get; }
    }

    /// <summary>
    /// Edits the gamut targets (the user's are kept on disk) and the workflow's target: its gamut,
    /// white point and gamma. Colours and gamma are read from the display, on an IO context of
    /// the editor's own, into the current (editable) gamut.
    /// </summary>
    public partial class GamutTargetEditorVM : SimpleDependencyObject
    {
        private readonly CalAppContext app;
        private readonly ColorspaceOptions options;
        private readonly CalContext context;
        private bool measureGamma;

        public GamutTargetEditorVM(ChildWindowBaseVM childContext) : this(childContext.TheAppContext, childContext.ParentWorkflow)
        {
            ChildWindowContext = childContext;
        }

        public GamutTargetEditorVM(CalAppContext app, Workflow workflow)
        {
            this.app = app;
            options = workflow == null ? new ColorspaceOptions() : workflow.ColorspaceOptions;
            context = app.TheContextManager.GetNewContext(options);
            CalGamut current = Gamuts.FirstOrDefault(g => g.Key == options.TargetGamut.Key);
            if (current == null)
            {
                Gamuts.Add(current = options.TargetGamut);
            }
            options.TargetGamut = current;
        }

        public ChildWindowBaseVM ChildWindowContext { get; private set; }

        public ObservableCollection<CalGamut> Gamuts
        {
            get { return app.GamutTargetList; }
        }

        public CalGamut CurrentGamut
        {
            get { return options.TargetGamut; }
            set
            {
                if (value != null)
                {
                    options.TargetGamut = value;
                    OnPropertyChanged("CurrentGamut");
                    OnPropertyChanged("IsQuickMode");
                    OnPropertyChanged("SelectedWhitePoint");
                }
            }
        }

        public IEnumerable<string> WhitePoints
        {
            get { return GamutTargets.WhitePoints.Keys; }
        }

        /// <summary>The standard white point of the current gamut (null for another); choosing one sets an editable gamut's white.</summary>
        public string SelectedWhitePoint
        {
            get
            {
                double[] white = CurrentGamut.White;
                return GamutTargets.WhitePoints.Where(w => Math.Abs(w.Value[0] - white[0]) < 0.0005 && Math.Abs(w.Value[1] - white[1]) < 0.0005).Select(w => w.Key).FirstOrDefault();
            }
            set
            {
                if (value != null)
                {
                    GamutTargetColor white = CurrentGamut.Colors[(int)GamutColor.White];
                    white.X = GamutTargets.WhitePoints[value][0];
                    white.Y = GamutTargets.WhitePoints[value][1];
                }
                OnPropertyChanged("SelectedWhitePoint");
            }
        }

        public GammaFormulas[] GammaFormulas
        {
            get { return (GammaFormulas[])Enum.GetValues(typeof(GammaFormulas)); }
        }

        public GammaFormulas SelectedGammaFormula
        {
            get { return options.GammaFormula; }
            set
            {
                options.GammaFormula = value;
                OnPropertyChanged("SelectedGammaFormula");
            }
        }

        public double Gamma
        {
            get { return options.Gamma; }
            set
            {
                options.Gamma = value;
                OnPropertyChanged("Gamma");
            }
        }

        /// <summary>The current gamut is the user's, so it can be read from the display.</summary>
        public bool IsQuickMode
        {
            get { return CurrentGamut.Editable; }
        }

        public void CopyGamut()
        {
            Add(CurrentGamut.Copy(UniqueKey(CurrentGamut.Key + " Copy")));
        }

        public void AdNewGamut()
        {
            Add(GamutTargets.HD().Copy(UniqueKey("Untitled")));
        }

        /// <summary>Removes the current gamut if it is the user's; the first one becomes current.</summary>
        public void RemoveCurrentGamut()
        {
            if (CurrentGamut.Editable)
            {
                Gamuts.Remove(CurrentGamut);
                CurrentGamut = Gamuts[0];
                app.SaveGamutTargets();
            }
        }

        /// <summary>Whether reading all colours reads the gamma too.</summary>
        public void SetupQuickGamut(bool measureGamma)
        {
            this.measureGamma = measureGamma;
        }

        public void ReadAllGamutData()
        {
            Read(Enum.GetValues(typeof(GamutColor)).Cast<GamutColor>().ToArray(), measureGamma);
        }

        public void ReadSingle(GamutColor color)
        {
            Read(new[] { color }, false);
        }

        /// <summary>Reads the display's gamma and makes it the target's.</summary>
        public void ReadAndSetCustomGamma()
        {
            Read(new GamutColor[0], true);
        }

        public override void Dispose()
        {
            context.Dispose();
            app.SaveGamutTargets();
            base.Dispose();
        }

        private void Add(CalGamut gamut)
        {
            Gamuts.Add(gamut);
            CurrentGamut = gamut;
            app.SaveGamutTargets();
        }

        private string UniqueKey(string key)
        {
            string unique = key;
            for (int i = 2; Gamuts.Any(g => g.Key == unique); i++)
            {
                unique = key + " " + i;
            }
            return unique;
        }

        /// <summary>
        /// Queues readings of white, the colours and, optionally, the gray levels of the options;
        /// the colours (luminance relative to white) and the gamma (the mean over the levels) are
        /// set on the thread that asked.
        /// </summary>
        private void Read(GamutColor[] colors, bool gamma)
        {
            CalGamut gamut = CurrentGamut;
            var readings = new Dictionary<GamutColor, double[]>();
            double[] white = null;
            double measuredGamma = 0;
            ContextIOCommand command = null;
            command = new ContextIOCommand(new AutoCalAction(c =>
            {
                white = options.Read(c, 1, 1, 1);
                foreach (GamutColor color in colors)
                {
                    readings[color] = options.Read(c, color != GamutColor.Green && color != GamutColor.Blue ? 1 : 0, color != GamutColor.Red && color != GamutColor.Blue ? 1 : 0, color != GamutColor.Red && color != GamutColor.Green ? 1 : 0);
                }
                if (gamma)
                {
                    double black = options.Read(c, 0, 0, 0)[1];
                    double[] levels = options.SelectedGrayscaleLevels == null ? new double[0] : options.SelectedGrayscaleLevels.Stimuli().Where(s => s > 0.05 && s < 1).ToArray();
                    measuredGamma = (levels.Length == 0 ? new[] { 0.5 } : levels).Average(s => Math.Log((options.Read(c, s, s, s)[1] - black) / (white[1] - black)) / Math.Log(s));
                }
            }), context, state =>
            {
                if (command.Error != null)
                {
                    UI_IUserInteraction.ShowUserMessage(command.Error.Message, Localizer.LOC("GamutTargetEditor"), MessageBoxIcon.Error);
                    return;
                }
                foreach (KeyValuePair<GamutColor, double[]> reading in readings)
                {
                    double sum = reading.Value.Sum();
                    gamut.Colors[(int)reading.Key].SetMeasured(reading.Value[0] / sum, reading.Value[1] / sum, reading.Value[1] / white[1]);
                }
                if (gamma)
                {
                    SelectedGammaFormula = Cal.CalIO.GammaFormulas.SimpleGamma;
                    Gamma = Math.Round(measuredGamma, 3);
                }
                OnPropertyChanged("SelectedWhitePoint");
                app.SaveGamutTargets();
            }, null);
            IOManager.Instance.EnqueueSyncCommand(command);
        }
    }

    /// <summary>
    /// What the ICC creator binds to.
    /// </summary>
    public interface IiccCreatorDataContext
    {
        ICC_CreatorVM ICC_VM { get; }
    }

    /// <summary>
    /// Creates an ICC profile of the display: the AutoCal setup window edits the ICC settings,
    /// then the display is measured on an IO context of the creator's own and the profile written.
    /// </summary>
    public partial class ICC_CreatorVM : SimpleDependencyObject
    {
        private readonly CalAppContext app;
        private CalContext context;
        private string status;

        public ICC_CreatorVM(CalAppContext app)
        {
            this.app = app;
        }

        /// <summary>The profile written, or what stopped it.</summary>
        public string Status
        {
            get { return status; }
            private set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        public void StartICC_Measurements()
        {
            if (context != null)
            {
                return;
            }
            context = app.TheContextManager.GetNewContext(app.CurrentWorkflow == null ? new ColorspaceOptions() : app.CurrentWorkflow.ColorspaceOptions);
            var master = new MasterAutoCalSetting(AutoCalTypes.ICC, context);
            Action<Exception> finished = e =>
            {
                Status = e == null ? ((ICC_AutoCalSettings)master.Setting).ProfilePath : e.Message;
                context.Dispose();
                context = null;
            };
            Status = Localizer.LOC("ICC_MEASURING");
            if (!master.Prepare(finished))
            {
                context.Dispose();
                context = null;
                Status = null;
            }
        }

        public void CancelMeasurements()
        {
            if (context != null)
            {
                IOManager.Instance.Cancel(context);
            }
        }
    }

    /// <summary>
    /// A gamut target editor on a layout.
    /// </summary>
    public partial class GamutTargetEditorWindow : ChildWindow, IGamutTargetDataContext
    {
        private GamutTargetEditorVM gamutVM;

        public GamutTargetEditorWindow() : base(ChildWindowTypes.GamutTargetEditor)
        {
        }

        [XmlIgnore]
        public GamutTargetEditorVM GamutVM
        {
            get { return gamutVM ?? (gamutVM = new GamutTargetEditorVM(new ChildWindowBaseVM(this))); }
        }

        public override void Dispose()
        {
            if (gamutVM != null)
            {
                gamutVM.Dispose();
            }
            base.Dispose();
        }
    }

    /// <summary>
    /// An ICC creator on a layout.
    /// </summary>
    public partial class ICC_CreatorWindow : ChildWindow, IiccCreatorDataContext
    {
        private ICC_CreatorVM iccVM;

        public ICC_CreatorWindow() : base(ChildWindowTypes.ICC_Creator)
        {
        }

        [XmlIgnore]
        public ICC_CreatorVM ICC_VM
        {
            get { return iccVM ?? (iccVM = new ICC_CreatorVM(WorkflowParent.MainAppContext)); }
        }
    }
}
