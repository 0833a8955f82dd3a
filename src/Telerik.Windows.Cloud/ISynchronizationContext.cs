/*
 * Coordinates synchronization for one item type: full runs or runs limited to stages chosen by
 * SynchronizationOperationFlags, single-item sync, add, update, delete, reset, per-item state
 * queries and the collision resolution mode.
 */
using System.Threading.Tasks;

namespace Telerik.Windows.Cloud
{
    public interface ISynchronizationContext : ISynchronizable
    {
        Task<SynchronizationProgress> SynchronizeItemAsync(ISynchronizableCloudItem item);
       	Task<SynchronizationProgress> SynchronizeAsync(SynchronizationOperationFlags stagesToPerform);

        Task DeleteAsync(ISynchronizableCloudItem item);
        Task AddAsync(ISynchronizableCloudItem item);
        Task UpdateAsync(ISynchronizableCloudItem item);

        Task ResetAsync();
        Task<SynchronizationState> GetSynchronizationStateAsync(ISynchronizableCloudItem item);

        CollisionResolutionMode ResolutionMode { get; set; }
    }
}
