/*
 * Factory for the cloud service, local storage and id provider that RegisterContextForType
 * combines into a SynchronizationContext.
 */
namespace Telerik.Windows.Cloud
{
    public interface ISynchronizationServiceProvider<TItem> where TItem : ISynchronizableCloudItem
    {
        ILocalStorage<TItem> GetLocalStorage();
        ICloudService<TItem> GetCloudService();
        IIdentificatorProvider<TItem> GetIdentificatorProvider();

        string DatabaseName { get; }
    }
}
