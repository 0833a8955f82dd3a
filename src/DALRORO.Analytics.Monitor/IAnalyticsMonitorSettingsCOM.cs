/*
 * Dual COM interface through which clients fill in AnalyticsMonitorSettingsCOM. Late-bound callers
 * reach the setters by DispIds 1 to 9, so renumbering or reusing one changes which setter such a
 * caller hits. Each method only stores a value that initialization reads later.
 */
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [ComVisible(true)]
  [Guid("1BFF8D4C-CFF2-4877-8310-6578CBF545A9")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAnalyticsMonitorSettingsCOM
  {
    [ComVisible(true)]
    [DispId(1)]
    void SetProductId(string productId);

    [ComVisible(true)]
    [DispId(2)]
    void SetCurrentVersion(string currentVersion);

    [ComVisible(true)]
    [DispId(3)]
    void SetServerUri(string serverUri);

    [ComVisible(true)]
    [DispId(4)]
    void SetTestMode(bool testMode);

    [ComVisible(true)]
    [DispId(5)]
    void SetProxyConfig(ProxyConfigurationCOM proxyConfig);

    [ComVisible(true)]
    [DispId(6)]
    void SetDailyNetworkUtilizationInKB(int dailyUtilization);

    [ComVisible(true)]
    [DispId(7)]
    void SetMaxStorageSizeInKB(int maxStorageSize);

    [ComVisible(true)]
    [DispId(8)]
    void SetSynchronizeAutomatically(bool doSynchronizeAutomatically);

    [ComVisible(true)]
    [DispId(9)]
    void SetUseSSL(bool useSSL);
  }
}
