namespace CalMAN_Workflow
{
    /// <summary>
    /// How a child window's text is aligned.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Right,
        Center,
        Justify
    }
}
