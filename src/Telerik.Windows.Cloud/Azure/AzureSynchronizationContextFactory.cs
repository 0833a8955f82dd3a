/*
 * Returns the pooled synchronization context for an item type, and registers an Azure provider for
 * that type on the first request.
 */
namespace Telerik.Windows.Cloud.Azure
{
    public class AzureSynchronizationContextFactory
    {
        public SynchronizationContext<T> GetSynchronizationContext<T>(SynchronizationSettings settings) where T : AzureSynchronizableCloudItem, new()
        {           
            var context = SynchronizationContextPool.GetContextForType<T>();
            // Settings apply only on first registration, so later calls for the same type ignore
            // their database name and resolution mode.
            if (context == null)
            {
                SynchronizationContextPool.RegisterContextForType<T>(new AzureSyncServiceProvider<T>(settings.LocalDatabaseName));
                context = SynchronizationContextPool.GetContextForType<T>();
                context.ResolutionMode = settings.ResolutionMode;
            }
            else
            {
                return context;
            }

            return context;
        }
    }
}
