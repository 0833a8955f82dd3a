/*
 * Azure-specific settings type that adds nothing to the base settings.
 */
namespace Telerik.Windows.Cloud.Azure
{
    public class AzureSynchronizationSettings : SynchronizationSettings
    {
        public AzureSynchronizationSettings()
        {
        }
    }
}
