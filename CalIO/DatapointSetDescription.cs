namespace Cal.CalIO
{
    /// <summary>
    /// A set of data points a display can report about itself.
    /// </summary>
    public class DatapointSetDescription
    {
        public string Name { get; set; }
    }
}
