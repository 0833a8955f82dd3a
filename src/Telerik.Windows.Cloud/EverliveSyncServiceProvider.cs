/*
 * Bundles the Everlive-specific parts for one item type: a SQL-backed local store opened on the
 * database name given at construction, the Everlive cloud service and the identifier provider.
 * Each getter builds a new instance on every call. EverliveSynchronizationContextFactory registers
 * this provider with the context pool.
 */
namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// WinCore specific service provider
    /// </summary>
    /// <typeparam name="TItem">ClassType Parameter</typeparam>
    public class EverliveSyncServiceProvider<TItem> : ISynchronizationServiceProvider<TItem> where TItem : SynchronizableDataItem, new()
    {
        private readonly string databaseName;

        public EverliveSyncServiceProvider(string localDatabaseName)
        {
            this.databaseName = localDatabaseName;
        }

        public ILocalStorage<TItem> GetLocalStorage()
        {
            return new WinCoreSQLProvider<TItem>(databaseName);
        }

        public ICloudService<TItem> GetCloudService()
        {
            return new EverliveCloudService<TItem>();
        }

        public IIdentificatorProvider<TItem> GetIdentificatorProvider()
        {
            return new EverliveIdentificatorProvider<TItem>();
        }

        public string DatabaseName
        {
            get { return databaseName; }
        }
    }
}
