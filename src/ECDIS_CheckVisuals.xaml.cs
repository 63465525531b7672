/*
 * Code-behind for a user control whose only code is a constructor that loads its markup through
 * InitializeComponent.
 */
using Cal.CalIO;
using CalMAN_Workflow;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for ECDIS_CheckVisuals.xaml
    /// </summary>
    public partial class ECDIS_CheckVisuals : UserControl
    {
        public ECDIS_CheckVisuals()
        {
            InitializeComponent();
        }
    }
}
