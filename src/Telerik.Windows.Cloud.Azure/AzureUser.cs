/*
 * Wraps a Mobile Services user and exposes that user's identifier through the cloud user contract.
 */
using Microsoft.WindowsAzure.MobileServices;

namespace Telerik.Windows.Cloud.Azure
{
    public class AzureUser : AzureItem, ICloudUser, ICloudDataItem
    {
        MobileServiceUser nativeUser;

        public AzureUser(MobileServiceUser nativeUser)
        {
            this.nativeUser = nativeUser;
        }

        public string NativeId
        {
            get
            {
                // Read from the wrapped user on each access, so it reflects that user's current
                // id.
                return this.nativeUser.UserId;
            }
        }
    }
}
