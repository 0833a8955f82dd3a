/*
 * Callback interface a COM client implements and registers through AddEventListener to receive the
 * monitor's log and error messages.
 */
using System;
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("DF5E3E60-3825-4071-A074-7AA8EEE77716")]
  public interface IMonitorEventListener
  {
    [DispId(2)]
    void NewLogMessage(string newLog);

    [DispId(3)]
    void NewErrorMessage(string newError);
  }
}
