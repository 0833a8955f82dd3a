/*
 * Version notice callback; StatisticsMonitor implements it and raises VersionAvailable.
 */
namespace DALRORO.Analytics.Monitor.Messaging
{

    internal interface IMessageReceptionHandler
    {
        void OnVersionAvailable(VersionAvailableEventArgs args);
    }
}
