/*
 * Supplies a local storage Guid for each item and a resettable synchronization Guid for one item
 * type.
 */
using System;

namespace Telerik.Windows.Cloud
{
    public interface IIdentificatorProvider<T> where T : ISynchronizableCloudItem
    {
        Guid GetLocalStorageGuidForItem(T item);
        Guid GetSynchronizationId();
        void ResetSynchronizationId();
    }
}
