/*
 * Anything that can run an asynchronous synchronization and report whether one is running.
 */
using System.Threading.Tasks;

namespace Telerik.Windows.Cloud
{
    public interface ISynchronizable
    {
        Task<SynchronizationProgress> SynchronizeAsync();
        bool IsSynchronizing { get; }
    }
}
