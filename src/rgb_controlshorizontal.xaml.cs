/*
 * Code-behind for a user control that only loads its XAML layout and has no handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for RGB_ControlsHorizontal.xaml
    /// </summary>
    public partial class RGB_ControlsHorizontal : UserControl
    {
        public RGB_ControlsHorizontal()
        {
            InitializeComponent();
        }
    }
}
