namespace Cal.CalIO
{
    /// <summary>
    /// How a blocking-IO status message is shown: plain, with a {t} countdown or with a {r} reads-left count.
    /// </summary>
    public enum BlockingStatusTypes
    {
        Simple,
        TimeRemaining,
        ReadTimeRemaining
    }
}
