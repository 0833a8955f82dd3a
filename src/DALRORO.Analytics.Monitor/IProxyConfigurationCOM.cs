/*
 * Dual COM interface for filling in ProxyConfigurationCOM. A proxy is used only when the
 * connection string is non-empty, and credentials only when the user name is non-empty.
 */
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [ComVisible(true)]
  [Guid("BBFC94FA-D952-4db9-9433-441B64D48C66")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IProxyConfigurationCOM
  {
    [ComVisible(true)]
    [DispId(1)]
    void SetProxyConnectionStr(string proxyConnectionStr);

    [ComVisible(true)]
    [DispId(2)]
    void SetProxyUserName(string proxyUserName);

    [ComVisible(true)]
    [DispId(3)]
    void SetProxyPass(string proxyPass);
  }
}
