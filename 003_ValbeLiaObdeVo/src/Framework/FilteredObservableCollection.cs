/*
 * A plain ObservableCollection whose RefreshFilter overloads raise a Reset collection-changed
 * event, so listeners re-read the whole list; the class itself neither filters nor changes its
 * items.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace ValbeLia.ObdeVo.Framework
{
    public class FilteredObservableCollection<T> : ObservableCollection<T>
    {
        public void RefreshFilter()
        {
            // Reset says the contents changed in an unspecified way, which makes listeners
            // enumerate the collection again from the start.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RefreshFilter(T changedobject,NotifyCollectionChangedAction action)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public FilteredObservableCollection(IEnumerable<T> collection)
            : base(collection) { }
    }
}
