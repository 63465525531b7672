/*
 * Code-behind for the two-point auto-calibration setup control; the constructor only loads its
 * XAML markup.
 */
using System.Windows;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for TwoPointAutoCalSetup.xaml
    /// </summary>
    public partial class TwoPointAutoCalSetup : UserControl
    {
        public TwoPointAutoCalSetup()
        {
            InitializeComponent();
        }
    }

}
