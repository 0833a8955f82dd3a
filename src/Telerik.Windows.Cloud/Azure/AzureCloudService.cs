/*
 * Adapts a generic cloud-service contract to Azure Mobile Services tables, pushing batches of
 * local items to the server and pulling items back. Each push method handles items one at a time,
 * awaiting each table call before starting the next, and records every completed item on the
 * shared progress object. Create and update also tell the item it was saved. Every pull method
 * clears the modified flag on the returned items, so fresh server data does not look locally
 * changed.
 */
namespace Telerik.Windows.Cloud.Azure
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.WindowsAzure.MobileServices;

    internal class AzureCloudService<T> : ICloudService<T> where T : AzureSynchronizableCloudItem
    {
        private readonly MobileServiceClient azureClient;

        public AzureCloudService()
        {
            // The `as` cast yields null if the current provider's connection is not a
            // MobileServiceClient. In that case every later table call throws a
            // NullReferenceException.
            this.azureClient = CloudProvider.Current.NativeConnection as MobileServiceClient;
        }

        public async Task CreateAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (T item in items)
            {
                try
                {
                    await this.azureClient.GetTable<T>().InsertAsync(item);
                    item.OnItemUpdatedOnServer(null);
                    progress.RecordItemAction(item, SynchronizationAction.Create);
                }
                catch (MobileServiceInvalidOperationException e)
                {
                    // Only failures whose HTTP response is unsuccessful are rethrown. An exception
                    // carrying a success status is swallowed, and that item is neither notified
                    // nor recorded in progress.
                    if (e.Response.IsSuccessStatusCode == false)
                    {
                        throw;
                    }
                }
            }
        }

        public async Task UpdateAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (T item in items)
            {
                try
                {
                    await this.azureClient.GetTable<T>().UpdateAsync(item);
                    item.OnItemUpdatedOnServer(null);
                    progress.RecordItemAction(item, SynchronizationAction.Update);
                }
                catch (MobileServiceInvalidOperationException e)
                {
                    if (e.Response.IsSuccessStatusCode == false)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is caught here, so the first failed delete ends the loop. Items deleted before
        /// it stay recorded in progress.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<T> items, SynchronizationProgress progress)
        {
            foreach (T item in items)
            {
                await this.azureClient.GetTable<T>().DeleteAsync(item);
                progress.RecordItemAction(item, SynchronizationAction.Delete);
            }
        }

        public async Task<IEnumerable<T>> GetAllItemsAsync(DateTime modifiedAfter, Guid sid, Expression<Func<T, bool>> additionalExpression)
        {
            // The comparison is strict, so with modifiedAfter at 10:00 an item stamped exactly
            // 10:00 is skipped. Items whose synchronization id matches sid are excluded, with the
            // ids compared as strings.
            IEnumerable<T> result = await this.azureClient.GetTable<T>().Where(item => item.ModifiedAt > modifiedAfter && item.SynchronizationId.ToString() != sid.ToString()).Where(additionalExpression).ToListAsync();
            this.PerformPostRetrievalProcedure(result);
            return result;
        }

        public async Task<IEnumerable<T>> GetAllItemsAsync(DateTime modifiedAfter, Guid sid)
        {
            IEnumerable<T> result = await this.azureClient.GetTable<T>().Where(item => item.ModifiedAt > modifiedAfter && item.SynchronizationId.ToString() != sid.ToString()).ToListAsync();
            this.PerformPostRetrievalProcedure(result);
            return result;
        }

        public async Task<IEnumerable<T>> GetAllItemsIDsAsync(Expression<Func<T, bool>> additionalExpression)
        {
            // Despite the name, full items come back, not just their ids.
            IEnumerable<T> result = await this.azureClient.GetTable<T>().Where(additionalExpression).ToListAsync();
            this.PerformPostRetrievalProcedure(result);
            return result;
        }

        public async Task<IEnumerable<T>> GetAllItemsIDsAsync()
        {
            IEnumerable<T> result = await this.azureClient.GetTable<T>().ToListAsync();
            this.PerformPostRetrievalProcedure(result);
            return result;
        }

        public async Task<T> GetItemAsync(Guid id)
        {
            T result = await this.azureClient.GetTable<T>().LookupAsync(id);
            // A single lookup result gets the same not-modified marking that
            // PerformPostRetrievalProcedure applies to lists.
            result.MarkObjectAsNotModified();
            return result;
        }

        private void PerformPostRetrievalProcedure(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                item.MarkObjectAsNotModified();
            }
        }
    }
}
