/*
 * Modal text prompt owned by the main window. The constructor sets the title and prompt text,
 * places the dialog offset from its owner and focuses the input box. OK and Cancel set
 * DialogResult to true or false and close.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for PromptDialog.xaml
	/// </summary>
	public partial class PromptDialog : Window
	{
        public PromptDialog(string title, string text)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

            // Places the dialog 150 down and 100 right of the owner's top-left corner rather than
            // centring it; Owner must already exist.
            Top = Owner.Top + 150;
            Left = Owner.Left + 100;
            this.Prompt.Text = text;
            this.Title = title;
            this.TextBox1.Focus();
        }

        /// <summary>
        /// Call before showing to get a fixed eight-line box that wraps and takes Enter as a
        /// newline.
        /// </summary>
        public void SetMultiLineMode()
        {
            TextBox1.AcceptsReturn = true;
            TextBox1.TextWrapping = TextWrapping.Wrap;
            TextBox1.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextBox1.MinLines = 8;
            TextBox1.MaxLines = 8;
        }
		
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			this.Close();
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			this.Close();
		}
	}
}
