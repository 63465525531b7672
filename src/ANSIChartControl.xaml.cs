using Cal.CalIO;
using SharpGL;
using SharpGL.SceneGraph;
using System.Windows;
using System.Windows.Controls;
    
namespace CalUI
{
    /// <summary>
    /// A tool control that represents the card that shows
    /// the ANSI Chart.
    /// </summary>
    public partial class ANSIChartControl
    {
        /// <summary>
        /// Create an instance of the Chart control.
        /// </summary>
        public ANSIChartControl()
        {
            // This card has no handlers; all behaviour comes from its markup and its grid units.
            InitializeComponent();
        }
    }


}
