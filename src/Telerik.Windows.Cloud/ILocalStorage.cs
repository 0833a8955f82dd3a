/*
 * On-device store that mirrors ICloudService for the same item type. It does batch store, update
 * and delete with progress, and it queries items by state: all, deleted, deleted local-only,
 * modified and new. It also keeps the latest sync date per content type id and exposes the whole
 * local table as IQueryable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telerik.Windows.Cloud
{
    public interface ILocalStorage<T> where T : ISynchronizableCloudItem
    {
        Task StoreAsync(IEnumerable<T> items, SynchronizationProgress progress);
        Task UpdateAsync(IEnumerable<T> items, SynchronizationProgress progress);
        Task DeleteAsync(IEnumerable<T> items, SynchronizationProgress progress);

        Task<IEnumerable<T>> GetAllItemsAsync();
        Task<IEnumerable<T>> GetAllItemsIDsAsync();
        Task<IEnumerable<T>> GetAllDeletedItemsAsync();
        Task<IEnumerable<T>> GetAllDeletedLocalOnlyItemsAsync();
	    Task<IEnumerable<T>> GetAllModifiedItemsAsync();
	    Task<IEnumerable<T>> GetLocalNewItemsAsync();
	    Task<T> GetItemAsync(Guid id);

        Task PurgeDataBase();

        Task StoreLatestSyncDate(string contentTypeId, DateTime date);

        Task<DateTime> GetLatestSyncDate(string contentTypeId);

        IQueryable<T> LocalDatabase { get; }
    }
}
