namespace DALRORO.Analytics.Monitor.Messaging
{
    /// <summary>
    /// The bytes of one message, sent as the body of the request.
    /// </summary>
    internal class MessagePayload
    {
        internal byte[] Data { get; private set; }

        internal MessagePayload(byte[] data)
        {
            Data = data;
        }
    }
}
