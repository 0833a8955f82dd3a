namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Describes the synchronization of a single item to the cloud. This structure is used as part of
    /// <see cref="SynchronizationReport" /> to aggregate multiple synchronization results.
    /// </summary>
    public struct ItemSynchronizationInfo
    {
        /// <summary>
        /// Gets the synchronizable cloud item whose information is described by this <see cref="ItemSynchronizationInfo" />.
        /// </summary>
        public ISynchronizableCloudItem Item { get; internal set; }

        /// <summary>
        /// Gets the list of actions that have occurred on this item
        /// </summary>
        public SynchronizationAction[] Actions { get; internal set; }
    }
}
