/*
 * Intercepts exceptions raised through the diagnostics base class, marks them handled and
 * cancelled, and sends a report to the cloud keyed by a hash of the stack trace. When
 * IsUserNotifiedOnException is set, a message box is shown on the dispatcher first, and the report
 * is sent only if the user answers OK.
 */
using System;
using System.Threading.Tasks;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Cloud
{
    public class RadCloudDiagnostics : RadDiagnostics
    {
        /// <summary>
        /// Holds the dispatcher of whichever thread first initializes this type, taken from a
        /// throwaway Border.
        /// </summary>
        static readonly Dispatcher Dispatcher = new System.Windows.Controls.Border().Dispatcher;

        public RadCloudDiagnostics()
        {
            this.ExceptionOccurred += OnExceptionOccurred;
        }

        public bool IsUserNotifiedOnException { get; set; }

        private async void OnExceptionOccurred(object sender, ExceptionOccurredEventArgs args)
        {
            // Both flags are set synchronously, before any await, so the raising code sees them
            // when the handler returns.
            args.Handled = true;
            args.Cancel = true;

            if (this.IsUserNotifiedOnException)
            {
                // BeginInvoke queues the dialog without waiting, so the handler returns at once.
                Dispatcher.BeginInvoke(() => this.NotifyUser(args));
            }
            else
            {
                await this.SendReportToCloud(args);
            }
        }

        private async void NotifyUser(ExceptionOccurredEventArgs eventArgs)
        {
            var result = await RadMessageBox.ShowAsync(this.MessageBoxInfo.Title, this.MessageBoxInfo.Buttons, this.MessageBoxInfo.Content);
            if (result.Result == DialogResult.OK)
            {
                await this.SendReportToCloud(eventArgs);
            }
        }

        private async Task<bool> SendReportToCloud(ExceptionOccurredEventArgs eventArgs)
        {
            // Reports with identical stack traces share the same hash value.
            int hashCode = eventArgs.Exception.StackTrace.GetHashCode();
            return await CloudProvider.CurrentProvider.SendDiagnosticsInfoToCloudAsync(hashCode, this.DiagnosticInfo);
        }
    }
}
