/*
 * Logger handed to the monitor's settings; LogMessage and LogError only raise events, which
 * AnalyticsMonitorCOM relays to its listeners.
 */
using System;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor.Interop
{
  class ComLogger: ILogAnalyticsMonitor
  {
    #region ILogAnalyticsMonitor Members

    /// <summary>
    /// Starts with an empty handler, so raising the event never throws when nothing has subscribed.
    /// </summary>
    public event Action<string> NewLogMessage = delegate { };

    public event Action<string> NewErrorMessage = delegate { };

    public void LogMessage(string message)
    {
      NewLogMessage(message);
    }

    public void LogError(string errorMessage)
    {
      NewErrorMessage(errorMessage);
    }

    #endregion

  }
}
