/*
 * Plain holder for a local database name and a collision resolution mode.
 */
namespace Telerik.Windows.Cloud
{
    public class SynchronizationSettings
    {
        public SynchronizationSettings()
        {
        }

        public string LocalDatabaseName { get; set; }

        public CollisionResolutionMode ResolutionMode { get; set; }
    }
}
