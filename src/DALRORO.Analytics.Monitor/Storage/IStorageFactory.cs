using DALRORO.Analytics.Monitor.Model;

namespace DALRORO.Analytics.Monitor.Storage
{
    /// <summary>
    /// Keeps the statistics and the server's access info between runs; LoadStatistics returns
    /// null when nothing was kept.
    /// </summary>
    internal interface IStorageFactory
    {
        Statistics LoadStatistics(AccessInfo accessInfo);
        void SaveStatistics(Statistics stats, AccessInfo accessInfo);
    }
}
