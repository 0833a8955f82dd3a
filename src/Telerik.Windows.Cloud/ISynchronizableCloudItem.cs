/*
 * Item that can be kept in step between local storage and a server. It carries a local storage
 * Guid, a synchronization Guid, timestamps and modification flags. It has hooks called around
 * storing and retrieving it locally and a way to copy from another item. Property change tracking
 * can be paused. SynchronizationContextView attaches a context when it inserts the item and
 * detaches it when it removes it.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Core.Cloud.Synchronization;

namespace Telerik.Windows.Cloud
{
    public interface ISynchronizableCloudItem : ISynchronizable, ICloudDataItem
    {
        Guid LocalStorageId { get; set; }
        Guid SynchronizationId { get; set; }
        bool IsDeleted { get; set; }
        DateTime CreatedAt { get; }
        DateTime ModifiedAt { get; }

        bool IsObjectModifiedLocally { get; set; }
        bool IsObjectModified { get; }

        void PrepareForStoringLocally();
        void MarkObjectAsNotModified();
        void OnObjectRetrievedFromLocalDataBase();

        void InitSynchronizationContext(ISynchronizationContext context);
        void ResetSynchronizationContext();

        void SynchWithObject(ISynchronizableCloudItem source);
        void OnItemUpdatedOnServer(Object creationInfo);

        void SuspendPropertyChangeTracking();
        void ResumePropertyChangeTracking();

        IEnumerable<TItem> GetRelatedItems<TItem>() where TItem : ISynchronizableCloudItem;
    }
}
