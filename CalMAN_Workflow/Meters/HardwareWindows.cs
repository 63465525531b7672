using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A window of hardware settings: the meter's, the source's, the display's or the meter's
    /// dark calibration, as SubTypeProps selects.
    /// </summary>
    public partial class HardwareSettingsWindow : ChildWindow
    {
        private SubTypeChartProperty subTypeProps = new SubTypeChartProperty(ChartSubType.Colorimeter, ChartSubType.SignalGenerator, ChartSubType.SignalAnalyzer, ChartSubType.LightControl);
        private ChildWindowBaseVM childContext;

        public HardwareSettingsWindow() : base(ChildWindowTypes.HardwareSettings)
        {
        }

        /// <summary>Which settings the window shows.</summary>
        public SubTypeChartProperty SubTypeProps
        {
            get { return subTypeProps; }
            set { subTypeProps = value ?? subTypeProps; }
        }

        /// <summary>The context the settings panels' view models are made with.</summary>
        [XmlIgnore]
        public ChildWindowBaseVM childContextForVMS
        {
            get { return childContext ?? (childContext = new ChildWindowBaseVM(this)); }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new[] { subTypeProps });
        }
    }

    /// <summary>
    /// A window showing a meter profiler, made when first asked for.
    /// </summary>
    public partial class MeterProfilerWindow : ChildWindow, IMeterProfilerDataContext
    {
        private MeterProfilerVM profilerVM;

        public MeterProfilerWindow() : base(ChildWindowTypes.ProfileMeterControl)
        {
        }

        [XmlIgnore]
        public MeterProfilerVM ProfilerVM
        {
            get { return profilerVM ?? (profilerVM = new MeterProfilerVM(WorkflowParent.MainAppContext)); }
        }

        public override void Dispose()
        {
            if (profilerVM != null)
                profilerVM.Dispose();
            base.Dispose();
        }
    }
}
