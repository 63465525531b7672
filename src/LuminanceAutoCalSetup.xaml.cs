/*
 * Code-behind for the luminance auto-calibration setup control; the constructor only loads its
 * XAML markup.
 */
using System.Windows;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for luminanceautocalsetup.xaml
    /// </summary>
    public partial class LuminanceAutoCalSetup : UserControl
    {
        public LuminanceAutoCalSetup()
        {
            InitializeComponent();
        }
    }
}
