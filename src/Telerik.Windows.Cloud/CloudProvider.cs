namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Holds the current cloud provider and gives access to its operations.
    /// </summary>
    /// <example>
    /// 
    /// A reference to the  <see cref="CloudProvider" />  must be set first, so that you can work with the cloud
    /// infrastructure:
    /// <code lang="C#">
    /// 
    /// void LetsUpload(IUserPicture picture)
    /// {
    ///         var array = GetSomeByteArray();
    ///         CloudProvider.Current.BeginUploadFile(picture,
    ///         array,
    ///         result =>
    ///         {
    ///             if (!result.HasError)
    ///             {
    ///                 MessageBox.Show("Upload succeeded");
    ///             }
    ///         });
    /// }
    /// 
    /// void SetPicture(IUserPicture picture)
    /// {
    ///     CloudProvider.Current.GetPictureAsync(picture, result =>
    ///     {
    ///         this.Image.Source = result.Result;
    ///     });
    /// }
    /// 
    /// </code>
    /// </example>
    public static class CloudProvider
    {
        /// <summary>
        /// Only one provider is held at a time; each Init call replaces it and nothing closes the
        /// previous one.
        /// </summary>
        private static ICloudProvider currentProvider;

        /// <summary>
        /// Initializes the cloud provider to use the provided <see cref="CloudProviderSettings"/>. 
        /// </summary>
        /// <param name="providerSettings">The settings of the cloud provider.</param>
        public static void Init(CloudProviderSettings providerSettings)
        {
            // A null providerSettings throws a NullReferenceException here, and the previous
            // provider stays active.
            currentProvider = providerSettings.CreateProvider();
        }

        /// <summary>
        /// Initializes the cloud provider to use the cloud backend with the specified provider implementation. 
        /// This method is a no-op if the same instance of a provider is passed to it.
        /// </summary>
        /// <param name="provider">The cloud backend provider implementation that will be used.</param>
        public static void Init(ICloudProvider provider)
        {
            // No null check here, so Init(null) clears the provider and later reads of Current
            // throw CloudException again.
            currentProvider = provider;
        }

        /// <summary>
        /// Gets the current CloudProvider instance that is used to access the server data.
        /// </summary>
        /// <exception cref="CloudException">If the methods <see cref="Init(ICloudProvider)" /> or 
        /// <see cref="Init(CloudProviderSettings)" /> have not been called beforehand and the CloudProvider has not
        /// been initialized.
        /// </exception>
        public static ICloudProviderInfo Current
        {
            // Exposes the provider only through the public ICloudProviderInfo surface, while
            // library code uses CurrentProvider for the full ICloudProvider.
            get
            {
                //// avoid NREs
                if (currentProvider == null)
                {
                    // Throws a descriptive CloudException instead of returning null, so callers
                    // that skip Init fail here and not later at their first member access.
                    throw new CloudException("The CloudProvider is not initialized. Please call its Init method first.");
                }

                return currentProvider;
            }
        }

        internal static ICloudProvider CurrentProvider
        {
            // Keeps the same null check as Current, so library code gets the same CloudException
            // when Init has not been called.
            get
            {
                //// avoid NREs
                if (currentProvider == null)
                {
                    throw new CloudException("The CloudProvider is not initialized. Please call its Init method first.");
                }

                return currentProvider;
            }
        }
    }
}
