/*
 * COM interface of the object GetStatus returns; Runtime is the monitor's run time in whole
 * milliseconds.
 */
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [Guid("44F0EB0B-11E1-4DFE-BDA0-62B7D2DDAD8A")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IAnalyticsMonitorStatusCOM
  {
    [DispId(1)]
    bool IsStarted();

    [DispId(2)]
    long Runtime();

    [DispId(3)]
    string CookieId();

    [DispId(4)]
    bool IsConnected();
  }
}
