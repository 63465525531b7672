/*
 * Print-preview window. Its code-behind only loads the layout defined in its XAML through
 * InitializeComponent, so all other behavior lives in that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization.Charting.Primitives;
using System.Printing;
using Cal.CalIO;
using CalMAN_Workflow;
using System.Windows.Media.Effects;

namespace CalUI
{
    /// <summary>
    /// Interaction Logic for CalPrintPreviewWindow
    /// </summary>
    public partial class CalPrintPreviewWindow
    {
        public CalPrintPreviewWindow()
        {
            InitializeComponent();
        }
    }
}
