/*
 * Two-value choice stored in ISynchronizationContext.ResolutionMode and
 * SynchronizationSettings.ResolutionMode.
 */
namespace Telerik.Windows.Cloud
{
    public enum CollisionResolutionMode
    {
        PreferServer,
        PreferLocal
    }
}
