/*
 * An observable collection that inserts each item before the first existing item whose key, from
 * the supplied function, is larger, so keys stay in ascending order. When built with a property
 * name, it also subscribes to each item's PropertyChanged. A change to that property moves the
 * item to its sorted position, and removing the item drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace CalUI
{
    public class SortedObservableCollection<T> :
    ObservableCollection<T>
    {
        private readonly bool usesINotify;
        private readonly Func<T, int> func;
        private readonly string propertyName;

        public SortedObservableCollection(Func<T, int> func) { this.func = func; }

        public SortedObservableCollection(Func<T, int> func, string propertyName)
        {
            this.func = func;
            this.usesINotify = true;
            this.propertyName = propertyName;
        }

        /// <summary>
        /// Items given to this constructor and the next are copied in by the base class without
        /// passing through InsertItem, so they are neither sorted nor watched.
        /// </summary>
        public SortedObservableCollection(Func<T, int> func, IEnumerable<T> collection)
            : base(collection) { this.func = func; }

        public SortedObservableCollection(Func<T, int> func, List<T> list)
            : base(list) { this.func = func; }

        protected override void InsertItem(int index, T item)
        {
            bool found = false;
            for (int ii = 0; ii < Count; ii++)
            {
                // The comparison is strict, so an item goes after existing items with an equal
                // key. For example, inserting key 3 into keys [1,3,5] stops at 5 and gives
                // [1,3,3,5].
                if (func(item) < func(Items[ii]))
                {
                    base.InsertItem(ii, item);
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // When no key is larger, the caller's index is used; Add passes Count, so the item
                // is appended.
                base.InsertItem(index, item);
            }
            // watch for property update of object
            if (item is INotifyPropertyChanged && usesINotify)
            {
                (item as INotifyPropertyChanged).PropertyChanged += SortedObservableCollection_PropertyChanged;
            }
        }

        protected override void RemoveItem(int index)
        {
            T removeItem = Items[index];
            if (removeItem is INotifyPropertyChanged && usesINotify)
            {
                (removeItem as INotifyPropertyChanged).PropertyChanged -= SortedObservableCollection_PropertyChanged;
            }
            base.RemoveItem(index);
        }

        void SortedObservableCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == propertyName)
            {
                if (sender is T)
                {
                    T item = (T)sender;
                    // move the item to its sorted position
                    int oldIndex = Items.IndexOf(item);
                    // orderby is a stable sort, so items with equal keys keep their current order
                    // when the new index is computed.
                    var sorted = from i in Items
                                 orderby func(i)
                                 select i;
                    var newIndex = sorted.ToList().IndexOf(item);
                    if (oldIndex >= 0 && newIndex >= 0)
                    {
                        Move(oldIndex, newIndex);
                    }
                }
            }
        }

    }
}
