using System.Windows.Forms;

namespace CalAppPlatform
{
    /// <summary>
    /// Shows messages and puts questions to the user.
    /// </summary>
    public interface IUserInteraction
    {
        void ShowUserMessage(string message, string caption, MessageBoxIcon boxIcon);
        DialogResult GetUserResponse(string message, string caption, MessageBoxButtons buttonOptions, MessageBoxIcon boxIcon);
    }

    /// <summary>
    /// Messages and questions put to the user, through the interaction the user interface
    /// registered (message boxes until one is).
    /// </summary>
    public static class UI_IUserInteraction
    {
        public static IUserInteraction Interaction { get; set; }

        public static DialogResult GetUserResponse(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (Interaction != null)
            {
                return Interaction.GetUserResponse(message, caption, buttons, icon);
            }
            return MessageBox.Show(message, caption, buttons, icon);
        }

        public static void ShowUserMessage(string message, string caption, MessageBoxIcon icon)
        {
            if (Interaction != null)
            {
                Interaction.ShowUserMessage(message, caption, icon);
                return;
            }
            MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
        }
    }
}
