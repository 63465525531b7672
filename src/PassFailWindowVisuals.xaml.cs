using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
	/// <summary>
	/// Interaction logic for PassFailWindowVisuals.xaml
	/// </summary>
	public partial class PassFailWindowVisuals : UserControl
	{
		/// <summary>
		/// Holds only an empty grid.
		/// </summary>
		public PassFailWindowVisuals()
		{
			this.InitializeComponent();
		}
	}
}
