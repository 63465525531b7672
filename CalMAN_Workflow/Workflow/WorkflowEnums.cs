namespace CalMAN_Workflow
{
    /// <summary>
    /// What a workflow is saved or restored with: Full keeps its data histories, XML_Workflow is
    /// the design alone (copies, workflow files), WF_FOLDER a workflow taken from the workflow
    /// folder.
    /// </summary>
    public enum WorkflowSaveRestoreTypes
    {
        None,
        Full,
        XML_Workflow,
        WF_FOLDER
    }

    /// <summary>
    /// What the main window shows.
    /// </summary>
    public enum WindowDisplayModes
    {
        Designer,
        Editor,
        Report,
        ReportMode
    }

    /// <summary>
    /// The state of a child window or floating window.
    /// </summary>
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized,
        Restored
    }

    /// <summary>
    /// What a child-window request asks of the main window: open the given panel, or show the
    /// properties (Main) or help (GenericHelp) of the active element.
    /// </summary>
    public enum ChildWindowRequestType
    {
        Main,
        GenericHelp,
        Open
    }

    /// <summary>
    /// The kinds of child window a layout can hold; EndOfList stands for none.
    /// </summary>
    public enum ChildWindowTypes
    {
        Button,
        Slider,
        Image,
        DataField,
        Label,
        LineChart,
        BarChart,
        ScatterChart,
        XY_Chart,
        RadarChart,
        CorrelationChart,
        ColorSweepChart,
        BoxPlot,
        HistogramChart,
        StackedBarChart,
        SpectrumChart,
        _1931_Chart,
        _1931_3D_Chart,
        _1931_Editor,
        HueSatLum_Editor,
        RGB_Editor,
        PatternWindow,
        MeasSequence,
        RelMeasSequence,
        DataGrid,
        DisplayDataGrid,
        PassFail,
        Preferences,
        Logging,
        LicenseSettings,
        HardwareSettings,
        DisplayMatchingEditor,
        GamutTargetEditor,
        ProfileMeterControl,
        Disc_IR_Editor,
        ICC_Creator,
        rTextWindow,
        ColorComparatorWindow,
        UniformityWindow,
        ANSIWindow,
        dECrossCheckWindow,
        ECDISWindow,
        ColorSpaceVector,
        GammaColumns,
        EndOfList
    }

    /// <summary>
    /// What an option check box stands for.
    /// </summary>
    public enum CheckBoxTypes
    {
        DesignMode,
        ShowGrid,
        EditMode,
        ReadOnly,
        ExpandLevels,
        IsForCalibration,
        UseDarkBackgroundColor,
        ShowDifferenceNumbers,
        MaximizeDifference
    }

    /// <summary>
    /// The built-in images a workflow's buttons use.
    /// </summary>
    public enum WorkflowImageTypes
    {
        Button,
        LeftButton,
        RightButton,
        Measure_1D,
        Measure_2D,
        Measure_3D,
        Measure_3DOnly,
        Measure_Continuous,
        Measure_CCT,
        Measure_Chromaticity,
        Measure_Luma,
        Measure_XYZ,
        StopButton,
        HelpButton,
        Commit,
        AutoCal,
        FWDCal,
        BCKCal,
        CrossLogo,
        Delete
    }
}
