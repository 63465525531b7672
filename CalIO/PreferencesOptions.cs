namespace Cal.CalIO
{
    public partial interface IOptions
    {
        /// <summary>The unit luminance is shown in.</summary>
        LumaUnits LumaUnits { get; set; }

        /// <summary>The unit pattern stimuli are shown in.</summary>
        StimulusUnits StimulusUnits { get; set; }

        /// <summary>The kind of ΔE chart shown.</summary>
        ChartSubType ChartDeltaESubType { get; set; }
    }
}
