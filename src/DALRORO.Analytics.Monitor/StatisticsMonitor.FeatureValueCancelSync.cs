using DALRORO.Analytics.Monitor.Model;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// The facade's calls for feature values, cancel and forced sync, on this monitor's session
    /// under the same lock.
    /// </summary>
    internal partial class StatisticsMonitor
    {
        public void AddFeatureValue(string featureName, long value)
        {
            lock (m_Lock)
            {
                if (_Stats.CurrentSession != null)
                {
                    GetFeatureByName(featureName, true).AddValue(value);
                }
            }
        }

        public bool AddFeatureCancel(string featureName)
        {
            lock (m_Lock)
            {
                Feature feature = _Stats.CurrentSession == null ? null : GetFeatureByName(featureName, false);
                return feature != null && feature.Cancel();
            }
        }

        /// <summary>
        /// Saves and sends at once on the caller's thread with a fresh retry budget, as an exception does.
        /// </summary>
        public void ForceSync()
        {
            _NextRetrySendCount = 0;
            SendStatistics(false);
        }
    }
}
