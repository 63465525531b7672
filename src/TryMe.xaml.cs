using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for TryMe.xaml
    /// </summary>
    public partial class TryMe : UserControl
    {
        /// <summary>
        /// It only loads its XAML, which declares no content.
        /// </summary>
        public TryMe()
        {
            InitializeComponent();
        }
    }
}
