using Cal.CalIO;
using SharpGL;
using SharpGL.SceneGraph;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// A tool control that represents the card that shows
    /// the Uniformity Chart.
    /// </summary>
    public partial class UniformityChartControl
    {
        /// <summary>
        /// Create an instance of the Chart control.
        /// </summary>
        public UniformityChartControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method used to handle changes in the value of the cell-cube selection in a grid.
        /// </summary>
        /// <param name="sender">The element the handler is attached to.</param>
        /// <param name="e">Its OriginalSource is the UniformityGridUnitControl clicked.</param>
        private void UniformityGridUnitControl_SelectSegment(object sender, RoutedEventArgs e)
        {
            // The clicked cell's data context supplies its column and row, and a cell without a
            // collection is ignored.
            UniformityCollection ucCaller = (e.OriginalSource as UserControl)?.DataContext as UniformityCollection;
            UniformityWindow uwSelf = this.DataContext as UniformityWindow;

            if (ucCaller != null && uwSelf != null)
            {
                // The order is column first, then row.
                uwSelf.SetCollection(ucCaller.Col, ucCaller.Row);
            }
        }
    }
}
