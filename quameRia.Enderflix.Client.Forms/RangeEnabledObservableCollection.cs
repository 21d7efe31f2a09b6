/*
 * An ObservableCollection that can append many items while raising a single change notification.
 */
namespace quameRia.Enderflix.Client.Forms
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    public class RangeEnabledObservableCollection<T> : ObservableCollection<T>
    {
        public RangeEnabledObservableCollection()
        {
        }

        public void InsertRange(IEnumerable<T> items)
        {
            // CheckReentrancy throws if the collection is changed from inside a CollectionChanged
            // handler, the same guard the built-in methods use.
            this.CheckReentrancy();
            foreach (T item in items)
            {
                // Adding to the inner Items list skips the per-item events. The one Reset raised
                // afterwards makes bound views reread the whole collection.
                this.Items.Add(item);
            }
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
