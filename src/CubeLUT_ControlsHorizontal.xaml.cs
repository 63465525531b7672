/*
 * A user control whose code only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using CalAppPlatform;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for CubeLUT_RGB_ControlsHorizontal.xaml
    /// </summary>
    public partial class CubeLUT_ControlsHorizontal : UserControl
    {
        public CubeLUT_ControlsHorizontal()
        {
            InitializeComponent();
        }
    }
}
