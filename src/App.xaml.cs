using System.Windows;

namespace CalUI
{
    /// <summary>
    /// The program's entry: shows the start-up splash screen, then the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
