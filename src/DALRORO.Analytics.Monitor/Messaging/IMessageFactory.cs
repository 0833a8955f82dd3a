using DALRORO.Analytics.Monitor.Model;

namespace DALRORO.Analytics.Monitor.Messaging
{
    /// <summary>
    /// Builds the messages that StatisticsMonitor hands to the messaging subsystem.
    /// </summary>
    internal interface IMessageFactory
    {
        MessagePayload BuildStatisticsMessage(string cookie, Statistics stats, bool includeLastSentTime);
    }
}
