/*
 * Turns each upload item into one FTP upload request named after the item's ID, writes the item's
 * bytes as the request body, and treats only a 2xx FTP status as success.
 */
using System;
using System.Net;
using System.IO;

namespace DALRORO.Analytics.Monitor.DataUpload
{
    internal class FtpUpload : IUploadMethod
    {
        public Uri Uri { get; set; }
        public NetworkCredential NetworkCredential { get; set; }

        public WebRequest CreateRequest(UploadDataItem item)
        {
            // The ID in "N" format (32 hex digits, no hyphens) resolves relative to the base Uri,
            // so the base should end in "/" or its last segment is replaced.
            Uri uri = new Uri(this.Uri, item.ID.ToString("N"));
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.KeepAlive = true;
            request.Credentials = NetworkCredential;

            return request;
        }

        public long CalculateLength(UploadDataItem dataContext)
        {
            return dataContext.DataSize;
        }

        public void OutputToStream(UploadDataItem item, Stream stream)
        {
            stream.Write(item.Data, 0, item.DataSize);
        }


        public bool IsSuccess(WebResponse response)
        {
            FtpWebResponse ftpResponse = response as FtpWebResponse;
            if (ftpResponse != null)
            {
                int status = (int)ftpResponse.StatusCode;
                // A response of any other type falls through and counts as failure.
                return (status >= 200 && status < 300);
            }
            return false;
        }



    }
}
