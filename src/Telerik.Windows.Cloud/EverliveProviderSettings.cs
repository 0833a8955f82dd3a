using Telerik.Windows.Cloud;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Settings for the Everlive provider; adds only the HTTPS switch to the base settings, and the
    /// provider is built from these values when CreateProvider is called.
    /// </summary>
    public class EverliveProviderSettings : CloudProviderSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EverliveProviderSettings"/> class.
        /// </summary>
        public EverliveProviderSettings()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the queries executed by the provider use secure HTTP requests (HTTPS) or not.
        /// </summary>
        /// <value>True, if loading data using encrypted HTTP request; otherwise, false.</value>
        public bool UseHttps { get; set; }

        /// <summary>
        /// Creates an instance of the cloud provider this object is organizing settings for.
        /// </summary>
        /// <returns>Instance of <see cref="EverliveProvider"/> object.</returns>
        internal override ICloudProvider CreateProvider()
        {
            // Values are passed as they stand at this call, so changes made to these settings
            // afterwards do not reach a provider already created.
            return new EverliveProvider(this.ApiKey, this.UserType, this.SettingsType, this.PicturesType, this.UseHttps);
        }
    }
}
