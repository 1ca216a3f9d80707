// Stand-in for Mvb.Core's collection: a list that tells its changes and the changes of its items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Mvb.Core.Args;

namespace Mvb.Core.Components
{
    /// <summary>
    /// MvbCollection subscribes to PropertyChanged of each added item and unsubscribes on removal,
    /// reporting an item change as Update with the item's index. Every CollectionChanged also
    /// raises Updated as Add, including the single Reset after AddRange, RemoveRange or Reset.
    /// </summary>
    public interface IMvbCollection
    {
        event Action<MvbCollectionUpdateArgs> Updated;
    }

    public class MvbCollection<T> : ObservableCollection<T>, IMvbCollection
    {
        public event Action<MvbCollectionUpdateArgs> Updated;

        public void Reset(IEnumerable<T> items)
        {
            var newItems = items.ToList();
            foreach (var item in Items)
                Unwatch(item);
            Items.Clear();
            AddRange(newItems);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Items.Add(item);
                Watch(item);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Items.Remove(item);
                Unwatch(item);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Watch(item);
        }

        protected override void RemoveItem(int index)
        {
            Unwatch(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in Items)
                Unwatch(item);
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            Updated?.Invoke(new MvbCollectionUpdateArgs { MvbUpdateAction = MvbUpdateAction.Add });
        }

        private void Watch(T item)
        {
            if (item is INotifyPropertyChanged bindable)
                bindable.PropertyChanged += OnItemPropertyChanged;
        }

        private void Unwatch(T item)
        {
            if (item is INotifyPropertyChanged bindable)
                bindable.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Updated?.Invoke(new MvbCollectionUpdateArgs
            {
                MvbUpdateAction = MvbUpdateAction.Update,
                MvbCollectionItemChanged = new MvbCollectionItemChanged { Index = IndexOf((T)sender) }
            });
        }
    }
}
