using System;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Specifies settings for the backend provider that are required by the CloudProvider. The actual CloudProvider 
    /// instance is being provided by the abstract method <see cref="CreateProvider"/>.
    /// </summary>
    public abstract class CloudProviderSettings
    {
        /// <summary>
        /// Each call of Init(CloudProviderSettings) calls this once and keeps the result as the
        /// only active provider, so every call should build a new provider from the current
        /// property values.
        /// </summary>
        internal abstract ICloudProvider CreateProvider();

        /// <summary>
        /// Gets or sets the API key with which the client application can issue valid requests
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity that holds the specific user information that is required by the server.
        /// </summary>
        public Type UserType { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity that holds the specific settings that are stored on the server.
        /// </summary>
        public Type SettingsType { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity that holds the information about the images that are stored on the server.
        /// </summary>
        public Type PicturesType { get; set; }
    }
}
