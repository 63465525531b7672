using System.Linq;

namespace CalMAN_Workflow
{
    public partial class LayoutCategory
    {
        /// <summary>The number of data histories (IO contexts of measured data) of the category's layouts.</summary>
        public int CalContextCount
        {
            get { return Layouts.Sum(l => l.History.OfType<DataHistory>().Count()); }
        }
    }
}
