using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace CalUI
{
    public class RunTypeDescription
    {
        public int Index { get; set; }
        public SolidColorBrush Brush { get; set; }
        public string Name { get; set; }

        public RunTypeDescription(int index, SolidColorBrush brush, string name)
        {
            Index = index;
            Brush = brush;
            Name = name;
        }
    }

    /// <summary>
    /// Interaction logic for SliderIMultiRunSelector.xaml
    /// </summary>
    public partial class SliderIMultiRunSelector : UserControl
    {
        //A public property permits access to the color selector's data source.  However,
        //in order to create the color selector visuals, a hard-written list defining
        //all of the ramp column colors and slider width needs to happen.

        public List<RunTypeDescription> RunTypeList { get { return _RunTypeList; } }
        /// <summary>
        /// The Index values match the list positions, from 0 to 6; the run chosen is picked by this
        /// number, so reordering needs both changed together.
        /// </summary>
        public List<RunTypeDescription> _RunTypeList = new List<RunTypeDescription>()
            {
                new RunTypeDescription(0, new SolidColorBrush(Color.FromRgb(255,255,255)), CalAppPlatform.Localizer.LOC("White")),
                new RunTypeDescription(1, new SolidColorBrush(Color.FromRgb(255,0,0)), CalAppPlatform.Localizer.LOC("Red")),
                new RunTypeDescription(2, new SolidColorBrush(Color.FromRgb(0,255,0)), CalAppPlatform.Localizer.LOC("Green")),
                new RunTypeDescription(3, new SolidColorBrush(Color.FromRgb(0,0,255)), CalAppPlatform.Localizer.LOC("Blue")),
                new RunTypeDescription(4, new SolidColorBrush(Color.FromRgb(0,255,255)), CalAppPlatform.Localizer.LOC("Cyan")),
                new RunTypeDescription(5, new SolidColorBrush(Color.FromRgb(255,0,255)), CalAppPlatform.Localizer.LOC("Magenta")),
                new RunTypeDescription(6, new SolidColorBrush(Color.FromRgb(255,255,0)), CalAppPlatform.Localizer.LOC("Yellow")),
            }; 


        public SliderIMultiRunSelector()
        {
            InitializeComponent();
            //Init all brush colors to be read-only (.Freeze()) to improve performance
            _RunTypeList.ForEach((RunTypeDescription desc) =>
                {
                    desc.Brush.Freeze();
                });
        }
    }
}
