using Cal.CalIO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalUI
{
    /// <summary>
    /// ANSIGridUnitControl defines a grid unit on an ANSIChartControl.
    /// </summary>
    public partial class ANSIGridUnitControl
    {
        /// <summary>
        /// Create an instance of the ANSIGridUnitControl.
        /// </summary>
        public ANSIGridUnitControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GridWidthProperty =
            DependencyProperty.Register("GridWidth", typeof(double), typeof(ANSIGridUnitControl));
        public double GridWidth
        {
            get { return (double)GetValue(GridWidthProperty); }
            set { SetValue(GridWidthProperty, value); }
        }

        public static readonly DependencyProperty GridHeightProperty =
            DependencyProperty.Register("GridHeight", typeof(double), typeof(ANSIGridUnitControl));
        public double GridHeight
        {
            get { return (double)GetValue(GridHeightProperty); }
            set { SetValue(GridHeightProperty, value); }
        }

        public static readonly DependencyProperty ParentDataSetProperty =
            DependencyProperty.Register("ParentDataSet", typeof(UniformityDataSet), typeof(ANSIGridUnitControl),
                new PropertyMetadata(ParentDataSetChanged));
        public UniformityDataSet ParentDataSet
        {
            get { return (UniformityDataSet)GetValue(ParentDataSetProperty); }
            set { SetValue(ParentDataSetProperty, value); }
        }

        public static readonly DependencyProperty IsInReportProperty =
            DependencyProperty.Register("IsInReport", typeof( bool ), typeof( ANSIGridUnitControl ) );
        public bool IsInReport
        {
            get { return (bool)GetValue(IsInReportProperty); }
            set { SetValue(IsInReportProperty, value); }
        }

        private static void ParentDataSetChanged(DependencyObject propertyOwner, DependencyPropertyChangedEventArgs e)
        {
            ANSIGridUnitControl ucParent = propertyOwner as ANSIGridUnitControl;
            if (ucParent != null)
            {
                ucParent.Update_ZIndex();
            }
        }

        public void Update_ZIndex()
        {
            UniformityCollection ucSelf = this.DataContext as UniformityCollection;
            if (ucSelf != null && ParentDataSet != null)
            {
                // Cells earlier in row-major order get higher Z: on a 3x4 grid, cell (0,0) gets 12
                // and cell (2,3) gets 1, so earlier cells draw above later ones where they
                // overlap.
                int ZOffset = ParentDataSet.TotalRows * ParentDataSet.TotalCols;
                int currentZLevel = (ucSelf.Row * ParentDataSet.TotalCols) + ucSelf.Col;
                Panel.SetZIndex(this, ZOffset - currentZLevel);
            }
        }

        /// <summary>
        /// Handles clicks on the ANSIGridUnitControl
        /// 
        /// This method runs when the use clicks on an ANSIGridUnitControl.  It will
        /// set the current row and column on the parent data set to those of the
        /// UniformityCollection this control shows.
        /// </summary>
        /// <param name="sender">The object who generated the event.</param>
        /// <param name="e">The Mouse Button Event Args are not used in this method.</param>
        private void ControlClicked(object sender, MouseButtonEventArgs e)
        {
            UniformityCollection ucSelf = this.DataContext as UniformityCollection;
            if (ucSelf != null && ParentDataSet != null)
            {
                // Row and column are set one after the other, so anything watching CurrentRow
                // briefly sees the new row paired with the old column.
                ParentDataSet.CurrentRow = ucSelf.Row;
                ParentDataSet.CurrentCol = ucSelf.Col;
            }
        }

        private void UniformityCollectionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The Z index depends on both the cell's own row and column and the parent data set,
            // so it is recomputed whenever either one changes.
            Update_ZIndex();
        }
    }
}
