/*
 * Exposes the analytics monitor to COM clients. A client initializes once, with three strings or
 * with a filled-in AnalyticsMonitorSettingsCOM, and later calls are forwarded to the single
 * wrapped AnalyticsMonitor. Until initialization succeeds, each forwarding method only logs
 * "Initialize not called" and returns, and GetStatus returns null. Log and error messages from the
 * monitor pass through one ComLogger, whose events are relayed under a lock to the listeners
 * registered with AddEventListener.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using DALRORO.Analytics.Monitor;
#pragma warning disable 1591

namespace DALRORO.Analytics.Monitor.Interop
{
  [ComVisible(true)]
  [Guid("6FDF6E13-CE1D-4ae5-B198-ED58E28AD87A")]
  [ClassInterface(ClassInterfaceType.None)]
  public class AnalyticsMonitorCOM : IAnalyticsMonitorCOM
  {
    /// <summary>
    /// Set by a successful InitializeMonitorWithSettingsObj; once it is non-null, the object counts
    /// as initialized and refuses further initialization.
    /// </summary>
    private AnalyticsMonitor _wrappedInstance;

    [ComVisible(true)]
    public bool InitializeMonitor(string productId, string currentVersion, string serverUri)
    {
      // The object initializer runs after the constructor, so the other settings keep their
      // defaults: no test mode, no caps and automatic sync.
      var settingsCom =
        new AnalyticsMonitorSettingsCOM
          {
            ProductId = productId,
            CurrentVersion = currentVersion,
            ServerUri = serverUri
          };

      return InitializeMonitorWithSettingsObj(settingsCom);
    }

    [ComVisible(true)]
    public bool InitializeMonitorWithSettingsObj(AnalyticsMonitorSettingsCOM settingsCom)
    {
      // The log and error handlers are attached on the first call only, so listeners receive each
      // message once however often initialization is called.
      if (!_handlersAttached)
      {
        _handlersAttached = true;
        // Listeners are read when each message arrives, so listeners added after initialization
        // still receive later messages; the lock makes AddEventListener wait while a message is
        // being delivered.
        _logger.NewLogMessage += (logMessage) =>
        {
          lock (_EventListeners)
          {
            foreach (var listener in _EventListeners)
            {
              listener.NewLogMessage(logMessage);
            }
          }
        };

        _logger.NewErrorMessage += (errorMessage) =>
        {
          lock (_EventListeners)
          {
            foreach (var listener in _EventListeners)
            {
              listener.NewErrorMessage(errorMessage);
            }
          }
        };
      }

      // A second call after a successful initialization changes nothing and returns false.
      if (_wrappedInstance != null)
      {
        return false;
      }

      try
      {
        // An empty product id returns false without creating a monitor; a null settings object
        // throws here and is caught below, which also gives false.
        if (String.IsNullOrEmpty(settingsCom.ProductId))
        {
          return false;
        }

        IAnalyticsMonitorSettings settings = AnalyticsMonitorFactory.CreateSettings(settingsCom.ProductId);
        settings.LoggingInterface = _logger;
        // new Version throws on text such as "1" or "abc", and the catch turns that into a false
        // return.
        settings.Version = new Version(settingsCom.CurrentVersion);

        if (!String.IsNullOrEmpty(settingsCom.ServerUri))
        {
          settings.ServerUri = new Uri(settingsCom.ServerUri);
        }

        settings.TestMode = settingsCom.TestMode;
        settings.DailyNetworkUtilizationInKB = settingsCom.DailyNetworkUtilizationInKB;
        settings.MaxStorageSizeInKB = settingsCom.MaxStorageSizeInKB;
        settings.SynchronizeAutomatically = settingsCom.SynchronizeAutomatically;
        settings.UseSSL = settingsCom.UseSSL;
        ProxyConfigurationCOM proxyConfig = settingsCom.ProxyConfig;
        // Credentials are attached only when a user name is given; a password without a user name
        // is ignored.
        if (proxyConfig != null && !String.IsNullOrEmpty(proxyConfig.ProxyConnectionStr))
        {
          settings.Proxy = new WebProxy(proxyConfig.ProxyConnectionStr)
            {
              Credentials = String.IsNullOrEmpty(proxyConfig.ProxyUserName) ? null : new NetworkCredential(proxyConfig.ProxyUserName, proxyConfig.ProxyPass)
            };
        }

        // If the factory's result is not an AnalyticsMonitor, the cast yields null and the check
        // below reports failure.
        _wrappedInstance = AnalyticsMonitorFactory.CreateMonitor(settings) as AnalyticsMonitor;

        if (_wrappedInstance == null)
        {
          return false;
        }

        _wrappedInstance.SetInstallationInfo(settingsCom.InstallationId);

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Failed to Initialize AnalyticsMonitorCOM instance, message is " + ex.Message);
        return false;
      }
    }

    [ComVisible(true)]
    public void Start()
    {
      if (_wrappedInstance == null)
      {
        // Before any initialization call the relay handlers are not attached yet, so this message
        // reaches no listener.
        _logger.LogMessage("Initialize not called");
        return;
      }
      _wrappedInstance.Start();
    }

    [ComVisible(true)]
    public void Stop()
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.Stop();
    }

    [ComVisible(true)]
    public void TrackExceptionRawMessage(string type, string reason, string stacktrace, string contextMessage)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.TrackExceptionRawMessage(type, reason, stacktrace, contextMessage);
    }

    [ComVisible(true)]
    public void TrackFeature(string featureName)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.TrackFeature(featureName);
    }

    [ComVisible(true)]
    public void TrackFeatureStart(string featureName)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }
      _wrappedInstance.TrackFeatureStart(featureName);
    }

    [ComVisible(true)]
    public void TrackFeatureStop(string featureName)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }
      _wrappedInstance.TrackFeatureStop(featureName);
    }

    [ComVisible(true)]
    public void TrackFeatureValue(string featureName, long value)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.TrackFeatureValue(featureName, value);
    }

    public void TrackFeatureCancel(string featureName)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.TrackFeatureCancel(featureName);
    }

    public void ForceSync()
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.ForceSync();
    }

    [ComVisible(true)]
    public void SetInstallationInfo(string installationId)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      _wrappedInstance.SetInstallationInfo(installationId);
    }

    public IAnalyticsMonitorStatusCOM GetStatus()
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return null;
      }

      // Creates a new wrapper on each call, around the monitor's current Status object.
      return new AnalyticsMonitorStatusCOM(_wrappedInstance.Status);
    }

    [ComVisible(true)]
    public void SetInstallationInfoAndProperties(string installationID, InstallationProperties properties)
    {
      if (_wrappedInstance == null)
      {
        _logger.LogMessage("Initialize not called");
        return;
      }

      // A null bag sends an empty dictionary; otherwise the monitor gets a copy, so the client can
      // keep editing its own object.
      var dict = properties == null ? new Dictionary<string, string>() : properties.GetDictionary();

      _wrappedInstance.SetInstallationInfo(installationID, dict);
    }

    [ComVisible(true)]
    public string GetMonitorStatus()
    {
      var bldr = new StringBuilder();
      bldr.AppendFormat("Monitor version: {0} ", GetType().Assembly.GetName().Version.ToString(4));
      bldr.AppendLine();
      bldr.AppendFormat("Initialized: {0}", _wrappedInstance != null ? "True" : "False");
      bldr.AppendLine();

	    return bldr.ToString();
    }

    /// <summary>
    /// Guarded by locking on the list itself, both when a listener is added and when a message is
    /// relayed.
    /// </summary>
    readonly List<IMonitorEventListener> _EventListeners = new List<IMonitorEventListener>();

    readonly ComLogger _logger = new ComLogger();

    /// <summary>
    /// Keeps the two relay handlers from being attached to _logger more than once.
    /// </summary>
    bool _handlersAttached;

    [ComVisible(true)]
    public void AddEventListener(IMonitorEventListener newListener)
    {
      lock (_EventListeners)
      {
        _EventListeners.Add(newListener);
      }
    }
  }
}
