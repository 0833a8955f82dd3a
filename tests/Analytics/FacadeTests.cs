/*
 * Drives the analytics jobs through the COM-facing AnalyticsMonitorCOM. It covers initialisation
 * rules, start and stop status, tracked features and exceptions, version notices, manual sync,
 * proxy use, installation data and the storage and bandwidth limits. Each test instance gets its
 * own AnalyticsServer on a free port and its own product, and Settings points a new settings
 * object at both. Sending happens off the test thread, so tests poll the RecordingLog listener or
 * the server's per-product record with WaitUntil. Dispose stops the monitor before disposing the
 * server.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using DALRORO.Analytics.Monitor;
using DALRORO.Analytics.Monitor.Interop;
using DALRORO.Analytics.Server;
using Xunit;
using static DeveloperTools.Tests.Analytics.AnalyticsTestUtil;

namespace DeveloperTools.Tests.Analytics
{
    /// <summary>
    /// The jobs through AnalyticsMonitorCOM, each against its own stand-in server and product.
    /// </summary>
    public class FacadeTests : IDisposable
    {
        private readonly AnalyticsServer _Server = new AnalyticsServer(FreePort());
        private readonly string _Product = NewProduct();
        private readonly RecordingLog _Listener = new RecordingLog();
        private readonly AnalyticsMonitorCOM _Monitor = new AnalyticsMonitorCOM();

        public void Dispose()
        {
            // This runs even when the test has already called Stop itself.
            _Monitor.Stop();
            _Server.Dispose();
        }

        private AnalyticsMonitorSettingsCOM Settings()
        {
            AnalyticsMonitorSettingsCOM settings = new AnalyticsMonitorSettingsCOM();
            settings.SetProductId(_Product);
            settings.SetCurrentVersion("1.0");
            settings.SetServerUri(_Server.Uri.ToString());
            return settings;
        }

        [Fact]
        public void Initialize_start_status_and_stop()
        {
            AnalyticsMonitorSettingsCOM settings = Settings();
            settings.SetTestMode(true);
            // A true result means the settings were accepted, and the status text then reports the
            // initialised flag.
            Assert.True(_Monitor.InitializeMonitorWithSettingsObj(settings));
            Assert.Contains("Initialized: True", _Monitor.GetMonitorStatus());
            _Monitor.Start();
            // The connection is made asynchronously after Start, so the test polls for it instead
            // of asserting right away.
            Assert.True(WaitUntil(() => _Monitor.GetStatus().IsConnected()));
            IAnalyticsMonitorStatusCOM status = _Monitor.GetStatus();
            Assert.True(status.IsStarted());
            Assert.False(string.IsNullOrEmpty(status.CookieId()));
            _Monitor.Stop();
            Assert.False(_Monitor.GetStatus().IsStarted());
            // Test mode set on the settings is carried to the server, which records it on the
            // product.
            Assert.True(_Server.GetRecord(_Product).TestMode);
        }

        [Fact]
        public void Initialize_refuses_empty_product_bad_version_and_a_second_call()
        {
            // Both an empty product and a version that does not parse as a version ("1.2.x") are
            // refused, and no status object exists until a call succeeds.
            Assert.False(_Monitor.InitializeMonitor("", "1.0", _Server.Uri.ToString()));
            Assert.False(_Monitor.InitializeMonitor(_Product, "1.2.x", _Server.Uri.ToString()));
            Assert.Null(_Monitor.GetStatus());
            Assert.Contains("Initialized: False", _Monitor.GetMonitorStatus());
            Assert.True(_Monitor.InitializeMonitor(_Product, "1.2", _Server.Uri.ToString()));
            // Once one call has succeeded, any further call returns false, whatever version it
            // gives.
            Assert.False(_Monitor.InitializeMonitor(_Product, "1.3", _Server.Uri.ToString()));
        }

        [Fact]
        public void Tracked_usage_reaches_the_server()
        {
            _Monitor.AddEventListener(_Listener);
            Assert.True(_Monitor.InitializeMonitorWithSettingsObj(Settings()));
            _Monitor.Start();
            // The first send (and its save, which splits running spans) is over before tracking.
            Assert.True(WaitUntil(() => _Listener.CountMessages("Result of sending statistics message") > 0));
            _Monitor.TrackFeature("Open");
            _Monitor.TrackFeature("Open");
            _Monitor.TrackFeatureStart("Export");
            // The sleep gives Export a measurable span; the check below accepts any active time of
            // 20 ms or more.
            Thread.Sleep(30);
            _Monitor.TrackFeatureStop("Export");
            _Monitor.TrackFeatureValue("Size", 5);
            _Monitor.TrackFeatureValue("Size", 7);
            _Monitor.TrackFeatureStart("Print");
            // Starting and then cancelling a feature counts one cancel and leaves its active time
            // at zero.
            _Monitor.TrackFeatureCancel("Print");
            _Monitor.TrackExceptionRawMessage("System.IO.IOException", "Disk full", "at Save()", "saving");
            // The same exception reported twice must give two server records, not one merged
            // record.
            _Monitor.TrackExceptionRawMessage("System.IO.IOException", "Disk full", "at Save()", "saving");
            // Stop comes before the record is read, because the assertions expect everything
            // tracked to be at the server once Stop returns.
            _Monitor.Stop();

            ProductRecord record = _Server.GetRecord(_Product);
            Assert.Equal(2, record.Features["Open"].Hits);
            Assert.Equal(1, record.Features["Export"].TimedCount);
            Assert.True(record.Features["Export"].ActiveTime >= TimeSpan.FromMilliseconds(20));
            Assert.Equal(2, record.Features["Size"].ValueCount);
            // The value sum is the two values added together: 5 + 7 = 12.
            Assert.Equal(12, record.Features["Size"].ValueSum);
            Assert.Equal(1, record.Features["Print"].Cancels);
            Assert.Equal(TimeSpan.Zero, record.Features["Print"].ActiveTime);
            Assert.Equal(2, record.Exceptions.Count);
            // Index 1 is the second of the two identical exceptions.
            ExceptionRecord exception = record.Exceptions[1];
            Assert.Equal("System.IO.IOException", exception.Type);
            Assert.Equal("Disk full", exception.Message);
            Assert.Equal("saving", exception.Context);
        }

        [Fact]
        public void A_newer_version_reaches_the_listeners_log()
        {
            _Server.NewVersion = new Version(3, 1);
            _Server.DownloadUri = "http://127.0.0.1/download";
            _Server.CurrentVersionDeprecated = true;
            AnalyticsMonitorSettingsCOM settings = Settings();
            settings.SetCurrentVersion("2.5.1.0");
            _Monitor.AddEventListener(_Listener);
            Assert.True(_Monitor.InitializeMonitorWithSettingsObj(settings));
            _Monitor.Start();
            Assert.True(WaitUntil(() => _Listener.CountMessages("New version available: 3.1 at http://127.0.0.1/download (current version 2.5.1.0 deprecated: True)") == 1));
        }

        [Fact]
        public void ForceSync_sends_at_once_when_automatic_sync_is_off()
        {
            AnalyticsMonitorSettingsCOM settings = Settings();
            // With automatic sync off, Start and TrackFeature send nothing: the server count is
            // still 0 after the listener logs that sync is off. Only ForceSync delivers "Save".
            settings.SetSynchronizeAutomatically(false);
            _Monitor.AddEventListener(_Listener);
            Assert.True(_Monitor.InitializeMonitorWithSettingsObj(settings));
            _Monitor.Start();
            _Monitor.TrackFeature("Save");
            Assert.True(WaitUntil(() => _Listener.CountMessages("Automatic synchronization is off") > 0));
            Assert.Equal(0, _Server.MessageCount);
            _Monitor.ForceSync();
            Assert.True(WaitUntil(() => _Server.GetRecord(_Product).Features.ContainsKey("Save")));
        }

        [Fact]
        public void Statistics_go_through_the_proxy_of_the_settings()
        {
            int port = FreePort();
            using (HttpListener proxy = new HttpListener())
            {
                // The proxy takes the request for any host and passes its body on to the stand-in server.
                proxy.Prefixes.Add("http://+:" + port + "/");
                proxy.Start();
                // A background thread serves exactly one request. It reads ContentLength64 bytes
                // of the body, posts them with WebClient to the analytics server and writes the
                // server's reply back. The empty catch keeps the thread from faulting when the
                // listener is closed at the end of the using block.
                new Thread(() =>
                {
                    try
                    {
                        HttpListenerContext context = proxy.GetContext();
                        byte[] reply = new WebClient().UploadData(_Server.Uri, new BinaryReader(context.Request.InputStream).ReadBytes((int)context.Request.ContentLength64));
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
                ProxyConfigurationCOM proxyConfig = new ProxyConfigurationCOM();
                proxyConfig.SetProxyConnectionStr("127.0.0.1:" + port);
                AnalyticsMonitorSettingsCOM settings = Settings();
                // The .invalid domain is reserved and never resolves, so a message can reach the
                // server only through the configured proxy.
                settings.SetServerUri("http://analytics.invalid/");
                settings.SetProxyConfig(proxyConfig);
                Assert.True(_Monitor.InitializeMonitorWithSettingsObj(settings));
                _Monitor.Start();
                Assert.True(WaitUntil(() => _Server.MessageCount > 0));
            }
        }

        [Fact]
        public void Installation_info_is_sent_with_the_statistics()
        {
            Assert.True(_Monitor.InitializeMonitorWithSettingsObj(Settings()));
            InstallationProperties properties = new InstallationProperties();
            properties.Add("edition", "community");
            // Installation data is set before Start, and the server record must carry both the
            // installation id and the "edition" property.
            _Monitor.SetInstallationInfoAndProperties("installation-7", properties);
            _Monitor.Start();
            _Monitor.Stop();
            ProductRecord record = _Server.GetRecord(_Product);
            Assert.Equal("installation-7", record.InstallationId);
            Assert.Equal("community", record.Properties["edition"]);
        }

        [Fact]
        public void Listeners_get_log_and_error_messages_of_the_limits()
        {
            AnalyticsMonitorSettingsCOM settings = Settings();
            // With both the storage cap and the daily bandwidth at 0 KB, the listener must see a
            // bandwidth-quota failure message and a storage-limit error, and the server must get
            // no message at all.
            settings.SetMaxStorageSizeInKB(0);
            settings.SetDailyNetworkUtilizationInKB(0);
            _Monitor.AddEventListener(_Listener);
            Assert.True(_Monitor.InitializeMonitorWithSettingsObj(settings));
            _Monitor.Start();
            _Monitor.Stop();
            Assert.True(_Listener.CountMessages("Failure: Bandwidth quota is reached") > 0);
            Assert.True(_Listener.CountErrors("exceed the storage limit") > 0);
            Assert.Equal(0, _Server.MessageCount);
        }
    }
}
