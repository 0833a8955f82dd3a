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
        UpdatedOnServer
    }
}
