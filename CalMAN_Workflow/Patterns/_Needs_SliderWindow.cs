using System.Collections.Generic;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A slider window: the points of a run to step through, the point and the run picked
    /// (the pattern area's need of the hub's type).
    /// </summary>
    public class SliderWindow : ChildWindow
    {
        public static readonly SimpleDependencyProperty SliderValueProperty = SimpleDependencyProperty.Register("SliderValue", typeof(int), typeof(SliderWindow));
        public static readonly SimpleDependencyProperty RunValueProperty = SimpleDependencyProperty.Register("RunValue", typeof(int), typeof(SliderWindow));
        public static readonly SimpleDependencyProperty PointsProperty = SimpleDependencyProperty.Register("Points", typeof(IEnumerable<IMeasureDataPointInfo>), typeof(SliderWindow));

        public SliderWindow() : base(ChildWindowTypes.Slider)
        {
        }

        /// <summary>The pattern index of the point picked.</summary>
        public int SliderValue
        {
            get { return (int)GetValue(SliderValueProperty); }
            set { SetValue(SliderValueProperty, value); }
        }

        /// <summary>The run picked: 0 white, then red, green, blue, cyan, magenta, yellow.</summary>
        public int RunValue
        {
            get { return (int)GetValue(RunValueProperty); }
            set { SetValue(RunValueProperty, value); }
        }

        public IEnumerable<IMeasureDataPointInfo> Points
        {
            get { return (IEnumerable<IMeasureDataPointInfo>)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }
    }
}
