/*
 * Holds the proxy address and credentials a COM client sets; InitializeMonitorWithSettingsObj
 * builds a WebProxy from them when the address is non-empty.
 */
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor
{
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  public class ProxyConfigurationCOM : IProxyConfigurationCOM
  {
    /// <summary>
    /// Passed to WebProxy's address constructor, so it must be in a form that constructor accepts.
    /// </summary>
    internal string ProxyConnectionStr { get; set; }
    internal string ProxyUserName { get; set; }
    internal string ProxyPass { get; set; }

    [ComVisible(true)]
    public void SetProxyConnectionStr(string proxyConnectionStr)
    {
      ProxyConnectionStr = proxyConnectionStr;
    }

    [ComVisible(true)]
    public void SetProxyUserName(string proxyUserName)
    {
      ProxyUserName = proxyUserName;
    }

    [ComVisible(true)]
    public void SetProxyPass(string proxyPass)
    {
      ProxyPass = proxyPass;
    }
  }
}
