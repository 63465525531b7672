/*
 * Shows a text file in a read-only viewer window owned by the application's main window.
 */
namespace CalUI
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Effects;

	/// <summary>
	/// Interaction logic for NIST_Viewer.xaml
	/// </summary>
	public partial class NIST_Viewer : Window
	{
		public NIST_Viewer()
		{
			this.InitializeComponent();
			this.Owner = Application.Current.MainWindow;
			this.Width = 800;
			this.Height = 500;
		}

		public void SetNIST_Path(string path)
		{
			// Loads the file at path into the hosted Windows Forms text box, then makes it
			// borderless, read-only, white and vertically scrollable.
			certBox.LoadFile(path);
			certBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			certBox.ReadOnly = true;
			certBox.BackColor = System.Drawing.Color.White;
			certBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
		}
	}
}
