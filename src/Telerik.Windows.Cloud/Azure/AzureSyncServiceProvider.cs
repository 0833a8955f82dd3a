/*
 * Hands the synchronization framework its three Azure collaborators. Each getter builds a fresh
 * instance, and only the local storage receives the database name given at construction.
 */
namespace Telerik.Windows.Cloud.Azure
{
    public class AzureSyncServiceProvider<TItem> : ISynchronizationServiceProvider<TItem> 
        where TItem : AzureSynchronizableCloudItem, new()
    {
        public AzureSyncServiceProvider(string databaseName)
        {
            this.DatabaseName = databaseName;
        }

        public string DatabaseName { get; private set; }

        public ICloudService<TItem> GetCloudService()
        {
            return new AzureCloudService<TItem>();
        }

        public IIdentificatorProvider<TItem> GetIdentificatorProvider()
        {
            return new AzureIdentificatorProvider<TItem>();
        }

        public ILocalStorage<TItem> GetLocalStorage()
        {
            // Each call creates a new storage provider, and all of them point to the same database
            // name.
            return new AzureLocalStorageProvider<TItem>(this.DatabaseName);
        }
    }
}
