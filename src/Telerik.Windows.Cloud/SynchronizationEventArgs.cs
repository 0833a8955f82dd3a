/*
 * Event data that pairs a text message with its LogEventType; both are set in the constructor and
 * only readable from outside.
 */
using System;

namespace Telerik.Windows.Cloud
{
    public class SynchronizationEventArgs : EventArgs
    {
        private string message;

        public SynchronizationEventArgs(string message, LogEventType type)
        {
            this.message = message;
            this.EventType = type;
        }

        public string Message
        {
            get
            {
                return this.message;
            }
        }

        public LogEventType EventType { get; private set; }
    }
}
