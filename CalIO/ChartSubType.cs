namespace Cal.CalIO
{
    /// <summary>
    /// The variant a window shows: the hardware kind of a settings window, the display controls
    /// of a display data grid, the colour difference formula or scale of a chart.
    /// </summary>
    public enum ChartSubType
    {
        NONE,
        Colorimeter,
        SignalGenerator,
        SignalAnalyzer,
        LightControl,
        RGB,
        CMS,
        DDC,
        CubeLUT,
        DeltaE76,
        DeltaE00,
        DeltaECMCUV,
        DeltaECMCdc,
        DeltaEDuv,
        DeltaEITPUV,
        DeltaER,
        DeltaERGBScale,
        ErrorAxisRGBYCMYScale,
        LabScale,
        RGBScale,
        dE_76_LAB,
        dE_76_LUV,
        dE_94,
        dE_94_L,
        dE_2000,
        dE_ICTCP_240,
        dE_ICTCP_720
    }
}
