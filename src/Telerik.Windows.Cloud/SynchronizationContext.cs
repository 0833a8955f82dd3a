/*
 * Keeps a local store of T items and a cloud service in step, and mirrors every stored change into
 * an in-memory view. A full run reads the last synchronization date from local storage, can load
 * the local database into the view, then runs the deletion, download and upload phases in that
 * fixed order, and finally stores the newest server modification date for the next run.
 * Single-item synchronization and the add, update and delete calls go through shared helpers that
 * write storage first and the view second. One isSynchronizing flag keeps runs, filter changes and
 * resets apart, and failures are rethrown as SynchronizationException carrying the progress
 * reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// T must implement ISynchronizableCloudItem so that ids, modification dates and change flags
    /// can be read. Methods taking ISynchronizableCloudItem cast it to T, so an item of another
    /// type fails with InvalidCastException.
    /// </summary>
    public class SynchronizationContext<T> : ISynchronizationContext, ISynchronizable
        where T: ISynchronizableCloudItem
    {
        /// <summary>
        /// Supplies the local storage key for items entering storage and the synchronization id
        /// that is stamped on uploaded items, passed to downloads and written to log messages.
        /// </summary>
        private readonly IIdentificatorProvider<T> identificatorProvider;

        /// <summary>
        /// Holds the persisted items and, keyed by the content type name of T, the date of the last
        /// successful full run.
        /// </summary>
        private readonly ILocalStorage<T> localStorage;

        private readonly ICloudService<T> cloudService;

        /// <summary>
        /// Created in the constructor around this context. DeleteItemsLocally, UpdateItemsLocally,
        /// StoreItemsLocally and ReadLocalDatabase keep it in step with storage.
        /// </summary>
        private readonly SynchronizationContextView<T> view;

        /// <summary>
        /// Taken only around writes of isSynchronizing.
        /// </summary>
        private readonly object SYNC_LOCK = new object();

        /// <summary>
        /// Set from the start of a run until its finally block. Both synchronize methods, the
        /// filter setter and ResetAsync throw InvalidOperationException while it is set. AddAsync,
        /// UpdateAsync and DeleteAsync do not check it.
        /// </summary>
        private bool isSynchronizing = false;

        /// <summary>
        /// When null, the server is queried without a filter. Otherwise it is passed to both the id
        /// listing in the deletion phase and the modified-items query in the download phase.
        /// </summary>
        private Expression<Func<T, bool>> synchronizationFilter;

        /// <summary>
        /// Read at each collision, where both sides changed an item and the server copy is newer.
        /// PreferServer copies server data into the local item. PreferLocal acts only in
        /// single-item synchronization. Any other value leaves the item as it is.
        /// </summary>
        private CollisionResolutionMode resolutionMode;

        /// <summary>
        /// Backing delegate for SynchronizationEvent, combined and removed through the accessors
        /// below without locking.
        /// </summary>
        private EventHandler<SynchronizationEventArgs> synchronizationEvent;

        /// <summary>
        /// The view is created last because it receives this context.
        /// </summary>
        internal SynchronizationContext(ICloudService<T> cloudService, ILocalStorage<T> localStorage, IIdentificatorProvider<T> identificatorProvider)
        {
            this.identificatorProvider = identificatorProvider;

            this.cloudService = cloudService;

            this.localStorage = localStorage;

            this.view = new SynchronizationContextView<T>(this);
        }

        /// <summary>
        /// Handlers run synchronously on the thread of the operation for every log message. An
        /// exception from a handler travels into that operation.
        /// </summary>
        public event EventHandler<SynchronizationEventArgs> SynchronizationEvent
        {
            add
            {
                this.synchronizationEvent = (EventHandler<SynchronizationEventArgs>)Delegate.Combine(this.synchronizationEvent, value);
            }
            remove
            {
                this.synchronizationEvent = (EventHandler<SynchronizationEventArgs>)Delegate.Remove(this.synchronizationEvent, value);
            }
        }

        /// <summary>
        /// May be changed between or during runs, because it is read afresh at each collision.
        /// </summary>
        public CollisionResolutionMode ResolutionMode
        {
            get
            {
                return this.resolutionMode;
            }
            set
            {
                this.resolutionMode = value;
            }
        }

        /// <summary>
        /// Passes through the queryable of local storage. It does not read the view.
        /// </summary>
        public IQueryable<T> LocalDatabase
        {
            get
            {
                return this.localStorage.LocalDatabase;
            }
        }

        public SynchronizationContextView<T> View
        {
            get
            {
                return this.view;
            }
        }

        public bool IsSynchronizing
        {
            get
            {
                return this.isSynchronizing;
            }
        }

        /// <summary>
        /// Changes are refused during a run, so the deletion and download phases of one run query
        /// the server with the same filter.
        /// </summary>
        public Expression<Func<T, bool>> SynchronizationFilter
        {
            get
            {
                return this.synchronizationFilter;
            }
            set
            {
                if (this.isSynchronizing)
                {
                    throw new InvalidOperationException("Cannot set SynchronizationFilter while synchronizing");
                }
                
                if (this.synchronizationFilter != value)
                {
                    this.synchronizationFilter = value;
                }
            }
        }

        /// <summary>
        /// Chooses one of four paths. The first test is whether the item has a server id, where an
        /// empty GetId means it was never created on the server. The second is IsDeleted. Only the
        /// Synchronization stage wraps the whole call, and each path opens its own inner stage. The
        /// last sync date is neither read nor stored here.
        /// </summary>
        async Task<SynchronizationProgress> ISynchronizationContext.SynchronizeItemAsync(ISynchronizableCloudItem item)
        {
            // The flag is read outside the lock. The lock only surrounds the write below.
            if (this.isSynchronizing)
            {
                throw new InvalidOperationException("Cannot call Synchronize until the previous synchronization operation is finished");
            }

            lock (this.SYNC_LOCK)
            {
                this.isSynchronizing = true;
            }

            SynchronizationProgress progress = new SynchronizationProgress();
            progress.BeginStage(SynchronizationStage.Synchronization);

            try
            {
                // An empty server id means the server holds no copy of this item.
                if (item.GetId() == Guid.Empty)
                {
                    // Deleted before it ever reached the server, so there is nothing to delete
                    // remotely, and it is only removed from storage and the view.
                    if (item.IsDeleted)
                    {
                        progress.BeginStage(SynchronizationStage.DeletingLocalItems);
                        await this.DeleteItemsLocally(new T[] { (T)item }, progress);
                        progress.EndStage(SynchronizationStage.DeletingLocalItems);
                    }
                    else
                    {
                        progress.BeginStage(SynchronizationStage.CreatingLocalItemsOnServer);
                        // Stamped before creation so the server copy carries the current
                        // synchronization id. The same value is passed to GetAllItemsAsync in the
                        // download phase.
                        item.SynchronizationId = this.identificatorProvider.GetSynchronizationId();
                        T[] localItemArray = new T[] { (T)item };
                        await this.cloudService.CreateAsync(localItemArray, progress);
                        // The item, as left after CreateAsync, is written back to storage and the
                        // view.
                        await this.UpdateItemsLocally(localItemArray, progress);
                        progress.EndStage(SynchronizationStage.CreatingLocalItemsOnServer);
                    }
                }
                else
                {
                    if (item.IsDeleted)
                    {
                        T[] localItemArray = new T[] { (T)item };
                        progress.BeginStage(SynchronizationStage.DeletingLocalItemsOnServer);
                        // The server delete runs first. If it throws, the local removal below is
                        // skipped and the local copy stays flagged deleted.
                        await this.cloudService.DeleteAsync(localItemArray, progress);
                        await this.DeleteItemsLocally(localItemArray, progress);
                        progress.EndStage(SynchronizationStage.DeletingLocalItemsOnServer);
                    }
                    else
                    {
                        progress.BeginStage(SynchronizationStage.UpdatingLocalItemsOnServer);
                        // The current server copy is fetched so its ModifiedAt can be compared
                        // with the local one.
                        T serverItem = await this.cloudService.GetItemAsync(item.GetId());
                        if (item.IsObjectModifiedLocally)
                        {
                            // A collision exists only when the server copy is strictly newer. For
                            // example, a local edit at 10:00 against a server copy from 10:05 is a
                            // collision, while a server copy from 09:55 sends the local edit up
                            // through the else branch.
                            if (serverItem.ModifiedAt > item.ModifiedAt)
                            {
                                // Change tracking is suspended while server values are copied, so
                                // the copy itself does not mark the item as modified. The flag is
                                // then cleared explicitly before the item is stored.
                                if (this.resolutionMode == CollisionResolutionMode.PreferServer)
                                {
                                    item.SuspendPropertyChangeTracking();
                                    item.SynchWithObject(serverItem);
                                    item.ResumePropertyChangeTracking();
                                    item.IsObjectModifiedLocally = false;
                                    await this.UpdateItemsLocally(new T[] { (T)item }, progress);
                                }
                                else if (this.resolutionMode == CollisionResolutionMode.PreferLocal)
                                {
                                    // Local values are copied into the server object, which is
                                    // then uploaded and stored. From here on, storage and the view
                                    // hold that object rather than the instance that was passed
                                    // in.
                                    serverItem.SynchWithObject(item);
                                    // The server copy stands in for the local record from here on, so it takes its local key.
                                    serverItem.LocalStorageId = item.LocalStorageId;
                                    serverItem.SynchronizationId = this.identificatorProvider.GetSynchronizationId();
                                    T[] serverItemArray = new T[] { serverItem };
                                    await this.cloudService.UpdateAsync(serverItemArray, progress);
                                    await this.UpdateItemsLocally(serverItemArray, progress);
                                }
                            }
                            else
                            {
                                // The server copy is not newer, so the local edit is uploaded as
                                // it is and then written back.
                                T[] localItemArray = new T[] { (T)item };
                                item.SynchronizationId = this.identificatorProvider.GetSynchronizationId();
                                await this.cloudService.UpdateAsync(localItemArray, progress);
                                await this.UpdateItemsLocally(localItemArray, progress);
                            }
                        }
                        else
                        {
                            // An unmodified item is refreshed only when the server copy is
                            // strictly newer. With equal dates nothing is written.
                            if (item.ModifiedAt < serverItem.ModifiedAt)
                            {
                                item.SuspendPropertyChangeTracking();
                                item.SynchWithObject(serverItem);
                                item.ResumePropertyChangeTracking();
                                await this.UpdateItemsLocally(new T[] { (T)item }, progress);
                            }
                        }

                        progress.EndStage(SynchronizationStage.UpdatingLocalItemsOnServer);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a bad cast of the item to T, reaches the caller as
                // SynchronizationException with the stages begun so far.
                throw new SynchronizationException(progress, e);
            }
            finally
            {
                // Runs on success and failure alike, so a failed call still closes the
                // Synchronization stage and allows the next run.
                progress.EndStage(SynchronizationStage.Synchronization);
                lock (this.SYNC_LOCK)
                {
                    this.isSynchronizing = false;
                }
            }

            return progress;
        }

        /// <summary>
        /// A call with no arguments binds here rather than to the overload below, because C#
        /// prefers the candidate that needs no default filled in. Such calls therefore include
        /// LoadLocalDatabase, which that overload's default does not.
        /// </summary>
        public async Task<SynchronizationProgress> SynchronizeAsync()
        {
            return await this.SynchronizeAsync(SynchronizationOperationFlags.Download | SynchronizationOperationFlags.Delete | SynchronizationOperationFlags.Upload | SynchronizationOperationFlags.LoadLocalDatabase);
        }

        /// <summary>
        /// The flags choose which phases run. The phases always run in the order load, delete,
        /// download, upload, whatever order the flags were combined in. The sync date is read at
        /// the start, can be raised only by the download phase, and is stored at the end even when
        /// Download is not requested, in which case it goes back unchanged.
        /// </summary>
        public async Task<SynchronizationProgress> SynchronizeAsync(SynchronizationOperationFlags stagesToPerform = SynchronizationOperationFlags.Download | SynchronizationOperationFlags.Delete | SynchronizationOperationFlags.Upload)
        {
            if (this.isSynchronizing)
            {
                throw new InvalidOperationException("Cannot call Synchronize until the previous synchronization operation is finished");
            }
            
            // Raised before the try, so an exception from a handler here leaves the method
            // unwrapped and with the flag still clear.
            this.OnSynchronizationEvent("Synchronization started: ", LogEventType.SynchronizationMessage);
            lock (this.SYNC_LOCK)
            {
                this.isSynchronizing = true;
            }
            
            SynchronizationProgress progress = new SynchronizationProgress();
            try
            {
                progress.BeginStage(SynchronizationStage.Synchronization);
                // The date must be read before the download phase, which queries items modified
                // after it.
                await this.InitSynchronizationDates(progress);

                if ((stagesToPerform & SynchronizationOperationFlags.LoadLocalDatabase) != 0)
                {
                    await ReadLocalDatabase(progress);
                }

                if ((stagesToPerform & SynchronizationOperationFlags.Delete) != 0)
                {
                    await this.PerformDeletionProcedures(progress);
                }
                if ((stagesToPerform & SynchronizationOperationFlags.Download) != 0)
                {
                    await this.PerformDownloadProcedures(progress);
                }
                // Upload comes after download, so local edits kept through collision resolution
                // are pushed last and overwrite the server copy.
                if ((stagesToPerform & SynchronizationOperationFlags.Upload) != 0)
                {
                    await this.PerformUploadProcedures(progress);
                }

                this.OnSynchronizationEvent("Start: store latest sync date: ", LogEventType.SynchronizationMessage);
                // Reached only when every requested phase succeeded. After a failure, the previous
                // date stays and the next run downloads the same range again.
                await this.StoreSynchronizationDates(progress);
                progress.EndStage(SynchronizationStage.Synchronization);
                this.OnSynchronizationEvent("End: store latest sync date: ", LogEventType.SynchronizationMessage);
            }
            catch (Exception e)
            {
                // A failure while reporting (a handler, or reading the id) must not replace the original error.
                try
                {
                    this.OnSynchronizationEvent(string.Format("Synchronization exception: {0}. ID: {1}", e.Message, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationErrorMessage);
                }
                finally
                {
                    // Throwing from the finally block makes the wrapped exception the one that
                    // leaves, even if the reporting call above threw.
                    throw new SynchronizationException(progress, e);
                }
            }
            finally
            {
                // Runs on success and failure. By C# rules, an exception from a handler of the
                // finished event would replace one already on its way out.
                lock (this.SYNC_LOCK)
                {
                    this.isSynchronizing = false;
                }
                this.OnSynchronizationEvent("Synchronization finished: ", LogEventType.SynchronizationMessage);
            }

            return progress;
        }

        /// <summary>
        /// Storing DateTime.MinValue makes the next download ask for every item modified after that
        /// date, which means all of them. Local items and the view are left untouched.
        /// </summary>
        public async Task ResetAsync()
        {
            if (this.isSynchronizing)
            {
                throw new InvalidOperationException("Reset cannot be executed while synchronizing.");
            }

            await this.localStorage.StoreLatestSyncDate(ReflectionHelper.GetContentTypeNameForType(typeof(T)), DateTime.MinValue);
            this.identificatorProvider.ResetSynchronizationId();
        }

        /// <summary>
        /// Only adds the item to storage and the view under a key from the provider. No server call
        /// is made here.
        /// </summary>
        public async Task AddAsync(ISynchronizableCloudItem item)
        {
            SynchronizationProgress progress = new SynchronizationProgress();

            // A non-empty key means the item already belongs to storage, so adding it twice is
            // refused.
            if (item.LocalStorageId != Guid.Empty)
            {
                throw new InvalidOperationException("Item has been stored locally already");
            }
            
            try
            {
                item.LocalStorageId = this.identificatorProvider.GetLocalStorageGuidForItem((T)item);

                this.OnSynchronizationEvent("Start: add new item externally: " + item.LocalStorageId, LogEventType.ExternalModificationMessage);

                progress.BeginStage(SynchronizationStage.CreatingItemsLocally);
                await this.StoreItemsLocally(new T[] { (T)item }, progress);
                progress.EndStage(SynchronizationStage.CreatingItemsLocally);

                this.OnSynchronizationEvent("End: add new item externally: " + item.LocalStorageId, LogEventType.ExternalModificationMessage);
            }
            catch (Exception e)
            {
                // The key is cleared again on failure, so the same item passes the check above on
                // a retry.
                item.LocalStorageId = Guid.Empty;
                throw new SynchronizationException(progress, e);
            }
        }

        /// <summary>
        /// Writes the item as it is to storage and the view. IsObjectModifiedLocally is not set
        /// here, so the item is stored with whatever flags it already carries.
        /// </summary>
        public async Task UpdateAsync(ISynchronizableCloudItem item)
        {
            SynchronizationProgress progress = new SynchronizationProgress();

            // An item without a local key was never added or loaded into this context.
            if (item.LocalStorageId == Guid.Empty)
            {
                throw new InvalidOperationException("Item is not part of the current context");
            }

            try
            {
                this.OnSynchronizationEvent("Start: update new item externally: " + item.LocalStorageId, LogEventType.ExternalModificationMessage);

                progress.BeginStage(SynchronizationStage.UpdatingItemsLocally);
                await this.UpdateItemsLocally(new T[] { (T)item }, progress);
                progress.EndStage(SynchronizationStage.UpdatingItemsLocally);

                this.OnSynchronizationEvent("End: update new item externally: " + item.LocalStorageId, LogEventType.ExternalModificationMessage);
            }
            catch (Exception e)
            {
                throw new SynchronizationException(progress, e);
            }
        }

        /// <summary>
        /// Performs a soft delete: the item is flagged and stored, and stays in storage until a
        /// deletion phase or single-item synchronization removes it. An item that is already
        /// flagged returns at once, without events or storage calls.
        /// </summary>
        public async Task DeleteAsync(ISynchronizableCloudItem item)
        {
            SynchronizationProgress progress = new SynchronizationProgress();
            if (!item.IsDeleted)
            {
                item.IsDeleted = true;
            }
            else
            {
                return;
            }

            try
            {
                this.OnSynchronizationEvent("Start: delete item externally: " + item.LocalStorageId, LogEventType.ExternalModificationMessage);

                progress.BeginStage(SynchronizationStage.MarkingItemsAsDeleted);
                await this.UpdateItemsLocally(new T[] { (T)item }, progress);
                progress.EndStage(SynchronizationStage.MarkingItemsAsDeleted);

                this.OnSynchronizationEvent("End: delete item externally: " + item.LocalStorageId, LogEventType.ExternalModificationMessage);
            }
            catch (Exception e)
            {
                // The mark is rolled back on failure, so the delete can be called again.
                item.IsDeleted = false;
                throw new SynchronizationException(progress, e);
            }
        }

        /// <summary>
        /// Items never added to this context report Unknown. Otherwise the state is read from the
        /// stored copy: one flagged deleted gives ScheduledForDeletion, none gives Deleted, an empty
        /// server id gives ScheduledForUpload, and otherwise the deleted and modified flags decide.
        /// </summary>
        public async Task<SynchronizationState> GetSynchronizationStateAsync(ISynchronizableCloudItem item)
        {
            SynchronizationState state = SynchronizationState.Unknown;

            if (item.LocalStorageId == Guid.Empty)
            {
                return state;
            }

            // The stored copy is looked up by the item's server id, not by LocalStorageId.
            T localItem = await this.localStorage.GetItemAsync(item.GetId());

            if (localItem == null)
            {
                // The lookup skips rows flagged deleted; such a row waits for the next synchronization.
                state = (await this.localStorage.GetAllDeletedItemsAsync()).Any(i => i.GetId() == item.GetId()) ? SynchronizationState.ScheduledForDeletion : SynchronizationState.Deleted;
            }
            else if (localItem.GetId() == Guid.Empty)
            {
                state = SynchronizationState.ScheduledForUpload;
            }
            else if (localItem.IsObjectModifiedLocally && !localItem.IsDeleted)
            {
                state = SynchronizationState.Modified;
            }
            else if (!localItem.IsObjectModifiedLocally && !localItem.IsDeleted)
            {
                state = SynchronizationState.NotModified;
            }
            else if (localItem.IsDeleted)
            {
                state = SynchronizationState.ScheduledForDeletion;
            }

            return state;
        }

        private async Task InitSynchronizationDates(SynchronizationProgress progress)
        {
            // The date is kept per content type name of T, so contexts for different item types
            // keep separate dates.
            progress.LatestSyncDate = await this.localStorage.GetLatestSyncDate(ReflectionHelper.GetContentTypeNameForType(typeof(T)));
        }

        private async Task StoreSynchronizationDates(SynchronizationProgress progress)
        {
            // The ticks are copied and the kind is set to Local without conversion. For example, a
            // UTC value of 12:00 is stored as a local 12:00.
            await this.localStorage.StoreLatestSyncDate(ReflectionHelper.GetContentTypeNameForType(typeof(T)), new DateTime(progress.LatestSyncDate.Ticks, DateTimeKind.Local));
        }

        /// <summary>
        /// Appends each stored item whose key is not yet in the view. Repeated loads therefore add
        /// no duplicates.
        /// </summary>
        private async Task ReadLocalDatabase(SynchronizationProgress progress)
        {
            progress.BeginStage(SynchronizationStage.LoadingLocalDataBase);
            IEnumerable<T> localItems = await this.localStorage.GetAllItemsAsync();
            foreach (T item in localItems)
            {
                if (!this.view.ContainsId(item.LocalStorageId))
                {
                    this.view.InsertItem(this.view.Count, item);
                }
            }
            progress.EndStage(SynchronizationStage.LoadingLocalDataBase);
        }

        /// <summary>
        /// Only PreferServer acts here, overwriting the local item with change tracking suspended
        /// and clearing its flag. Under any other mode the local item stays flagged modified, and
        /// if Upload runs in the same call it then overwrites the server copy.
        /// </summary>
        private async Task ResolveItemToItemCollision(T localItem, T cloudItem, SynchronizationProgress progress)
        {
            if (this.resolutionMode == CollisionResolutionMode.PreferServer)
            {
                localItem.SuspendPropertyChangeTracking();
                localItem.SynchWithObject(cloudItem);
                localItem.ResumePropertyChangeTracking();
                this.OnSynchronizationEvent(string.Format("       Start: overrwriting local item with server data: {0}. SID: {1}", cloudItem.GetId(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                localItem.IsObjectModifiedLocally = false;
                await this.UpdateItemsLocally(new T[] { localItem }, progress);
                this.OnSynchronizationEvent(string.Format("       End: overrwriting local item with server data: {0}. SID: {1}", cloudItem.GetId(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
            }
        }

        /// <summary>
        /// Storage is changed first. If that throws, the view is left as it was. View entries are
        /// removed by LocalStorageId.
        /// </summary>
        private async Task DeleteItemsLocally(IEnumerable<T> items, SynchronizationProgress progress)
        {
            await this.localStorage.DeleteAsync(items, progress);
            foreach (T item in items)
            {
                this.view.RemoveItem(item.LocalStorageId);
            }
        }

        /// <summary>
        /// Storage first, then the view, so the view never shows a write that storage refused.
        /// </summary>
        private async Task UpdateItemsLocally(IEnumerable<T> items, SynchronizationProgress progress)
        {
            await this.localStorage.UpdateAsync(items, progress);
            foreach (T item in items)
            {
                this.view.UpdateItem(item);
            }
        }

        /// <summary>
        /// Appends each stored item to the end of the view. Unlike ReadLocalDatabase, it does not
        /// check for keys already present.
        /// </summary>
        private async Task StoreItemsLocally(IEnumerable<T> items, SynchronizationProgress progress)
        {
            await this.localStorage.StoreAsync(items, progress);

            foreach (T item in items)
            {
                this.view.InsertItem(this.view.Count, item);
            }
        }

        private void OnSynchronizationEvent(string message, LogEventType type)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            EventHandler<SynchronizationEventArgs> handler = this.synchronizationEvent;
            if (handler != null)
            {
                handler(this, new SynchronizationEventArgs(message, type));
            }
        }

        /// <summary>
        /// The order is: local copies of items gone from the server, then locally flagged deletions
        /// pushed to the server, then flagged items removed only locally. Each step opens its own
        /// progress stage.
        /// </summary>
        private async Task PerformDeletionProcedures(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("Start: analyze server deleted items: ", LogEventType.SynchronizationMessage);
            await this.DeleteItemsRemovedOnServer(progress);
            this.OnSynchronizationEvent("End: analyze server deleted items: ", LogEventType.SynchronizationMessage);

            this.OnSynchronizationEvent("Start: delete scheduled local items: ", LogEventType.SynchronizationMessage);
            await this.DeleteScheduledItems(progress);
            this.OnSynchronizationEvent("End: delete scheduled local items: ", LogEventType.SynchronizationMessage);

            this.OnSynchronizationEvent("Start: delete scheduled local only items: ", LogEventType.SynchronizationMessage);
            await this.DeleteLocalOnlyItems(progress);
            this.OnSynchronizationEvent("End: delete scheduled local only items: ", LogEventType.SynchronizationMessage);
        }

        /// <summary>
        /// Compares the full server id listing with the local one. Any local id missing on the
        /// server is deleted locally. For example, local ids A, B, C against server ids A, C remove
        /// B. When a filter is set, server items outside it are absent from the listing, so their
        /// local copies are removed too.
        /// </summary>
        private async Task DeleteItemsRemovedOnServer(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("   Start: analyzing server deleted items: ", LogEventType.SynchronizationMessage);

            IEnumerable<T> serverItems;
            this.OnSynchronizationEvent("       Start: getting server deleted items: ", LogEventType.SynchronizationMessage);
            progress.BeginStage(SynchronizationStage.DeletingItemsRemovedOnServer);

            if (this.synchronizationFilter == null)
            {
                serverItems = await this.cloudService.GetAllItemsIDsAsync();
            }
            else
            {
                serverItems = await this.cloudService.GetAllItemsIDsAsync(this.synchronizationFilter);
            }

            this.OnSynchronizationEvent("       End: getting server deleted items: ", LogEventType.SynchronizationMessage);

            // ToDictionary throws ArgumentException when two items share an id, which aborts the
            // run.
            Dictionary<Guid, T> serverDictionary = serverItems.ToDictionary((item) => item.GetId());

            this.OnSynchronizationEvent("       Start: getting local items: ", LogEventType.SynchronizationMessage);
            IEnumerable<T> localItems = await this.localStorage.GetAllItemsIDsAsync();
            this.OnSynchronizationEvent("       End: getting local items: ", LogEventType.SynchronizationMessage);

            Dictionary<Guid, T> localDictionary = localItems.ToDictionary((item) => item.GetId());

            foreach (Guid id in localDictionary.Keys)
            {
                T serverItem;
                if (serverDictionary.TryGetValue(id, out serverItem))
                {
                    continue;
                }

                this.OnSynchronizationEvent(string.Format("     Start: Deleting local item: {0}. SID: {1}", localDictionary[id].LocalStorageId, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                // Each missing item is deleted with its own storage call and view removal.
                await this.DeleteItemsLocally(new T[] { localDictionary[id] }, progress);
                this.OnSynchronizationEvent(string.Format("     End: Deleting local item: {0}. SID: {1}", localDictionary[id].LocalStorageId, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
            }

            progress.EndStage(SynchronizationStage.DeletingItemsRemovedOnServer);
            this.OnSynchronizationEvent("   End: analyzing server deleted items: ", LogEventType.SynchronizationMessage);
        }

        /// <summary>
        /// Items flagged deleted in storage are deleted on the server first and then removed
        /// locally. If the server call throws, they stay flagged for a later run.
        /// </summary>
        private async Task DeleteScheduledItems(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("   Start: deleting local items: ", LogEventType.SynchronizationMessage);

            IEnumerable<T> deletedLocalItems;
            this.OnSynchronizationEvent("       Start: get scheduled deleted local items: ", LogEventType.SynchronizationMessage);
            progress.BeginStage(SynchronizationStage.DeletingLocalItemsOnServer);
            deletedLocalItems = await this.localStorage.GetAllDeletedItemsAsync();
            this.OnSynchronizationEvent(string.Format("       End: get scheduled deleted local items. Count {0}. SID: {1}: ", deletedLocalItems.Count(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);

            // FirstOrDefault serves only as an emptiness test, so no server call is made when
            // nothing is flagged.
            T localItem = deletedLocalItems.FirstOrDefault();
            if (localItem != null)
            {
                this.OnSynchronizationEvent("       Start: delete scheduled deleted local items in the cloud: ", LogEventType.SynchronizationMessage);
                await this.cloudService.DeleteAsync(deletedLocalItems, progress);
                this.OnSynchronizationEvent("       End: delete scheduled deleted local items in the cloud: ", LogEventType.SynchronizationMessage);

                this.OnSynchronizationEvent("       Start: delete scheduled deleted local items locally: ", LogEventType.SynchronizationMessage);
                await this.DeleteItemsLocally(deletedLocalItems, progress);
                this.OnSynchronizationEvent("       End: delete scheduled deleted local items locally: ", LogEventType.SynchronizationMessage);
            }

            this.OnSynchronizationEvent("   End: deleting local items: ", LogEventType.SynchronizationMessage);
            progress.EndStage(SynchronizationStage.DeletingLocalItemsOnServer);
        }

        /// <summary>
        /// Items returned by GetAllDeletedLocalOnlyItemsAsync are removed from storage and the view
        /// without any server call.
        /// </summary>
        private async Task DeleteLocalOnlyItems(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("   Start: deleting local only items: ", LogEventType.SynchronizationMessage);

            IEnumerable<T> deletedLocalOnlyItems;
            this.OnSynchronizationEvent("       Start: get scheduled deleted local only items: ", LogEventType.SynchronizationMessage);
            progress.BeginStage(SynchronizationStage.DeletingLocalItems);
            deletedLocalOnlyItems = await this.localStorage.GetAllDeletedLocalOnlyItemsAsync();
            this.OnSynchronizationEvent(string.Format("       End: get scheduled deleted local only items. Count {0}. SID: {1}: ", deletedLocalOnlyItems.Count(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);

            
            T localItem = deletedLocalOnlyItems.FirstOrDefault();
            if (localItem != null)
            {
                this.OnSynchronizationEvent("       Start: delete scheduled deleted local only items: ", LogEventType.SynchronizationMessage);
                await this.DeleteItemsLocally(deletedLocalOnlyItems, progress);
                this.OnSynchronizationEvent("       End: delete scheduled deleted local only items: ", LogEventType.SynchronizationMessage);
            }

            progress.EndStage(SynchronizationStage.DeletingLocalItems);
            this.OnSynchronizationEvent("   End: deleting local only items: ", LogEventType.SynchronizationMessage);
        }

        private async Task PerformDownloadProcedures(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("Start: synchronize server with local items: ", LogEventType.SynchronizationMessage);
            await this.SyncServerItemsWithLocal(progress);
            this.OnSynchronizationEvent("End: synchronize server with local items: ", LogEventType.SynchronizationMessage);
        }

        /// <summary>
        /// Downloads items modified after LatestSyncDate, filtered when a filter is set. Each
        /// downloaded item then refreshes, collides with, or is added to its local counterpart,
        /// matched by server id.
        /// </summary>
        private async Task SyncServerItemsWithLocal(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("   Start: synchronizing server with local items: ", LogEventType.SynchronizationMessage);

            IEnumerable<T> serverUpdatedItems;
            this.OnSynchronizationEvent(string.Format("       Start: get server modified items after: {0}. SID: {1}", progress.LatestSyncDate, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);

            progress.BeginStage(SynchronizationStage.GettingNewAndUpdatedItemsFromServer);
            if (this.synchronizationFilter == null)
            {
                serverUpdatedItems = await this.cloudService.GetAllItemsAsync(progress.LatestSyncDate, this.identificatorProvider.GetSynchronizationId());
            }
            else
            {
                serverUpdatedItems = await this.cloudService.GetAllItemsAsync(progress.LatestSyncDate, this.identificatorProvider.GetSynchronizationId(), this.synchronizationFilter);
            }

            this.OnSynchronizationEvent(string.Format("       End: get server modified items after: {0}. SID: {1}", progress.LatestSyncDate, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);

            // The last item's ModifiedAt becomes the new date, so the sequence is taken as ordered
            // oldest to newest. For example, items modified at 10:00 and 10:05 leave 10:05 to be
            // stored at the end of the run. An empty result keeps the date unchanged.
            T itemWithLatestModificationDate = serverUpdatedItems.LastOrDefault();
            if (itemWithLatestModificationDate != null)
            {
                progress.LatestSyncDate = itemWithLatestModificationDate.ModifiedAt;
            }

            foreach (T cloudItem in serverUpdatedItems)
            {
                this.OnSynchronizationEvent(string.Format("       Start: retrieving local item for sync: {0}. SID: {1}", cloudItem.GetId(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                T localItem = await this.localStorage.GetItemAsync(cloudItem.GetId());
                this.OnSynchronizationEvent(string.Format("       End: retrieving local item for sync: {0}. Item found: {1}. SID: {2}.", cloudItem.GetId(), localItem != null, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);

                if (localItem != null)
                {
                    // An unmodified local copy is overwritten only when the server copy is
                    // strictly newer, with change tracking suspended so the item is not re-marked
                    // as modified.
                    if (!localItem.IsObjectModifiedLocally)
                    {
                        if (cloudItem.ModifiedAt > localItem.ModifiedAt)
                        {
                            localItem.SuspendPropertyChangeTracking();
                            localItem.SynchWithObject(cloudItem);
                            localItem.ResumePropertyChangeTracking();

                            this.OnSynchronizationEvent(string.Format("       Start: updating local item with server data: {0}. SID: {1}", cloudItem.GetId(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                            await this.UpdateItemsLocally(new T[] { localItem }, progress);
                            this.OnSynchronizationEvent(string.Format("       End: updating local item with server data: {0}. SID: {1}", cloudItem.GetId(), this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                        }
                    }
                    else
                    {
                        // Both sides changed the item and the server is newer, so ResolutionMode
                        // decides the outcome.
                        if (cloudItem.ModifiedAt > localItem.ModifiedAt)
                        {
                            await this.ResolveItemToItemCollision(localItem, cloudItem, progress);
                        }
                    }
                }
                else
                {
                    // The server item has no local counterpart. It gets a fresh local key and is
                    // stored and appended to the view as it is.
                    Guid localId = this.identificatorProvider.GetLocalStorageGuidForItem(cloudItem);
                    this.OnSynchronizationEvent(string.Format("       Start: storing new server data locally: {0}. New storage ID: {1}, SID: {2}", cloudItem.GetId(), localId, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                    cloudItem.LocalStorageId = localId;
                    await this.StoreItemsLocally(new T[] { cloudItem }, progress);
                    this.OnSynchronizationEvent(string.Format("       End: storing new server data locally: {0}. New storage ID: {1}, SID: {2}", cloudItem.GetId(), localId, this.identificatorProvider.GetSynchronizationId()), LogEventType.SynchronizationMessage);
                }
            }

            progress.EndStage(SynchronizationStage.GettingNewAndUpdatedItemsFromServer);
            this.OnSynchronizationEvent("   End: synchronizing server with local items: ", LogEventType.SynchronizationMessage);
        }

        /// <summary>
        /// Modified items are uploaded before new items are created. Each step opens its own stage.
        /// </summary>
        private async Task PerformUploadProcedures(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("Start: update local items on server: ", LogEventType.SynchronizationMessage);
            await this.UpdateLocalItemsOnServer(progress);
            this.OnSynchronizationEvent("End: update local items on server: ", LogEventType.SynchronizationMessage);

            this.OnSynchronizationEvent("Start: create local new items on server: ", LogEventType.SynchronizationMessage);
            await this.CreateNewItemsOnServer(progress);
            this.OnSynchronizationEvent("End: create local new items on server: ", LogEventType.SynchronizationMessage);
        }

        private async Task UpdateLocalItemsOnServer(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("   Start: updating local items on server: ", LogEventType.SynchronizationMessage);
            this.OnSynchronizationEvent("       Start: get local modified items : ", LogEventType.SynchronizationMessage);
            progress.BeginStage(SynchronizationStage.UpdatingLocalItemsOnServer);
            IEnumerable<T> modifiedLocalItems = await this.localStorage.GetAllModifiedItemsAsync();
            this.OnSynchronizationEvent("       End: get local modified items : ", LogEventType.SynchronizationMessage);

            bool isEmpty = true;
            // The loop both stamps each item with the current synchronization id and detects an
            // empty result, so no server call is made when nothing is modified.
            foreach (T modifiedLocalItem in modifiedLocalItems)
            {
                isEmpty = false;
                modifiedLocalItem.SynchronizationId = this.identificatorProvider.GetSynchronizationId();
            }

            if (!isEmpty)
            {
                this.OnSynchronizationEvent("       Start: upload local modified on server: ", LogEventType.SynchronizationMessage);
                await this.cloudService.UpdateAsync(modifiedLocalItems, progress);
                this.OnSynchronizationEvent("       End: upload local modified on server: ", LogEventType.SynchronizationMessage);

                // Flags are cleared only after the server update returned. If it throws, the items
                // stay modified for the next run.
                foreach (T item in modifiedLocalItems)
                {
                    item.IsObjectModifiedLocally = false;
                }

                this.OnSynchronizationEvent("       Start: mark local modified as not modified: ", LogEventType.SynchronizationMessage);
                await this.UpdateItemsLocally(modifiedLocalItems, progress);
                this.OnSynchronizationEvent("       End: mark local modified as not modified: ", LogEventType.SynchronizationMessage);
            }

            progress.EndStage(SynchronizationStage.UpdatingLocalItemsOnServer);
            this.OnSynchronizationEvent("   End: updating local items on server: ", LogEventType.SynchronizationMessage);
        }

        private async Task CreateNewItemsOnServer(SynchronizationProgress progress)
        {
            this.OnSynchronizationEvent("   Start: creating local new items on server: ", LogEventType.SynchronizationMessage);
            this.OnSynchronizationEvent("       Start: getting local new items: ", LogEventType.SynchronizationMessage);
            progress.BeginStage(SynchronizationStage.CreatingLocalItemsOnServer);
            IEnumerable<T> localNewItems = await this.localStorage.GetLocalNewItemsAsync();
            this.OnSynchronizationEvent("       End: getting local new items: ", LogEventType.SynchronizationMessage);

            bool isEmpty = true;
            // Each new item is stamped with the synchronization id before creation. The loop also
            // serves as the emptiness test.
            foreach (T newLocalItem in localNewItems)
            {
                newLocalItem.SynchronizationId = this.identificatorProvider.GetSynchronizationId();
                isEmpty = false;
            }

            if (!isEmpty)
            {
                this.OnSynchronizationEvent("       Start: creating local new items on server: ", LogEventType.SynchronizationMessage);
                await this.cloudService.CreateAsync(localNewItems, progress);
                this.OnSynchronizationEvent("       End: creating local new items on server: ", LogEventType.SynchronizationMessage);

                this.OnSynchronizationEvent("       Start: updating local new items with server info after creation: ", LogEventType.SynchronizationMessage);
                // Writes the items back after CreateAsync, so storage and the view hold them as
                // they are after creation.
                await this.UpdateItemsLocally(localNewItems, progress);
                this.OnSynchronizationEvent("       End: updating local new items with server info after creation: ", LogEventType.SynchronizationMessage);
            }

            progress.EndStage(SynchronizationStage.CreatingLocalItemsOnServer);
            this.OnSynchronizationEvent("   End: creating local new items on server: ", LogEventType.SynchronizationMessage);
        }
    }
}
