/*
 * Session lifecycle plus feature and exception recording; EndSession takes a timeout in
 * milliseconds. The feature start, stop and cancel calls return a bool, and AnalyticsMonitor calls
 * ForceSync after setting the messaging subsystem's ForceNext flag.
 */
namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Records usage into the current session; AnalyticsMonitor calls it.
    /// </summary>
    internal interface IStatisticsMonitor
    {
        void StartSession();
        void EndSession(int timeoutMilliSec);
        void AddFeature(string featureName);
        bool AddFeatureStart(string featureName);
        bool AddFeatureStop(string featureName);
        void AddFeatureValue(string featureName, long value);
        bool AddFeatureCancel(string featureName);
        void AddExceptionVerbose(string exceptionType, string exceptionMessage, string exceptionStackTrace, string message);
        void ForceSync();
    }
}
