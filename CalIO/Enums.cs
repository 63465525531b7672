namespace Cal.CalIO
{
    /// <summary>
    /// Connection state of a meter, source or display response.
    /// </summary>
    public enum HardwareConnectionStatus
    {
        Disconnected,
        Connected,
        UNRESPONSIVE,
        Unlicensed
    }

    /// <summary>
    /// Product IDs of the meters the driver registry knows.
    /// </summary>
    public enum MeterProductID
    {
        Simulated = 1
    }

    /// <summary>
    /// What a MeterCommand asks the meter to do.
    /// </summary>
    public enum MeterCommandTypes
    {
        DarkCal,
        ReadAmbientDarkAdaptationY,
        ReadAmbientDarkAdaptationXYZ
    }

    /// <summary>
    /// How a specialty pattern is laid over the pattern shown before it.
    /// </summary>
    public enum PatternShowTypes
    {
        MostRecentMask
    }

    /// <summary>
    /// The visual kind an interactive display control is shown as.
    /// </summary>
    public enum DisplayControlTypes
    {
        Blank,
        Checkbox,
        Toggle,
        Swatch,
        Monitor,
        Text
    }

    /// <summary>
    /// How a source or display is driven. Sources name Exe and COM, displays EasyRGB and Comm.
    /// </summary>
    public enum ConnectionMethod
    {
        IR,
        Exe,
        COM,
        Socket,
        EasyRGB,
        Comm
    }

    /// <summary>
    /// Which adjustment panel a display control belongs to.
    /// </summary>
    public enum DisplayControlGroup
    {
        DDC,
        RGB,
        CMS,
        Hue
    }
}
