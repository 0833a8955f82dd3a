/*
 * Plain data naming a login provider, with its display name and its login, logout and image
 * addresses.
 */
namespace Telerik.Tfis.Client.Contracts
{
    public class TfisProviderInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string LoginUrl { get; set; }

        public string LogoutUrl { get; set; }

        public string ImageUrl { get; set; }
    }
}
