using CalAppPlatform;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The remote-control commands of a disc player used as a pattern source.
    /// </summary>
    public enum DVDCommands
    {
        Menu,
        Up,
        Down,
        Left,
        Right,
        Next,
        Prev,
        Enter,
        Play,
        Pause,
        Stop
    }

    /// <summary>
    /// Where a label sits beside what it names.
    /// </summary>
    public enum LabelPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public static class ConvertorHelpers
    {
        /// <summary>
        /// The text shown for a disc command: the "DISC_EDITOR_&lt;command&gt;" entry.
        /// </summary>
        public static string DVDCommandToString(DVDCommands command)
        {
            return Localizer.LOC("DISC_EDITOR_" + command);
        }
    }
}
