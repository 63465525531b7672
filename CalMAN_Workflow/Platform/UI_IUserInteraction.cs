using System.Windows.Forms;

namespace CalAppPlatform
{
    /// <summary>
    /// Messages and questions put to the user.
    /// </summary>
    public static class UI_IUserInteraction
    {
        public static DialogResult GetUserResponse(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, caption, buttons, icon);
        }

        public static void ShowUserMessage(string message, string caption, MessageBoxIcon icon)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
        }
    }
}
