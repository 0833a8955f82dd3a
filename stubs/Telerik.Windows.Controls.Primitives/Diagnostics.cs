// Stand-in for the maker's diagnostics component (phone control library): Init hooks the application's unhandled
// exceptions, fills DiagnosticInfo and raises ExceptionOccurred; a handler that sets Handled keeps the app running.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    public class ExceptionOccurredEventArgs : EventArgs
    {
        public ExceptionOccurredEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }

        public bool Cancel { get; set; }
    }

    public class MessageBoxInfoModel
    {
        public object Title { get; set; }

        public object Content { get; set; }

        public MessageBoxButtons Buttons { get; set; }
    }

    public class RadDiagnostics
    {
        public RadDiagnostics()
        {
            this.MessageBoxInfo = new MessageBoxInfoModel { Title = "Error", Content = "An error occurred. Send the error report?", Buttons = MessageBoxButtons.OkCancel };
        }

        public event EventHandler<ExceptionOccurredEventArgs> ExceptionOccurred;

        public MessageBoxInfoModel MessageBoxInfo { get; set; }

        public string DiagnosticInfo { get; private set; }

        public void Init()
        {
            Application.Current.DispatcherUnhandledException += this.OnUnhandledException;
        }

        /// <summary>
        /// This stub shows no message box from MessageBoxInfo and sends no report, unlike the real
        /// component, which asks the user and then offers to e-mail the report.
        /// </summary>
        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            this.DiagnosticInfo = string.Format("Time: {0:o}\r\nOS: {1}\r\nException: {2}", DateTime.Now, Environment.OSVersion, e.Exception);
            var args = new ExceptionOccurredEventArgs(e.Exception);
            EventHandler<ExceptionOccurredEventArgs> handler = this.ExceptionOccurred;
            if (handler != null)
            {
                handler(this, args);
            }

            e.Handled = args.Handled;
        }
    }
}
