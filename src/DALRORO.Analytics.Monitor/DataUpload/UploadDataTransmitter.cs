/*
 * Sends queued upload items in two stages: it first gets an upload permission from the analytics
 * server, then posts each item through the upload method that permission names. TransmitData
 * drives both stages. It caches the permission in Schema until its uptime expiry and sets a result
 * code on every item it is handed. The code depends on the stage that failed, whether Cancel ran,
 * or whether the item succeeded. m_currentRequest and IsUploading are shared with Cancel under
 * m_lock, so another thread can abort whichever request is blocking.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using DALRORO.Analytics.Monitor.Policy;
using DALRORO.Analytics.Monitor.Status;
using DALRORO.Analytics.Monitor.Messaging;
using System.IO;
using System.Xml;


namespace DALRORO.Analytics.Monitor.DataUpload
{
    /// <summary>
    /// Gets an upload permission from the analytics server, caches it, then sends each item through
    /// the upload method it names.
    /// </summary>
    internal class UploadDataTransmitter : IUploadDataTransmitter
    {
        /// <summary>
        /// Guards IsUploading and m_currentRequest. Cancel takes it from another thread while a
        /// transmit is blocked on the network, so every write of m_currentRequest goes through it.
        /// </summary>
        readonly object m_lock = new object();
        private readonly Guid m_productID;
        private readonly Uri m_baseUri;
        private readonly MonitorPolicy m_policy;
        private readonly ProxyConfiguration m_proxyConfiguration;
        private readonly ILogAnalyticsMonitor m_log;

        /// <summary>
        /// Replaced only when it is null or expired and a query returns a permission. A permission
        /// that refuses uploads is cached too.
        /// </summary>
        internal UploadDataPermission Schema { get; private set; }

        /// <summary>
        /// The request currently in flight, or null between requests. Each request method clears it
        /// in its finally block so Cancel never aborts a finished request.
        /// </summary>
        private WebRequest m_currentRequest;
        /// <summary>
        /// Only Cancel sets this and nothing in this class clears it, so once Cancel has run, each
        /// later TransmitData call ends with UploadCancelled.
        /// </summary>
        private bool m_isCancelled;

        internal UploadDataTransmitter(Guid productID,
                                       Uri baseUri,
                                       MonitorPolicy policy,
                                       ProxyConfiguration proxyConfiguration,
                                       ILogAnalyticsMonitor log)
        {
            m_productID = productID;
            m_baseUri = baseUri;
            m_policy = policy;
            m_proxyConfiguration = proxyConfiguration;
            m_log = log;
        }

        /// <summary>
        /// Written only under m_lock. TransmitData sets it on entry and its finally block clears
        /// it.
        /// </summary>
        public bool IsUploading { get; private set; }

        /// <summary>
        /// Aborting the current request under the lock makes a blocking send or receive throw, so
        /// the upload thread stops quickly.
        /// </summary>
        public void Cancel()
        {
            lock (m_lock)
            {
                m_isCancelled = true;
                WebRequest temp = m_currentRequest;
                if (temp != null)
                {
                    temp.Abort();
                }
            }
        }

        /// <summary>
        /// Builds the permission request from the shared message start plus a LogFiles element
        /// whose totalSize attribute is the sum of all item sizes; for example, items of 1000 and
        /// 2500 bytes give totalSize "3500".
        /// </summary>
        private MessagePayload BuildUploadPermissionMessage(UploadDataItem[] dataItems)
        {
            MessageContent content = new MessageContent();


            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter xw = XmlUtil.CreateXmlWriter(ms))
                {
                    MessageFactory.WriteStart(xw, m_productID, m_policy, null, false, content);

                    long totalSize = 0;
                    for (int i = 0; i < dataItems.Length; i++)
                    {
                        totalSize += dataItems[i].DataSize;
                    }
                    XmlUtil.WriteFullElement(xw, "LogFiles", "totalSize", totalSize.ToString());

                    // Closes the element that WriteStart left open; WriteEndDocument then closes
                    // anything still open.
                    xw.WriteEndElement();
                    xw.WriteEndDocument();
                }



                // Runs after the XmlWriter is disposed, so all buffered XML has been flushed into
                // the stream before its bytes are copied.
                return new MessagePayload(ms.ToArray(), content);

            }
        }




        /// <summary>
        /// Leaves a result on each item: Success, UploadCancelled, UploadDataNotAllowed, or the
        /// error code of the stage that failed. Items after a failed upload keep the code they came
        /// in with.
        /// </summary>
        public void TransmitData(UploadDataItem[] dataItems)
        {
            lock (m_lock)
            {
                // Only one transmit runs at a time; a second caller returns and leaves its items'
                // result codes unchanged.
                if (IsUploading)
                {
                    return;
                }
                IsUploading = true;
            }

            // Taken once, so the expiry check and the validity window of a newly queried
            // permission both use the same uptime.
            TimeSpan now = Timing.Uptime;

            // Used for any failure before a later stage sets its own code, such as when the cached
            // permission is still valid and something throws before uploading starts.
            UploadDataResultCode resultCodeIfError = UploadDataResultCode.NotSend;
            try
            {

                if (m_isCancelled)
                {
                    AssignToAll(dataItems, UploadDataResultCode.UploadCancelled);
                    return;
                }

                // Read into a local so the checks below see one permission even if Schema is
                // replaced.
                UploadDataPermission schema = Schema;


                // The permission is reused until its uptime expiry, so one server query can cover
                // many uploads.
                if (schema == null || schema.IsValidUntil < now)
                {
                    // Set before the query so a failure is reported as a server access problem,
                    // not a data server one.
                    resultCodeIfError = UploadDataResultCode.CouldNotAccessAnalyticsServer;

                    MessagePayload payload = BuildUploadPermissionMessage(dataItems);
                    schema = QueryForLargeDataTransfer(payload, now);

                    if (m_isCancelled)
                    {
                        AssignToAll(dataItems, UploadDataResultCode.UploadCancelled);
                        return;
                    }
                    else if (schema == null)
                    {
                        AssignToAll(dataItems, resultCodeIfError);
                        return;
                    }

                    // Cached even when it refuses uploads, so until it expires later calls fail
                    // with UploadDataNotAllowed without querying the server again.
                    Schema = schema;
                }

                if (m_isCancelled)
                {
                    AssignToAll(dataItems, UploadDataResultCode.UploadCancelled);
                    return;
                }
                else if (schema == null || !schema.IsLargeFilesAllowed)
                {
                    AssignToAll(dataItems, UploadDataResultCode.UploadDataNotAllowed);
                    return;
                }

                // Either an HttpUpload or an FtpUpload, as chosen by ParseUploadMethod.
                IUploadMethod uploader = schema.Uploader;

                // From here failures are blamed on the data server.
                resultCodeIfError = UploadDataResultCode.CouldNotAccessDataServer;

                // Items go one at a time in array order. UploadDataFile sets each item's
                // ResultCode itself, so AssignToAll is only needed for the cancel and exception
                // paths.
                foreach (UploadDataItem dataItem in dataItems)
                {

                    bool success = UploadDataFile(dataItem, uploader);
                   
                    if (m_isCancelled)
                    {
                        // AssignToAll skips Success, so items already sent keep Success and only
                        // the rest become UploadCancelled.
                        AssignToAll(dataItems, UploadDataResultCode.UploadCancelled);
                        return;
                    }
                    else
                    {
                        if (!success)
                        {
                            // After the first failed item the rest are left as they are and get no
                            // further attempts.
                            break;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                // An aborted request is reported as cancelled only when Cancel caused it.
                if (e.Status == WebExceptionStatus.RequestCanceled && m_isCancelled)
                {
                    resultCodeIfError = UploadDataResultCode.UploadCancelled;
                }
                // Uses the code of the stage reached, such as CouldNotAccessDataServer once
                // uploading has begun, and leaves earlier Success results in place.
                AssignToAll(dataItems, resultCodeIfError);
            }
            catch (Exception e)
            {
                m_log.LogError("Error encountered in uploading large files. " + e.Message);
                AssignToAll(dataItems, resultCodeIfError);
            }
            finally
            {
                // Clears the busy flag under the lock on every exit path, so the next TransmitData
                // call can run.
                lock (m_lock)
                {
                    m_currentRequest = null;
                    IsUploading = false;
                }
            }
        }




        /// <summary>
        /// Returns true whenever the server answered, even if IsSuccess judged the reply a failure.
        /// That item gets CouldNotAccessDataServer, but the loop goes on to the next one. It
        /// returns false on quota, cancel, no response or an exception, which stops the loop.
        /// </summary>
        private bool UploadDataFile(UploadDataItem dataItem, IUploadMethod uploader)
        {
            try
            {
                WebRequest req = uploader.CreateRequest(dataItem);

                // Computed before the quota check, because the same length decides the quota and
                // is sent as ContentLength.
                long outMessageLength = uploader.CalculateLength(dataItem);

                if (!MessageSendingHelper.CanSendWithinDailyBandwidth(m_policy, outMessageLength))
                {
                    m_log.LogMessage(String.Format("Bandwidth quota is reached ({0} KB)", m_policy.Info.BandwidthUtilization / 1024d));
                    // Marked Success so AssignToAll will not overwrite it and the item is not
                    // retried.
                    dataItem.ResultCode = UploadDataResultCode.Success; // Just fake it.
                    return false;
                }

                MessageSendingHelper.ApplyProxy(m_proxyConfiguration, req);
                // ContentLength must be set before GetRequestStream.
                req.ContentLength = outMessageLength;

                lock (m_lock)
                {
                    // Published under the lock so Cancel can abort it; the flag is checked right
                    // after so a Cancel that ran just before is not missed.
                    m_currentRequest = req;
                }
                // Returns without setting ResultCode; the caller's loop then sees m_isCancelled
                // and marks the item UploadCancelled.
                if (m_isCancelled)
                {
                    return false;
                }

                using (Stream stream = req.GetRequestStream())
                {
                    uploader.OutputToStream(dataItem, stream);

                    stream.Flush();
                    stream.Close();
                }

                using (WebResponse response = req.GetResponse())
                {
                    // Leaves the item's ResultCode unchanged and stops the loop.
                    if (response == null)
                    {
                        return false;
                    }

                    dataItem.ResultCode = uploader.IsSuccess(response) ? UploadDataResultCode.Success : UploadDataResultCode.CouldNotAccessDataServer;
                    response.Close();
                }


                // Cleared before the bandwidth is counted; the finally block clears it again on
                // the failure paths.
                lock (m_lock)
                {
                    m_currentRequest = null;
                }

                // Only counted after a completed response.
                MessageSendingHelper.AddToDailyBandwidth(m_policy, outMessageLength);

                return true;
            }
            catch (Exception e)
            {
                m_log.LogMessage("Failed to upload large data file. " + e.Message);
                // A request aborted by Cancel throws here, so the flag decides whether this counts
                // as a cancel or a data server failure.
                dataItem.ResultCode = m_isCancelled ? UploadDataResultCode.UploadCancelled : UploadDataResultCode.CouldNotAccessDataServer;
                return false;
            }
            finally
            {
                lock (m_lock)
                {
                    m_currentRequest = null;
                }
            }
        }

        /// <summary>
        /// Returns null on a reached quota, a cancel, any exception, or a reply without a
        /// LogFileLocation element. TransmitData treats null as CouldNotAccessAnalyticsServer
        /// unless the cancel flag is set.
        /// </summary>
        private UploadDataPermission QueryForLargeDataTransfer(MessagePayload payload, TimeSpan uptime)
        {

            // The target address is derived from the base address and the message content rather
            // than being fixed.
            Uri transmitUri = MessageSendingHelper.GetUri(m_baseUri, payload.Content);

            try
            {
                // The as-cast yields null when the address does not produce an HTTP request, which
                // the check below turns into an exception logged by the catch.
                HttpWebRequest htReq = WebRequest.Create(transmitUri) as HttpWebRequest;

                if (htReq == null)
                {
                    throw new InvalidOperationException("Could not create a HttpWebRequest");
                }

                htReq.Method = "POST";
                htReq.ContentType = "text/xml";

                // always cookies
                htReq.CookieContainer = m_policy.RuntimeStatus.CookieContainer;

                MessageSendingHelper.ApplyProxy(m_proxyConfiguration, htReq);


                htReq.ContentLength = payload.Data.Length;

                // The quota is checked before the request is published, so a blocked query never
                // opens a connection.
                if (!MessageSendingHelper.CanSendWithinDailyBandwidth(m_policy, payload.Data.Length))
                {
                    m_log.LogMessage(String.Format("Bandwidth quota is reached ({0} KB)", m_policy.Info.BandwidthUtilization / 1024d));
                    return null;
                }

                lock (m_lock)
                {
                    m_currentRequest = htReq;
                }
                // Published first and checked second, so a Cancel that lands between them is still
                // seen, either here or as an aborted request.
                if (m_isCancelled)
                {
                    return null;
                }


                using (Stream stream = htReq.GetRequestStream())
                {
                    stream.Write(payload.Data, 0, payload.Data.Length);

                    stream.Flush();
                    stream.Close();
                }
                string reply = null;

                // The reply is read fully as UTF-8 text before any parsing.
                using (WebResponse response = htReq.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            reply = sr.ReadToEnd();
                        }
                        stream.Close();
                    }
                    response.Close();
                }

                // Counted only after a full request and response, so a query that throws midway
                // adds nothing.
                MessageSendingHelper.AddToDailyBandwidth(m_policy, payload.Data.Length);
                // Counts characters of the reply, not bytes on the wire.
                MessageSendingHelper.AddToDailyBandwidth(m_policy, reply.Length);

                if (m_isCancelled)
                {
                    return null;
                }

                // The uptime is the one taken when TransmitData began, so the cache window starts
                // then rather than when the reply arrived.
                return UploadDataPermission.ParseFromXmlString(reply, uptime, m_policy, m_log);
            }
            catch (Exception e)
            {
                m_log.LogMessage("Failed to obtain large data transfer policy. " + e.Message);
                return null;
            }
            finally
            {
                lock (m_lock)
                {
                    m_currentRequest = null;
                }
            }
        }

        /// <summary>
        /// Items already marked Success keep that result.
        /// </summary>
        private static void AssignToAll(UploadDataItem[] dataFiles, UploadDataResultCode resultCode)
        {
            // Overwrites every code other than Success, including codes set by earlier calls.
            foreach (UploadDataItem dataFile in dataFiles)
            {
                if (dataFile.ResultCode != UploadDataResultCode.Success)
                {
                    dataFile.ResultCode = resultCode;
                }
            }
        }



        /// <summary>
        /// The server's answer to a permission query: how long it may be reused, whether uploads
        /// are allowed, and how to send them.
        /// </summary>
        internal class UploadDataPermission
        {

            /// <summary>
            /// A point in process uptime, not wall clock time.
            /// </summary>
            internal TimeSpan IsValidUntil { get; set; }
            /// <summary>
            /// False when the url is missing or empty, or when no upload method could be built from
            /// it.
            /// </summary>
            internal bool IsLargeFilesAllowed { get; set; }
            /// <summary>
            /// Null whenever IsLargeFilesAllowed is false.
            /// </summary>
            internal IUploadMethod Uploader { get; set; }

            /// <summary>
            /// Only the first LogFileLocation element in the reply is used; its validity is uptime
            /// plus the policy's cache time, whatever the server says.
            /// </summary>
            internal static UploadDataPermission ParseFromXmlString(string reply, TimeSpan uptime, MonitorPolicy policy, ILogAnalyticsMonitor log)
            {
                UploadDataPermission res = new UploadDataPermission();

                // Example: a cache time of 300 seconds at uptime 10 minutes gives validity until
                // uptime 15 minutes.
                TimeSpan cacheTimeSpan = TimeSpan.FromSeconds(policy.SettingsRestrictions.MaxLargeDataSetupCacheTimeInSeconds.Value);
                res.IsValidUntil = uptime + cacheTimeSpan;

                using (XmlReader xr = XmlReader.Create(new StringReader(reply)))
                {
                    while (xr.Read())
                    {
                        if ("LogFileLocation" == xr.Name && xr.NodeType == XmlNodeType.Element)
                        {
                            string urlString = xr.GetAttribute("url");

                            // A missing or empty url, or one no upload method can be made from,
                            // means uploads are refused, though the permission is still cached.
                            res.IsLargeFilesAllowed = !String.IsNullOrEmpty(urlString);

                            if (res.IsLargeFilesAllowed)
                            {
                                // The reader is still on the LogFileLocation element, which
                                // ParseUploadMethod checks before reading on.
                                res.Uploader = ParseUploadMethod(xr, urlString, log);
                                res.IsLargeFilesAllowed = res.Uploader != null;
                            }
                            return res;
                        }
                    }
                }
                // A reply without a LogFileLocation element counts as a failed query.
                return null;
            }

            private static IUploadMethod ParseUploadMethod(XmlReader xr, string urlString, ILogAnalyticsMonitor log)
            {
                try
                {
                    Uri uri;
                    // Only an absolute address is accepted; a relative url makes the permission
                    // refuse uploads.
                    if (!Uri.TryCreate(urlString, UriKind.Absolute, out uri))
                    {
                        return null;
                    }
                    if (xr.Name != "LogFileLocation")
                    {
                        return null;
                    }

                    // Assigning by key means a repeated header name keeps its last value; a header
                    // with an empty name or value is skipped.
                    Dictionary<string, string> headers = new Dictionary<string, string>();

                    NetworkCredential networkCredential = null;
                    string bodyTemplate = null;
                    string bodyEncodingName = null;

                    // Reads to the end of the document, so child elements of any later element are
                    // also taken.
                    while (xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "Header":
                                    string headerName = xr.GetAttribute("name");
                                    string headerValue = xr.GetAttribute("value");
                                    if (String.IsNullOrEmpty(headerName) || String.IsNullOrEmpty(headerValue))
                                    {
                                        continue;
                                    }
                                    headers[headerName] = headerValue;
                                    continue;

                                case "BodyTemplate":
                                    // The encoding name is passed on to HttpUpload as the raw
                                    // attribute text.
                                    bodyEncodingName = xr.GetAttribute("bodyencoding");
                                    bodyTemplate = XmlUtil.GetInnerText(xr);
                                    continue;

                                case "NetworkCredential":
                                    string userName = xr.GetAttribute("username");
                                    string password = xr.GetAttribute("password");
                                    // A credential is built only when both the user name and the
                                    // password are present.
                                    if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
                                    {
                                        networkCredential = new NetworkCredential(userName, password);
                                    }
                                    continue;

                                default:
                                    continue;
                            }
                        }
                    }

                    switch (uri.Scheme.ToLower())
                    {
                        case "http":
                        case "https":
                            // The template arrives as Base64 text and is decoded as UTF-8.
                            string body = bodyTemplate == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(bodyTemplate));
                            return new HttpUpload(log)
                                        {
                                            Uri = uri,
                                            Template = body,
                                            Headers = headers,
                                            BodyEncoding = bodyEncodingName
                                        };

                        case "ftp":
                            // Headers and the body template are not used for FTP; only the address
                            // and the credential are.
                            return new FtpUpload()
                                        {
                                            Uri = uri,
                                            NetworkCredential = networkCredential
                                        };
                    }

                    // Any scheme other than http, https or ftp leaves no uploader.
                    log.LogMessage("Unknown data upload scheme: " + uri.Scheme);
                    return null;

                }
                catch (Exception e)
                {
                    log.LogMessage("Unable to convert large file upload schema. " + e.Message);
                    return null;
                }
            }


            /// <summary>
            /// True only when the permission has expired and did not allow uploads.
            /// </summary>
            public bool IsBlocked(TimeSpan uptime)
            {
                // For example, with validity until uptime 15 minutes and uploads refused, this is
                // true at 16 minutes but false at 14 minutes.
                return IsValidUntil < uptime && !IsLargeFilesAllowed;
            }

        }

    }
}
