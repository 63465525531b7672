namespace Cal.CalIO
{
    /// <summary>
    /// The kind of run a data set or an IO command belongs to.
    /// </summary>
    public enum RunType
    {
        NONE,
        BASE,
        Measure,
        Meter
    }
}
