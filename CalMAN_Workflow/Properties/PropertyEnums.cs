namespace CalMAN_Workflow
{
    /// <summary>
    /// How a chart draws its series.
    /// </summary>
    public enum ChartStyle
    {
        Line,
        Lines,
        InteractiveLine,
        PointPlot,
        Column,
        BarPlot,
        Spectrum,
        Filled,
        Fan,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The scale of a chart axis.
    /// </summary>
    public enum AxisType
    {
        Category,
        Linear,
        Log10
    }

    /// <summary>
    /// The direction a chart or grid is laid out in.
    /// </summary>
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// How a data field fits its value into the window.
    /// </summary>
    public enum ScalingTypes
    {
        Stretch,
        Scaling,
        FullSize,
        ShrinkScaleBoth,
        ShrinkScaleHorizontally,
        ShrinkScaleVertically,
        MultiLine,
        MultiLineStretch
    }
}
