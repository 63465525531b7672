/*
 * Code-behind for the gamut auto-calibration setup control; the constructor only loads its XAML
 * markup.
 */
using System.Windows;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for GamutAutoCalSetup.xaml
    /// </summary>
    public partial class GamutAutoCalSetup : UserControl
    {
        public GamutAutoCalSetup()
        {
            InitializeComponent();
        }
    }
}
