namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Receives the monitor's log and error messages.
    /// </summary>
    internal interface ILogAnalyticsMonitor
    {
        void LogMessage(string message);
        void LogError(string errorMessage);
    }
}
