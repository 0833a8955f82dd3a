// Stand-in for the analytics server that DALRORO.Analytics.Monitor sends its statistics to: an
// HttpListener on 127.0.0.1 at the port its caller sets. It keeps every message it receives, sums
// them up per product, answers each with a cookie, and adds a newer version, a blocking time or
// an alternative address when it is configured with them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DALRORO.Analytics.Server
{
    /// <summary>
    /// Messages, cookies and counts are kept only in memory while the server runs. A body that is
    /// not an Analytics element carrying a product attribute gets status 400 with an empty reply. A
    /// cookie this server did not hand out is replaced by a new one.
    /// </summary>
    public sealed class AnalyticsServer : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly object _Lock = new object();
        private readonly List<XElement> _Messages = new List<XElement>();
        private readonly HashSet<string> _Cookies = new HashSet<string>();

        public AnalyticsServer(int port)
        {
            Uri = new Uri("http://127.0.0.1:" + port + "/");
            _Listener.Prefixes.Add(Uri.ToString());
            _Listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "AnalyticsServer" }.Start();
        }

        public Uri Uri { get; private set; }

        /// <summary>The version to announce to clients that send an older one; null announces none.</summary>
        public Version NewVersion { get; set; }
        public string DownloadUri { get; set; }
        public bool CurrentVersionDeprecated { get; set; }
        /// <summary>When set, each reply asks the client to send nothing for this long.</summary>
        public TimeSpan? BlockingTime { get; set; }
        /// <summary>When set, each reply names this address for the client's next messages.</summary>
        public string AlternativeUri { get; set; }

        public int MessageCount
        {
            get { lock (_Lock) { return _Messages.Count; } }
        }

        private void Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] reply = Encoding.UTF8.GetBytes(Receive(XElement.Parse(body)).ToString(SaveOptions.DisableFormatting));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        private XElement Receive(XElement message)
        {
            if (message.Name != "Analytics" || message.Attribute("product") == null)
            {
                throw new InvalidDataException("Not an analytics message");
            }
            string cookie = (string)message.Attribute("cookie");
            lock (_Lock)
            {
                _Messages.Add(message);
                if (string.IsNullOrEmpty(cookie) || !_Cookies.Contains(cookie))
                {
                    cookie = Guid.NewGuid().ToString("N");
                    _Cookies.Add(cookie);
                }
            }
            XElement reply = new XElement("AnalyticsReply", new XAttribute("cookie", cookie));
            if (BlockingTime != null)
            {
                reply.Add(new XAttribute("blockSeconds", BlockingTime.Value.TotalSeconds));
            }
            if (AlternativeUri != null)
            {
                reply.Add(new XAttribute("alternativeUri", AlternativeUri));
            }
            Version newVersion = NewVersion;
            if (newVersion != null && newVersion > new Version((string)message.Attribute("version")))
            {
                reply.Add(new XElement("Version", new XAttribute("official", newVersion), new XAttribute("downloadUri", DownloadUri ?? ""),
                    new XAttribute("deprecated", CurrentVersionDeprecated)));
            }
            return reply;
        }

        /// <summary>
        /// What the server holds for a product, from every message received so far: each session
        /// counts with its latest state; an exception counts once per session and time tracked, however often it came.
        /// </summary>
        public ProductRecord GetRecord(string productId)
        {
            ProductRecord record = new ProductRecord();
            Dictionary<string, XElement> sessions = new Dictionary<string, XElement>();
            HashSet<string> seen = new HashSet<string>();
            lock (_Lock)
            {
                foreach (XElement message in _Messages.Where(m => (string)m.Attribute("product") == productId))
                {
                    record.Messages++;
                    record.Version = (string)message.Attribute("version");
                    record.TestMode = (bool)message.Attribute("test");
                    record.InstallationId = (string)message.Attribute("installation");
                    record.Properties = message.Elements("Property").ToDictionary(p => (string)p.Attribute("key"), p => (string)p.Attribute("value"));
                    foreach (XElement session in message.Element("Statistics").Elements("Session"))
                    {
                        string id = (string)session.Attribute("id");
                        XElement known;
                        if (!sessions.TryGetValue(id, out known) || (TimeSpan)known.Attribute("runtime") <= (TimeSpan)session.Attribute("runtime"))
                        {
                            sessions[id] = session;
                        }
                        foreach (XElement e in session.Elements("Exception"))
                        {
                            ExceptionRecord exception = new ExceptionRecord { Type = (string)e.Attribute("type"), Message = (string)e.Attribute("message"), StackTrace = (string)e.Attribute("stackTrace"), Context = (string)e.Attribute("context") };
                            if (seen.Add(id + e.ToString(SaveOptions.DisableFormatting)))
                            {
                                record.Exceptions.Add(exception);
                            }
                        }
                    }
                }
            }
            foreach (XElement session in sessions.Values)
            {
                record.Sessions[(string)session.Attribute("id")] = (TimeSpan)session.Attribute("runtime");
                foreach (XElement f in session.Elements("Feature"))
                {
                    FeatureRecord feature;
                    if (!record.Features.TryGetValue((string)f.Attribute("name"), out feature))
                    {
                        record.Features[(string)f.Attribute("name")] = feature = new FeatureRecord();
                    }
                    feature.Hits += (int)f.Attribute("hits");
                    feature.TimedCount += (int)f.Attribute("activeCount");
                    feature.ActiveTime += (TimeSpan)f.Attribute("activeTime");
                    feature.Cancels += (int)f.Attribute("cancels");
                    feature.ValueCount += (int)f.Attribute("valueCount");
                    feature.ValueSum += (long)f.Attribute("valueSum");
                }
            }
            return record;
        }

        public void Dispose()
        {
            _Listener.Close();
        }
    }

    public class ProductRecord
    {
        public int Messages;
        public string Version;
        public bool TestMode;
        public string InstallationId;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
        public Dictionary<string, TimeSpan> Sessions = new Dictionary<string, TimeSpan>();
        public Dictionary<string, FeatureRecord> Features = new Dictionary<string, FeatureRecord>();
        public List<ExceptionRecord> Exceptions = new List<ExceptionRecord>();
    }

    public class FeatureRecord
    {
        public int Hits;
        public int TimedCount;
        public TimeSpan ActiveTime;
        public int Cancels;
        public int ValueCount;
        public long ValueSum;
    }

    public class ExceptionRecord
    {
        public string Type;
        public string Message;
        public string StackTrace;
        public string Context;
    }
}
