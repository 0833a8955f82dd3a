/*
 * A settings data item that adds no members to its Azure item base.
 */
using Microsoft.WindowsAzure.MobileServices;

namespace Telerik.Windows.Cloud.Azure
{
    public class AzureSettings : AzureItem, ICloudSettings, ICloudDataItem
    {
    }
}
