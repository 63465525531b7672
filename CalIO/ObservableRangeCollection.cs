using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cal.CalIO
{
    /// <summary>
    /// An observable collection filled from a sequence.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> items) : base(items)
        {
        }

    }
}
