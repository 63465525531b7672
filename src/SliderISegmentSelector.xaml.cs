/*
 * Code-behind for a control for selecting segments: the constructor loads its markup, and two
 * handlers, for combo box selection and for data-context changes, each read the current
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// A control for selecting ISegments.
    /// </summary>
    public partial class SliderISegmentSelector
    {
        /// <summary>
        /// Creates a SliderISegmentSelector.
        /// </summary>
        public SliderISegmentSelector()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object data = this.DataContext;
        }

        private void colorSelector_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object o = this.DataContext;
        }
    }
}
