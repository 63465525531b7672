/*
 * Code-behind for a setup control whose behaviour lives in its XAML; the constructor only loads
 * the markup.
 */
using System.Windows;
using CalMAN_Workflow;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for CreateICC_Setup.xaml
    /// </summary>
    public partial class CreateICC_Setup : UserControl
    {
        public CreateICC_Setup()
        {
            InitializeComponent();
        }
    }
}
