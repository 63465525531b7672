using System.Windows;
using CalAppPlatform;
using CalMAN_Workflow;

namespace CalUI
{
    public partial class Window1VM
    {
        /// <summary>
        /// Shows the program's log in a window of its own.
        /// </summary>
        public override void ShowLogging()
        {
            new Window { Title = Localizer.LOC("LOGGING"), Width = 700, Height = 500, Owner = Application.Current.MainWindow, Content = new Logging { DataContext = new LoggingWindow() } }.Show();
        }

        /// <summary>
        /// Asks for the password of the design lock in the prompt dialog.
        /// </summary>
        protected override string AskDesignLockPassword()
        {
            var prompt = new PromptDialog(Localizer.LOC("DESIGN_MODE_LOCKED"), Localizer.LOC("DESIGN_LOCK_PASSWORD"));
            return prompt.ShowDialog() == true ? prompt.TextBox1.Text : null;
        }
    }
}
