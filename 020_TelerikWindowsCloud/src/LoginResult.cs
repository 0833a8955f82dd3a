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
        UnknownFailure
    }
}
