namespace CalAppPlatform
{
    /// <summary>
    /// What the core asks of the user interface: its windows, dialogs and images. Each part of
    /// the core declares the members it calls beside itself.
    /// </summary>
    public partial interface IUI_Provider
    {
    }

    /// <summary>
    /// Holds the user interface the program runs with.
    /// </summary>
    public static class UI_Provider
    {
        public static IUI_Provider Provider { get; set; }
    }
}

namespace CalMAN_Workflow
{
    /// <summary>
    /// The main window of the user interface.
    /// </summary>
    public partial interface IMainUI
    {
    }

    /// <summary>
    /// The main window's hardware status panels.
    /// </summary>
    public partial interface IHardwaresStatusUI
    {
    }
}
