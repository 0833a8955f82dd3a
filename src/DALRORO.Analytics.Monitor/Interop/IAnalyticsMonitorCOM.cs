/*
 * Dual COM interface of AnalyticsMonitorCOM. Late-bound clients call members by these DispIds, so
 * an existing number must keep naming the same method, and the numbers are not contiguous. Only
 * the two Initialize members create the monitor; the Start, Stop, Track, sync and installation
 * members only log until one of them has returned true.
 */
using System;
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor.Interop
{
  [ComVisible(true)]
  [Guid("D0C5D97E-137F-49D2-BC70-25C9825A5705")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAnalyticsMonitorCOM
  {
    [DispId(1)]
    bool InitializeMonitor(string productKey, string currentVersion, string serverUri);

    [DispId(2)]
    void Start();

    [DispId(3)]
    void Stop();

    [DispId(4)]
    void TrackExceptionRawMessage(string type, string reason, string stacktrace, string contextMessage);

    [DispId(5)]
    void TrackFeature(string featureName);

    [DispId(6)]
    void TrackFeatureStart(string featureName);

    [DispId(7)]
    void TrackFeatureStop(string featureName);

    [DispId(9)]
    string GetMonitorStatus();

    [DispId(10)]
    bool InitializeMonitorWithSettingsObj(AnalyticsMonitorSettingsCOM settingsCom);

    [DispId(11)]
    void AddEventListener(IMonitorEventListener newListener);

    [DispId(12)]
    void TrackFeatureValue(string featureName, long featureValue);

    [DispId(13)]
    void TrackFeatureCancel(string featureName);

    [DispId(14)]
    void ForceSync();

    [DispId(17)]
    void SetInstallationInfo(string installationId);

    /// <summary>
    /// Returns null before initialization.
    /// </summary>
    [DispId(18)]
    IAnalyticsMonitorStatusCOM GetStatus();

    [DispId(22)]
    void SetInstallationInfoAndProperties(string installationID, InstallationProperties properties);
  }
}
