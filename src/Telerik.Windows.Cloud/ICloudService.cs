/*
 * Server-side store for one synchronizable item type. SynchronizationContextPool hands it to
 * SynchronizationContext together with ILocalStorage. Batch create, update and delete each receive
 * a SynchronizationProgress. Queries filter by modification time and a synchronization Guid, and
 * optionally by an extra expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Telerik.Windows.Cloud
{
    public interface ICloudService<T> where T : ISynchronizableCloudItem
    {
        Task CreateAsync(IEnumerable<T> items, SynchronizationProgress progress);
        Task UpdateAsync(IEnumerable<T> items, SynchronizationProgress progress);
        Task DeleteAsync(IEnumerable<T> items, SynchronizationProgress progress);
        Task<T> GetItemAsync(Guid id);
        Task<IEnumerable<T>> GetAllItemsAsync(DateTime modifiedAfter, Guid sid);
        Task<IEnumerable<T>> GetAllItemsAsync(DateTime modifiedAfter, Guid sid, Expression<Func<T, bool>> additionalExpression);
        Task<IEnumerable<T>> GetAllItemsIDsAsync();
        Task<IEnumerable<T>> GetAllItemsIDsAsync(Expression<Func<T, bool>> additionalExpression);
    }
}
