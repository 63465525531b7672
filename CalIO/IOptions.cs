namespace Cal.CalIO
{
    /// <summary>
    /// The colour-space options an IO context measures with. Members are added by the options model.
    /// </summary>
    public partial interface IOptions
    {
    }
}
