
namespace Telerik.Windows.Cloud.Azure
{
	/// <summary>
	/// Class provides all the pre-définitions to access the MS Azure backend services.
	/// </summary>
	public class AzureProviderSettings : CloudProviderSettings
    {
		/// <summary>
		/// Gets/Sets the SerivceUri assigned to retrieve the  access credentials for the provider.
		/// </summary>
		public string ServiceUri { get; set; }

		/// <summary>
		/// Builds the provider from the current property values, so ServiceUri, ApiKey and the
		/// three item types must be set before this is called; later changes do not reach an
		/// already created provider.
		/// </summary>
		internal override ICloudProvider CreateProvider()
		{
            return new AzureProvider(this.ServiceUri, this.ApiKey, this.UserType, this.SettingsType, this.PicturesType);
		}
	}
}
