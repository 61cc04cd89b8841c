// Stand-in for the vendor's common library (Zalnonor.Common): collection that reports its changes.
using System;
using System.Collections.ObjectModel;

namespace Zalnonor.Common.Objects
{
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(int index, object item)
        {
            this.Index = index;
            this.Item = item;
        }

        public int Index { get; private set; }

        public object Item { get; private set; }
    }

    public class ItemRenamedEventArgs : EventArgs
    {
        public ItemRenamedEventArgs(int index, string oldName, string newName)
        {
            this.Index = index;
            this.OldName = oldName;
            this.NewName = newName;
        }

        public int Index { get; private set; }

        public string OldName { get; private set; }

        public string NewName { get; private set; }
    }

    public class ItemReplacedEventArgs<T> : EventArgs
    {
        public ItemReplacedEventArgs(int index, T oldItem, T newItem)
        {
            this.Index = index;
            this.OldItem = oldItem;
            this.NewItem = newItem;
        }

        public int Index { get; private set; }

        public T OldItem { get; private set; }

        public T NewItem { get; private set; }
    }

    /// <summary>
    /// A collection that raises an event for each item added, removed or replaced; renames and
    /// edits of its items are reported through <see cref="OnItemRenamed"/> and <see cref="OnItemEdited"/>.
    /// </summary>
    public class ElementCollection<T> : Collection<T>
    {
        public event EventHandler<ItemEventArgs> ItemAdded;

        public event EventHandler<ItemEventArgs> ItemRemoved;

        public event EventHandler<ItemRenamedEventArgs> ItemRenamed;

        public event EventHandler<ItemReplacedEventArgs<T>> ItemReplaced;

        public event EventHandler<EventArgs> ItemEdited;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.ItemAdded?.Invoke(this, new ItemEventArgs(index, item));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            this.ItemRemoved?.Invoke(this, new ItemEventArgs(index, item));
        }

        protected override void ClearItems()
        {
            while (this.Count > 0)
            {
                this.RemoveItem(this.Count - 1);
            }
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            this.ItemReplaced?.Invoke(this, new ItemReplacedEventArgs<T>(index, oldItem, item));
        }

        /// <summary>Reports that the item at index was renamed.</summary>
        public void OnItemRenamed(int index, string oldName, string newName)
        {
            this.ItemRenamed?.Invoke(this, new ItemRenamedEventArgs(index, oldName, newName));
        }

        /// <summary>Reports that an item of the collection was edited.</summary>
        public void OnItemEdited(T item)
        {
            this.ItemEdited?.Invoke(item, EventArgs.Empty);
        }
    }
}
