namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Creates the settings for a product and the monitor built from them.
    /// </summary>
    internal static class AnalyticsMonitorFactory
    {
        internal static IAnalyticsMonitorSettings CreateSettings(string productId)
        {
            return new AnalyticsMonitorSettings(productId);
        }

        internal static AnalyticsMonitor CreateMonitor(IAnalyticsMonitorSettings settings)
        {
            return new AnalyticsMonitor(settings);
        }
    }
}
