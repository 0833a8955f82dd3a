/*
 * Runs an in-process AnalyticsServer and drives an AnalyticsMonitorCOM client against it through
 * one fixed sequence of feature hits, a timed feature, feature values, a cancelled feature and an
 * exception. The settings object and installation properties are applied before Start. ForceSync
 * sends the events before Stop. The server's record for the product is read only after the monitor
 * has stopped. The exit code is 0 when that record holds four features and one exception,
 * otherwise 1.
 */
using System;
using System.Linq;
using System.Threading;
using DALRORO.Analytics.Monitor;
using DALRORO.Analytics.Monitor.Interop;
using DALRORO.Analytics.Server;

namespace AnalyticsMonitorExample
{
    /// <summary>
    /// Starts the stand-in server, tracks features and an exception through AnalyticsMonitorCOM,
    /// syncs, stops, and prints what the server received. Usage: AnalyticsMonitorExample.exe [port]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Echoes the monitor's log and error notifications to the console with a prefix, so they
        /// appear in order with the example's own output.
        /// </summary>
        private class ConsoleListener : IMonitorEventListener
        {
            public void NewLogMessage(string newLog)
            {
                Console.WriteLine("  log: " + newLog);
            }

            public void NewErrorMessage(string newError)
            {
                Console.WriteLine("  error: " + newError);
            }
        }

        private static int Main(string[] args)
        {
            // The port is the first argument, or 18765 if there is none; a non-numeric argument
            // makes int.Parse throw before the server exists.
            int port = args.Length > 0 ? int.Parse(args[0]) : 18765;
            const string product = "AnalyticsMonitorExample";
            using (AnalyticsServer server = new AnalyticsServer(port) { NewVersion = new Version(2, 0), DownloadUri = "http://127.0.0.1/download" })
            {
                AnalyticsMonitorCOM monitor = new AnalyticsMonitorCOM();
                monitor.AddEventListener(new ConsoleListener());
                AnalyticsMonitorSettingsCOM settings = new AnalyticsMonitorSettingsCOM();
                settings.SetProductId(product);
                settings.SetCurrentVersion("1.0.0.0");
                // The monitor is pointed at this in-process server, so the record read back later
                // comes from this run only.
                settings.SetServerUri(server.Uri.ToString());
                settings.SetTestMode(true);
                Console.WriteLine("Initialized: " + monitor.InitializeMonitorWithSettingsObj(settings));
                InstallationProperties properties = new InstallationProperties();
                properties.Add("edition", "community");
                monitor.SetInstallationInfoAndProperties("example-installation", properties);

                monitor.Start();
                // Two hits on one name still make a single entry in record.Features, which the
                // final count of four relies on.
                monitor.TrackFeature("Open");
                monitor.TrackFeature("Open");
                monitor.TrackFeatureStart("Export");
                // Gives the Export timer roughly 150 ms, which the server reports as that
                // feature's active time.
                Thread.Sleep(150);
                monitor.TrackFeatureStop("Export");
                // Two values for one feature: ValueCount 2, and the printed sum is 120 + 80 = 200.
                monitor.TrackFeatureValue("FileSizeKB", 120);
                monitor.TrackFeatureValue("FileSizeKB", 80);
                monitor.TrackFeatureStart("Print");
                // A cancelled timer still creates the Print entry: Open, Export, FileSizeKB and
                // Print make the four features checked on exit.
                monitor.TrackFeatureCancel("Print");
                monitor.TrackExceptionRawMessage("System.IO.IOException", "The disk is full", "at Report.Save()", "saving the report");
                monitor.ForceSync();
                Console.WriteLine("Started: " + monitor.GetStatus().IsStarted());
                monitor.Stop();

                // Read after Stop, so IsStarted is expected to be false here, while the line
                // printed before Stop shows true.
                IAnalyticsMonitorStatusCOM status = monitor.GetStatus();
                Console.WriteLine("Status after stop: started {0}, runtime {1} ms, cookie {2}, connected {3}", status.IsStarted(), status.Runtime(), status.CookieId(), status.IsConnected());
                Console.Write(monitor.GetMonitorStatus());

                ProductRecord record = server.GetRecord(product);
                Console.WriteLine("Server received {0} messages for {1} {2} (test {3}), installation {4} ({5})", record.Messages, product, record.Version, record.TestMode,
                    record.InstallationId, string.Join(", ", record.Properties.Select(p => p.Key + "=" + p.Value)));
                foreach (var s in record.Sessions)
                {
                    Console.WriteLine("  session {0}: runtime {1} ms", s.Key, (long)s.Value.TotalMilliseconds);
                }
                foreach (var f in record.Features.OrderBy(f => f.Key))
                {
                    Console.WriteLine("  feature {0}: hits {1}, timed {2} ({3} ms), cancelled {4}, values {5} (sum {6})", f.Key, f.Value.Hits, f.Value.TimedCount,
                        (long)f.Value.ActiveTime.TotalMilliseconds, f.Value.Cancels, f.Value.ValueCount, f.Value.ValueSum);
                }
                foreach (ExceptionRecord e in record.Exceptions)
                {
                    Console.WriteLine("  exception {0}: {1} ({2}) {3}", e.Type, e.Message, e.Context, e.StackTrace);
                }
                // 0 only when exactly four feature names and one exception reached the server; any
                // other count returns 1.
                return record.Features.Count == 4 && record.Exceptions.Count == 1 ? 0 : 1;
            }
        }
    }
}
