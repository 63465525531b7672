using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalUI
{
    /// <summary>
    /// A grid that, with ShowCustomGridLines, draws lines of GridLineBrush and GridLineThickness
    /// along its row and column borders.
    /// </summary>
    public class GridControl : Grid
    {
        public static readonly DependencyProperty GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(GridControl),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty GridLineThicknessProperty = DependencyProperty.Register("GridLineThickness", typeof(double), typeof(GridControl),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ShowCustomGridLinesProperty = DependencyProperty.Register("ShowCustomGridLines", typeof(bool), typeof(GridControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush GridLineBrush
        {
            get { return (Brush)GetValue(GridLineBrushProperty); }
            set { SetValue(GridLineBrushProperty, value); }
        }

        public double GridLineThickness
        {
            get { return (double)GetValue(GridLineThicknessProperty); }
            set { SetValue(GridLineThicknessProperty, value); }
        }

        public bool ShowCustomGridLines
        {
            get { return (bool)GetValue(ShowCustomGridLinesProperty); }
            set { SetValue(ShowCustomGridLinesProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (!ShowCustomGridLines || GridLineThickness <= 0)
                return;
            var pen = new Pen(GridLineBrush, GridLineThickness);
            foreach (double x in ColumnDefinitions.Skip(1).Select(c => c.Offset))
                dc.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
            foreach (double y in RowDefinitions.Skip(1).Select(r => r.Offset))
                dc.DrawLine(pen, new Point(0, y), new Point(ActualWidth, y));
        }
    }
}
