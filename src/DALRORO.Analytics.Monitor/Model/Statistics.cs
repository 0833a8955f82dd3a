using System;
using System.Collections.Generic;

namespace DALRORO.Analytics.Monitor.Model
{
    /// <summary>
    /// The sessions not yet fully sent, the open one among them. Each message carries every kept
    /// session whole: features as running totals, exceptions and logs as the entries not yet sent.
    /// </summary>
    internal class Statistics
    {
        internal List<Session> Sessions { get; private set; }
        internal Session CurrentSession { get; private set; }
        internal TimeSpan TotalRuntime { get; set; }

        internal Statistics()
        {
            Sessions = new List<Session>();
        }

        internal void StartSession(string installationId)
        {
            CurrentSession = new Session(Guid.NewGuid(), installationId, Timing.Now, Timing.Uptime);
            Sessions.Add(CurrentSession);
        }

        internal void EndSession()
        {
            CurrentSession = null;
        }

        internal Statistics Copy()
        {
            Statistics copy = new Statistics { TotalRuntime = TotalRuntime };
            foreach (Session session in Sessions)
            {
                Session sessionCopy = session.Copy();
                copy.Sessions.Add(sessionCopy);
                if (session == CurrentSession)
                {
                    copy.CurrentSession = sessionCopy;
                }
            }
            return copy;
        }

        internal Statistics CreateSnapshot()
        {
            return Copy();
        }

        /// <summary>
        /// Takes out what a sent snapshot delivered: sessions that were already closed in it, and
        /// the exceptions and logs it held. Sessions, entries and counts added meanwhile stay.
        /// </summary>
        internal void ApplySnapshot(Statistics snapshot)
        {
            foreach (Session sent in snapshot.Sessions)
            {
                Session session = Sessions.Find(s => s.Id == sent.Id);
                if (session == null)
                {
                    continue;
                }
                if (sent != snapshot.CurrentSession)
                {
                    Sessions.Remove(session);
                    continue;
                }
                sent.Exceptions.ForEach(e => session.Exceptions.Remove(e));
                sent.Logs.ForEach(l => session.Logs.Remove(l));
            }
        }
    }
}
