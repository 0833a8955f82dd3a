using System;

namespace DALRORO.Analytics.Monitor.Messaging
{
    /// <summary>
    /// Sends messages to the analytics server in the background. The completion callback gets
    /// null on success, else the reason of the failure.
    /// </summary>
    internal interface IMessagingSubSystem
    {
        void SendMessage(MessagePayload payload, Action<string> completed);
        void WaitForIdle(int timeoutMilliSec);
        int ActiveRequestCount { get; }
    }
}
