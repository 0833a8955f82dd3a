/*
 * Read-only COM view over the AnalyticsMonitorStatus that AnalyticsMonitorCOM.GetStatus wraps;
 * each method reads the wrapped object when called.
 */
using System;
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [Guid("2BC66D8A-84CB-42EF-99B7-1EC31B4F9FB0")]
  public class AnalyticsMonitorStatusCOM : IAnalyticsMonitorStatusCOM
  {
    private readonly AnalyticsMonitorStatus m_monitorStatus;

    internal AnalyticsMonitorStatusCOM(AnalyticsMonitorStatus monitorStatus)
    {
      m_monitorStatus = monitorStatus;
    }

    public bool IsStarted()
    {
      return m_monitorStatus.IsStarted;
    }

    public long Runtime()
    {
      // TotalMilliseconds is a double and the cast drops the fraction, so 1500.9 ms comes back as
      // 1500.
      return (long)m_monitorStatus.RunTime.TotalMilliseconds;
    }

    public string CookieId()
    {
      return m_monitorStatus.CookieId;
    }

    public bool IsConnected()
    {
      return ConnectivityStatus.Connected == m_monitorStatus.Connectivity;
    }
  }
}
