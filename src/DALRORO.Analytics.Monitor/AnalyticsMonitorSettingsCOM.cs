/*
 * Holds the settings a COM client fills in one value at a time, before passing the object to
 * AnalyticsMonitorCOM.InitializeMonitorWithSettingsObj, which copies them into the monitor's own
 * settings. The setters only store their argument and check nothing. A bad value, such as a
 * version that does not parse, shows up only as a false return from initialization.
 */
using System;
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [ComVisible(true)]
  [Guid("22D69191-639A-4f32-A306-57C97B034E0E")]
  [ClassInterface(ClassInterfaceType.None)]
  public class AnalyticsMonitorSettingsCOM : IAnalyticsMonitorSettingsCOM
  {
    /// <summary>
    /// Required: initialization returns false while this is null or empty, and the constructor
    /// leaves it null.
    /// </summary>
    internal string ProductId { get; set; }
    internal string CurrentVersion { get; set; }
    /// <summary>
    /// Empty means initialization leaves the server address of the factory-created settings
    /// untouched.
    /// </summary>
    internal string ServerUri { get; set; }
    internal string InstallationId { get; set; }
    internal bool TestMode { get; set; }
    /// <summary>
    /// Passed to the monitor as its proxy by InitializeMonitorWithSettingsObj when it names a proxy address.
    /// </summary>
    internal ProxyConfigurationCOM ProxyConfig { get; set; }
    internal int DailyNetworkUtilizationInKB { get; set; }
    internal int MaxStorageSizeInKB { get; set; }
    internal bool SynchronizeAutomatically { get; set; }
    internal bool UseSSL { get; set; }

    /// <summary>
    /// Defaults give no test mode, no traffic or storage cap (Int32.MaxValue KB) and automatic
    /// sync; UseSSL stays false.
    /// </summary>
    public AnalyticsMonitorSettingsCOM()
    {
      TestMode = false;
      ServerUri = String.Empty;
      CurrentVersion = "0.0.0.0";
      DailyNetworkUtilizationInKB = Int32.MaxValue;
      MaxStorageSizeInKB = Int32.MaxValue;
      SynchronizeAutomatically = true;
    }

    [ComVisible(true)]
    public void SetProductId(string productId)
    {
      ProductId = productId;
    }

    [ComVisible(true)]
    public void SetCurrentVersion(string currentVersion)
    {
      CurrentVersion = currentVersion;
    }

    [ComVisible(true)]
    public void SetServerUri(string serverUri)
    {
      ServerUri = serverUri;
    }

    [ComVisible(true)]
    public void SetTestMode(bool testMode)
    {
      TestMode = testMode;
    }

    [ComVisible(true)]
    public void SetProxyConfig(ProxyConfigurationCOM proxyConfig)
    {
      ProxyConfig = proxyConfig;
    }

    [ComVisible(true)]
    public void SetDailyNetworkUtilizationInKB(int dailyUtilization)
    {
      DailyNetworkUtilizationInKB = dailyUtilization;
    }

    [ComVisible(true)]
    public void SetMaxStorageSizeInKB(int maxStorageSize)
    {
      MaxStorageSizeInKB = maxStorageSize;
    }

    [ComVisible(true)]
    public void SetSynchronizeAutomatically(bool doSynchronizeAutomatically)
    {
      SynchronizeAutomatically = doSynchronizeAutomatically;
    }

    [ComVisible(true)]
    public void SetUseSSL(bool useSsl)
    {
      UseSSL = useSsl;
    }
  }
}
