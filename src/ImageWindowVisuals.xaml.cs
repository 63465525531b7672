using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ImageWindowVisuals.xaml
    /// </summary>
    public partial class ImageWindowVisuals : UserControl
    {
        public ImageWindowVisuals()
        {
            InitializeComponent();
        }
    }
}
