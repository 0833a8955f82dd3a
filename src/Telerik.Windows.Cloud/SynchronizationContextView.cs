/*
 * Read-only, observable list of synchronized items, with a Guid index for lookup by local storage
 * id. The internal InsertItem, UpdateItem, RemoveItem and Clear methods change it; outside code
 * can only read, enumerate and listen. The ObservableCollection keeps the order and raises change
 * events, which are forwarded with this view as sender. The dictionary must hold exactly the same
 * items as the list. Inserted items are attached to the owner context, and removed or cleared ones
 * are detached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Telerik.Windows.Core.Cloud.Synchronization;

namespace Telerik.Windows.Cloud
{
    public class SynchronizationContextView<T> : IReadOnlyCollection<T>, INotifyCollectionChanged
        where T : ISynchronizableCloudItem
    {
        /// <summary>
        /// Index keyed by LocalStorageId; it holds the same items as localItems, so both must be
        /// changed together.
        /// </summary>
        private Dictionary<Guid, T> dictionaryView;
        /// <summary>
        /// Ordered backing list; its CollectionChanged events are relayed through this view's own
        /// event.
        /// </summary>
        private ObservableCollection<T> localItems;
        private SynchronizationContext<T> owner;

        internal SynchronizationContextView(SynchronizationContext<T> owner)
        {
            this.owner = owner;
            this.localItems = new ObservableCollection<T>();
            this.dictionaryView = new Dictionary<Guid, T>();
            this.localItems.CollectionChanged += this.OnLocalItems_CollectionChanged;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                return this.localItems.Count;
            }
        }

        public T this[int index]
        {
            get
            {
                return this.localItems[index];
            }
        }

        /// <summary>
        /// Enumerates the backing list lazily, so changing the view during enumeration makes the
        /// underlying enumerator throw.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (var item in this.localItems)
	        {
                yield return item;
	        }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var item in this.localItems)
	        {
		        yield return item;
	        }
        }

        internal bool ContainsId(Guid localStorageId)
        {
            return this.dictionaryView.ContainsKey(localStorageId);
        }

        internal void UpdateItem(T item)
        {
            // Throws KeyNotFoundException if the item's LocalStorageId is not in the view;
            // ContainsId can check first.
            T localUpdatedItem = this.dictionaryView[item.LocalStorageId];
            localUpdatedItem.SuspendPropertyChangeTracking();
            // Values are copied onto the existing instance, so the view keeps the same object
            // reference and raises no collection change event. ShouldIgnoreProperty decides which
            // properties are skipped.
            ReflectionHelper.SyncObjectPropertyValues(item, this.dictionaryView[item.LocalStorageId], info => SynchronizationContextView<T>.ShouldIgnoreProperty(info));

            localUpdatedItem.ResumePropertyChangeTracking();
            // The setters marked the item modified; one not modified locally must not count as modified.
            if (!localUpdatedItem.IsObjectModifiedLocally)
            {
                localUpdatedItem.MarkObjectAsNotModified();
            }
        }

        internal void InsertItem(int index, T item)
        {
            // The list insert raises CollectionChanged before the dictionary entry exists. The
            // index must be between 0 and Count, and the LocalStorageId must not already be
            // present, or Add throws.
            this.localItems.Insert(index, item);
            this.dictionaryView.Add(item.LocalStorageId, item);
            // Attaches the owner as the item's synchronization context; RemoveItem and Clear undo
            // this with ResetSynchronizationContext.
            item.InitSynchronizationContext(owner);
        }

        internal void RemoveItem(Guid localStorageId)
        {
            // Linear search of the list by id; an unknown id leaves the view unchanged.
            T itemToRemove = this.localItems.FirstOrDefault(item => item.LocalStorageId == localStorageId);
            if (itemToRemove != null)
            {
                this.localItems.Remove(itemToRemove);
                this.dictionaryView.Remove(itemToRemove.LocalStorageId);
                itemToRemove.ResetSynchronizationContext();
            }
        }

        internal void Clear()
        {
            // Every item is detached before the list is emptied. The list's Clear then raises a
            // single Reset notification.
            foreach (var item in this.localItems)
            {
                item.ResetSynchronizationContext();
            }
            this.localItems.Clear();
            this.dictionaryView.Clear();
        }

        private void OnLocalItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Filter used by UpdateItem during the property copy; true means the property is not
        /// copied.
        /// </summary>
        private static bool ShouldIgnoreProperty(PropertyInfo info)
        {
            //We skipp properties with index parameter (usually the internal backing store of a collection) and properties that cannot be
            //written to. Example: ObservableCollection.Count
            if (info.GetIndexParameters().Length > 0)
            {
                return true;
            }

            if (!info.CanWrite)
            {
                return true;
            }

            // Properties tagged with ReflectionHelperIgnoreAttribute are excluded even when they
            // are writable and not indexed.
            if (info.GetCustomAttribute<ReflectionHelperIgnoreAttribute>() != null)
            {
                return true;
            }

            return false;
        }
    }
}
