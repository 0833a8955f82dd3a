namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Per-item actions recorded in SynchronizationProgress; each appears at most once per item.
    /// </summary>
    public enum SynchronizationAction
    {
        DeletedLocally,
        DeletedOnServer,
        CreatedLocally,
        CreatedOnServer,
        UpdatedLocally,
        UpdatedOnServer,
        // Names the cloud services record their server calls under.
        Create = CreatedOnServer,
        Update = UpdatedOnServer,
        Delete = DeletedOnServer,
        Synchronized = UpdatedOnServer
    }
}
