/*
 * Code-behind for the gamut saturation setup control; the constructor only loads its XAML markup.
 */
using System.Windows;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for GamutSatAutoCalSetup.xaml
    /// </summary>
    public partial class GamutSatAutoCalSetup : UserControl
    {
        public GamutSatAutoCalSetup()
        {
            InitializeComponent();
        }
    }
}
