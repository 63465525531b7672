using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// The base of the charts that draw the target and measured series of their view model: a
    /// change of either list rebuilds its series, unless the view model is being replaced. A
    /// list not set reads as empty.
    /// </summary>
    public abstract class BaseChart : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty TargetSeriesDataProperty = DependencyProperty.Register("TargetSeriesData", typeof(List<SeriesBindingInfo>), typeof(BaseChart),
            new PropertyMetadata(null, (d, e) => ((BaseChart)d).SeriesDataChanged(true)));

        public static readonly DependencyProperty MeasuredSeriesDataProperty = DependencyProperty.Register("MeasuredSeriesData", typeof(List<SeriesBindingInfo>), typeof(BaseChart),
            new PropertyMetadata(null, (d, e) => ((BaseChart)d).SeriesDataChanged(false)));

        public event PropertyChangedEventHandler PropertyChanged;

        public List<SeriesBindingInfo> TargetSeriesData
        {
            get { return (List<SeriesBindingInfo>)GetValue(TargetSeriesDataProperty) ?? new List<SeriesBindingInfo>(); }
            set { SetValue(TargetSeriesDataProperty, value); }
        }

        public List<SeriesBindingInfo> MeasuredSeriesData
        {
            get { return (List<SeriesBindingInfo>)GetValue(MeasuredSeriesDataProperty) ?? new List<SeriesBindingInfo>(); }
            set { SetValue(MeasuredSeriesDataProperty, value); }
        }

        /// <summary>
        /// Set while the chart's view model is being replaced; the series are then rebuilt once,
        /// after the change.
        /// </summary>
        public bool ChartVMChanging { get; protected set; }

        /// <summary>
        /// Rebuilds the target series from TargetSeriesData.
        /// </summary>
        protected abstract void ResetTargetSeriesData();

        /// <summary>
        /// Rebuilds the measured series from MeasuredSeriesData.
        /// </summary>
        protected abstract void ResetMeasuredSeriesData();

        /// <summary>
        /// Detaches a series from its data, so a removed series no longer follows it.
        /// </summary>
        protected void UnBindSeries(ISeries series)
        {
            if (series is DefinitionSeries)
            {
                BindingOperations.ClearBinding(((DefinitionSeries)series).SeriesDefinitions[0], SeriesDefinition.ItemsSourceProperty);
            }
            else if (series is DataPointSeries)
            {
                BindingOperations.ClearBinding((DataPointSeries)series, DataPointSeries.ItemsSourceProperty);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SeriesDataChanged(bool target)
        {
            if (ChartVMChanging)
            {
                return;
            }
            if (target)
            {
                ResetTargetSeriesData();
            }
            else
            {
                ResetMeasuredSeriesData();
            }
        }
    }
}
