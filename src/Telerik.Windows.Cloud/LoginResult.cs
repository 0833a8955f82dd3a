namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Outcome of a login attempt through ICloudProvider.
    /// </summary>
    public enum LoginResult
    {
        Success,
        WrongUsernameOrPassword,
        ServerError,
        UnknownFailure,
        // Names the Azure provider and the login control use for the same results.
        Succeeded = Success,
        InvalidCredentials = WrongUsernameOrPassword,
        WithError = ServerError,
        Failed = UnknownFailure
    }
}
