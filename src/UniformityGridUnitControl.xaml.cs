/*
 * Draws one cell of a uniformity grid and stacks the cells so that those nearer the upper-left sit
 * on top. The z-order needs a UniformityCollection as DataContext, which gives the row and column,
 * and needs ParentDataSet, which gives the grid size. Update_ZIndex runs when ParentDataSet
 * changes and again from UniformityCollectionChanged. A mouse click raises the bubbling
 * SelectSegment event for an enclosing element to handle.
 */
using Cal.CalIO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for UniformityGridUnitControl.xaml
    /// </summary>
    public partial class UniformityGridUnitControl : UserControl
    {
        public UniformityGridUnitControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register("GridWidth", typeof(double), typeof(UniformityGridUnitControl));
        public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register("GridHeight", typeof(double), typeof(UniformityGridUnitControl));
        /// <summary>
        /// Only ParentDataSet has a change callback; the other properties just hold values for the
        /// cell's bindings.
        /// </summary>
        public static readonly DependencyProperty ParentDataSetProperty = DependencyProperty.Register("ParentDataSet", typeof(UniformityDataSet), typeof(UniformityGridUnitControl), new PropertyMetadata(ParentDataSetChanged));
        public static readonly DependencyProperty CurrentDE_FormulaProperty = DependencyProperty.Register("CurrentDE_Formula", typeof(ChartSubType), typeof(UniformityGridUnitControl));
        public static readonly DependencyProperty ShowCenterDeProperty = DependencyProperty.Register("ShowCenterDe", typeof(Visibility), typeof(UniformityGridUnitControl));

        public double GridWidth
        {
            get { return (double)GetValue(GridWidthProperty); }
            set { SetValue(GridWidthProperty, value); }
        }
        public double GridHeight
        {
            get { return (double)GetValue(GridHeightProperty); }
            set { SetValue(GridHeightProperty, value); }
        }

        public UniformityDataSet ParentDataSet
        {
            get { return (UniformityDataSet)GetValue(ParentDataSetProperty); }
            set { SetValue(ParentDataSetProperty, value); }
        }

        private static void ParentDataSetChanged(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            var inst = propertyOwner as UniformityGridUnitControl;
            if (inst != null)
            {
                inst.Update_ZIndex();
            }
        }

        /// <summary>
        /// Does nothing until both the collection and the data set exist. An early call leaves the
        /// z-index unchanged, so the method must run again once both are set.
        /// </summary>
        public void Update_ZIndex()
        {
            UniformityCollection parent = DataContext as UniformityCollection;
            if (parent != null && ParentDataSet != null)
            {
                // With 3 rows and 4 columns, MaxZIndex is 12. The cell at row 0, col 0 has index 0
                // and gets 12, while the cell at row 2, col 3 has index 11 and gets 1, so in-range
                // cells stay at 1 or more.
                int MaxZIndex = ParentDataSet.TotalRows * ParentDataSet.TotalCols;
                int currentIndex = parent.Row * ParentDataSet.TotalCols + parent.Col;
                // The zIndex increases as the position gets closer to upper-left corner.
                Panel.SetZIndex(this, MaxZIndex - currentIndex);
            }
        }

        public ChartSubType CurrentDE_Formula
        {
            get { return (ChartSubType)GetValue(CurrentDE_FormulaProperty); }
            set { SetValue(CurrentDE_FormulaProperty, value); }
        }

        public Visibility ShowCenterDe
        {
            get { return (Visibility)GetValue(ShowCenterDeProperty); }
            set { SetValue(ShowCenterDeProperty, value); }
        }

        private void ControlClicked(object sender, MouseButtonEventArgs e)
        {
            // Bubble routing sends SelectSegment from this cell up through its ancestors, so a
            // container holding many cells can handle one event for all of them.
            RaiseEvent(new RoutedEventArgs(SelectSegmentEvent));
        }

        void UniformityCollectionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Recomputes the z-index from the current row, column and grid size, since the
            // ParentDataSet callback only covers changes to that property.
            Update_ZIndex();
        }

        public static readonly RoutedEvent SelectSegmentEvent = EventManager.RegisterRoutedEvent(
            "SelectSegment", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UniformityGridUnitControl));

        public event RoutedEventHandler SelectSegment
        {
            add { AddHandler(SelectSegmentEvent, value); }
            remove { RemoveHandler(SelectSegmentEvent, value); }
        }
    }
}
