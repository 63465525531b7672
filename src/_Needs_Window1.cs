// Stands in for the report pages' ItemsControl that Window1.xaml is to name
// "ReportPagesItemsControl" (reports area); delete this file when it does.
using System.Windows.Controls;

namespace CalUI
{
    public partial class Window1
    {
        internal ItemsControl ReportPagesItemsControl
        {
            get { return FindName("ReportPagesItemsControl") as ItemsControl ?? new ItemsControl(); }
        }
    }
}
