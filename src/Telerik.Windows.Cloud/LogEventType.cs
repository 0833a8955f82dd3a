/*
 * Classifies the message carried by SynchronizationEventArgs.
 */
namespace Telerik.Windows.Cloud
{
    public enum LogEventType
    {
        SynchronizationMessage,
        SynchronizationErrorMessage,
        ExternalModificationMessage
    }
}
