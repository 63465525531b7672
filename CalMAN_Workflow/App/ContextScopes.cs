namespace CalMAN_Workflow
{
    /// <summary>
    /// Which hardware a view works on: the application-wide hardware (Global) or the hardware of
    /// its own workflow context.
    /// </summary>
    public enum ContextScopes
    {
        NONE,
        Global,
        Local,
        Group,
        Source,
        Display,
        Environment
    }
}
