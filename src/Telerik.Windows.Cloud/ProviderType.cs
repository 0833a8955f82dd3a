/*
 * Enumerates cloud provider kinds; it has a single member.
 */
namespace Telerik.Windows.Cloud
{
    public enum ProviderType
    {
        Everlive
    }
}
