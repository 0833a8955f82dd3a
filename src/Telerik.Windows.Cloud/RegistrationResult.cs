/*
 * Outcome reported by ICloudProvider.CreateNewUserAsync.
 */
namespace Telerik.Windows.Cloud
{
    public enum RegistrationResult
    {
        Success,
        UserAlreadyExists,
        ServerError,
        UnknownFailure
    }
}
