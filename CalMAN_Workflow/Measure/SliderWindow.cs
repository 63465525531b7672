using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A slider window: steps through the points of the application's current run
    /// (CurrentDataSet). The point picked is the one the next read measures and the pattern the
    /// source shows; the run picked is its colour (RunValue).
    /// </summary>
    public class SliderWindow : ChildWindow
    {
        private MeasureRun followed;

        public SliderWindow() : base(ChildWindowTypes.Slider)
        {
        }

        /// <summary>The run of the application the window's workflow is in; its changes are raised as the window's.</summary>
        [XmlIgnore]
        public MeasureRun CurrentDataSet
        {
            get
            {
                CalAppContext app = WorkflowParent == null ? null : WorkflowParent.MainAppContext;
                MeasureRun run = app == null ? null : app.CurrentDataSet;
                if (run != followed)
                {
                    if (followed != null)
                    {
                        followed.PropertyChanged -= RunChanged;
                    }
                    if (run != null)
                    {
                        run.PropertyChanged += RunChanged;
                    }
                    followed = run;
                }
                return run;
            }
        }

        /// <summary>The index of the point picked.</summary>
        [XmlIgnore]
        public int SliderValue
        {
            get { return CurrentDataSet == null ? 0 : CurrentDataSet.SelectedIndex; }
            set
            {
                if (CurrentDataSet != null)
                {
                    CurrentDataSet.SelectedIndex = value;
                }
            }
        }

        /// <summary>The run picked: 0 white, then red, green, blue, cyan, magenta, yellow.</summary>
        [XmlIgnore]
        public int RunValue
        {
            get { return CurrentDataSet == null ? 0 : CurrentDataSet.RunValue; }
            set
            {
                if (CurrentDataSet != null)
                {
                    CurrentDataSet.RunValue = value;
                }
            }
        }

        [XmlIgnore]
        public IEnumerable<IMeasureDataPointInfo> Points
        {
            get { return CurrentDataSet == null ? null : CurrentDataSet.Points; }
        }

        private void RunChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("SliderValue");
            if (e.PropertyName != "SelectedIndex")
            {
                OnPropertyChanged("RunValue");
                OnPropertyChanged("Points");
            }
        }
    }
}
