/*
 * Builds 21 label/value pairs, "0%" through "100%" in steps of 5, for a selector to bind to.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalUI
{
    class InsertLevels : ObservableCollection<KeyValuePair<string, double>>
    {
        public InsertLevels()
        {
            for (int c = 0; c <= 100; c += 5)
            {
                this.Add(new KeyValuePair<string, double>(string.Format("{0}%", c), c));
            }
        }
    }
}
