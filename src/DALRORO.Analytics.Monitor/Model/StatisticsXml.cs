/*
 * Converts Statistics to an XElement tree and back, for both the stored file and the server
 * message. Write emits one Session element per session with Feature, Exception and Log children,
 * and an exception's inner exception nests as a child Exception element. Read walks the same shape
 * and rebuilds the objects with XAttribute's explicit casts. String attributes may be absent, but
 * the numeric and time attributes must be present, since casting a missing attribute to a
 * non-nullable type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DALRORO.Analytics.Monitor.Model
{
    /// <summary>
    /// The XML form of Statistics, shared by the stored file and the message to the server.
    /// Times are XML durations; absent strings are absent attributes.
    /// </summary>
    internal static class StatisticsXml
    {
        internal static XElement Write(Statistics stats)
        {
            // Each dictionary key becomes the name attribute; log text goes in the element
            // content, not in an attribute.
            return new XElement("Statistics", new XAttribute("totalRuntime", stats.TotalRuntime),
                stats.Sessions.Select(s => new XElement("Session",
                    new XAttribute("id", s.Id), Attr("installation", s.InstallationId), new XAttribute("start", s.StartDate), new XAttribute("runtime", s.Runtime),
                    s.Features.Select(f => new XElement("Feature", new XAttribute("name", f.Key),
                        new XAttribute("hits", f.Value.SessionHit), new XAttribute("activeHits", f.Value.SessionActiveHit),
                        new XAttribute("activeCount", f.Value.SessionActiveCount), new XAttribute("activeTime", f.Value.SessionActiveTime),
                        new XAttribute("cancels", f.Value.SessionCancelCount), new XAttribute("valueCount", f.Value.SessionValueCount),
                        new XAttribute("valueSum", f.Value.SessionValueSum))),
                    s.Exceptions.Select(WriteException),
                    s.Logs.Select(l => new XElement("Log", new XAttribute("time", l.Time), l.Message)))));
        }

        private static XElement WriteException(ExceptionEntry e)
        {
            // The context attribute is written from Message and the message attribute from
            // ExceptionMessage; ReadException maps them back the same way. A null Inner adds no
            // content.
            return new XElement("Exception", new XAttribute("time", e.Time), Attr("context", e.Message), Attr("type", e.Type),
                Attr("source", e.Source), Attr("method", e.Method), Attr("message", e.ExceptionMessage), Attr("stackTrace", e.StackTrace),
                e.Data.Select(d => new XElement("Data", Attr("key", d.Key), Attr("value", d.Value))),
                e.ExtraInfo.Select(d => new XElement("ExtraInfo", Attr("key", d.Key), Attr("value", d.Value))),
                e.Inner == null ? null : WriteException(e.Inner));
        }

        private static XAttribute Attr(string name, string value)
        {
            // A null value yields no attribute, because XElement skips null content; an empty
            // string still writes an empty attribute, so null and empty read back apart.
            return value == null ? null : new XAttribute(name, value);
        }

        /// <summary>
        /// Every read session is closed: a session left open by a process that ended is over.
        /// </summary>
        internal static Statistics Read(XElement element)
        {
            Statistics stats = new Statistics { TotalRuntime = (TimeSpan)element.Attribute("totalRuntime") };
            foreach (XElement s in element.Elements("Session"))
            {
                // The fourth Session constructor value, Timing.Uptime when a session starts, is
                // not written, so TimeSpan.Zero goes there; only the start date and Runtime come
                // back.
                Session session = new Session((Guid)s.Attribute("id"), (string)s.Attribute("installation"), (DateTime)s.Attribute("start"), TimeSpan.Zero) { Runtime = (TimeSpan)s.Attribute("runtime") };
                foreach (XElement f in s.Elements("Feature"))
                {
                    // Assigning through the indexer means a repeated name keeps the last element's
                    // values instead of throwing.
                    session.Features[(string)f.Attribute("name")] = new Feature
                    {
                        SessionHit = (int)f.Attribute("hits"),
                        SessionActiveHit = (int)f.Attribute("activeHits"),
                        SessionActiveCount = (int)f.Attribute("activeCount"),
                        SessionActiveTime = (TimeSpan)f.Attribute("activeTime"),
                        SessionCancelCount = (int)f.Attribute("cancels"),
                        SessionValueCount = (int)f.Attribute("valueCount"),
                        SessionValueSum = (long)f.Attribute("valueSum")
                    };
                }
                session.Exceptions.AddRange(s.Elements("Exception").Select(ReadException));
                session.Logs.AddRange(s.Elements("Log").Select(l => new LogEntry((TimeSpan)l.Attribute("time"), l.Value)));
                stats.Sessions.Add(session);
            }
            return stats;
        }

        private static ExceptionEntry ReadException(XElement e)
        {
            // The first child Exception is the inner one that WriteException nested, so the
            // recursion stops at the innermost exception.
            XElement inner = e.Element("Exception");
            return new ExceptionEntry((TimeSpan)e.Attribute("time"), (string)e.Attribute("context"), (string)e.Attribute("type"),
                (string)e.Attribute("source"), (string)e.Attribute("method"), (string)e.Attribute("message"), (string)e.Attribute("stackTrace"),
                ReadEntries(e, "Data"), ReadEntries(e, "ExtraInfo"), inner == null ? null : ReadException(inner));
        }

        private static List<DataEntry> ReadEntries(XElement e, string name)
        {
            // A missing key or value reads back as null, matching Attr's omission.
            return e.Elements(name).Select(d => new DataEntry((string)d.Attribute("key"), (string)d.Attribute("value"))).ToList();
        }
    }
}
