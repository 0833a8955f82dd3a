/*
 * Contract for a service that asynchronously returns its items as an untyped sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.Windows.Cloud
{
    public interface ICloudDataService
    {
        Task<IEnumerable> GetItemsAsync();
    }
}
