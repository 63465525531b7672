namespace Cal.CalIO
{
    /// <summary>
    /// A pattern a source can show. The core needs only the window's RGB code values, their
    /// encoding and the window size; the pattern model adds the rest.
    /// </summary>
    public partial interface ISourcePattern
    {
        int RedLevel { get; }
        int GreenLevel { get; }
        int BlueLevel { get; }
        bool Is8Bit { get; }
        bool IsVideoLevel { get; }
        double CommandWindowSize { get; }
    }
}
