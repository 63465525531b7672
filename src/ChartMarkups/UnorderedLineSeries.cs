/*
 * Line series that plots its active data points in the order they are given, with no sorting. Each
 * point's y is the plot coordinate of the dependent axis maximum minus the point's own coordinate:
 * with a maximum at 300 and a value at 100, y is 200. If that maximum is NaN or infinite, the
 * shape is drawn from no points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;

namespace CalUI.ChartMarkups
{
    class UnorderedLineSeries : LineSeries
    {
        protected override void UpdateShape()
        {
            var max = this.ActualDependentRangeAxis.GetPlotAreaCoordinate(ActualDependentRangeAxis.Range.Maximum).Value;
            Func<DataPoint, Point> selector = (DataPoint dataPoint) =>
            new Point(
            this.ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue).Value,
            max - this.ActualDependentRangeAxis.GetPlotAreaCoordinate(dataPoint.ActualDependentValue).Value);

            IEnumerable<Point> result = Enumerable.Empty<Point>();
            if (CanGraph(max))
            {
                result = this.ActiveDataPoints.Select(selector);
            }
            
            this.UpdateShapeFromPoints(result);
        }

        private bool CanGraph(double value)
        {
            return !(Double.IsNaN(value) || Double.IsNegativeInfinity(value) || Double.IsPositiveInfinity(value) || Double.IsInfinity(value));
        }
    }
}
