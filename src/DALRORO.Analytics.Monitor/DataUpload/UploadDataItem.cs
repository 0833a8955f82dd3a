/*
 * Holds one queued upload: its payload, metadata, a fresh random ID used as the upload name, and
 * the result code, which starts as NotSend and is updated by the upload side.
 */
using System;

namespace DALRORO.Analytics.Monitor.DataUpload
{
    internal class UploadDataItem
    {
        internal Guid ID { get; private set; }
        internal byte[] Data { get; private set; }
        internal int DataSize { get; private set; }
        internal TimeSpan Time { get; private set; }
        internal string Message { get; private set; }
        internal string MimeType { get; private set; }

        internal UploadDataResultCode ResultCode { get; set; }

        public UploadDataItem(TimeSpan time, byte[] data, string message, string mime)
        {
            Time = time;

            ID = Guid.NewGuid();
            Data = data;
            // The length is recorded now, so it still reports the original size after ClearData; a
            // null array throws here.
            DataSize = data.Length;

            Message = message;
            MimeType = mime;

            ResultCode = UploadDataResultCode.NotSend;
        }

        public void ClearData()
        {
            // An empty array replaces the payload so its memory can be reclaimed while the item is
            // still referenced.
            Data = new byte[0];
        }
    }
}
