/*
 * Holds one session's features keyed by name, its exceptions and its logs. Copy builds a detached
 * copy: features go through Feature.Copy, a memberwise clone, and exceptions and logs through
 * their own Copy, so changes to the copy's collections do not reach the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRORO.Analytics.Monitor.Model
{
    /// <summary>
    /// One run of the product. StartTime is on the Timing.Uptime clock, StartDate on the wall clock.
    /// </summary>
    internal class Session
    {
        internal Guid Id { get; private set; }
        internal string InstallationId { get; private set; }
        internal DateTime StartDate { get; private set; }
        internal TimeSpan StartTime { get; private set; }
        internal TimeSpan Runtime { get; set; }
        internal Dictionary<string, Feature> Features { get; private set; }
        internal List<ExceptionEntry> Exceptions { get; private set; }
        internal List<LogEntry> Logs { get; private set; }

        internal Session(Guid id, string installationId, DateTime startDate, TimeSpan startTime)
        {
            Id = id;
            InstallationId = installationId;
            StartDate = startDate;
            StartTime = startTime;
            Features = new Dictionary<string, Feature>();
            Exceptions = new List<ExceptionEntry>();
            Logs = new List<LogEntry>();
        }

        internal Session Copy()
        {
            // Id, installation id and start times pass through as they are; Runtime is set after
            // construction because the constructor takes no runtime.
            Session copy = new Session(Id, InstallationId, StartDate, StartTime) { Runtime = Runtime };
            foreach (KeyValuePair<string, Feature> feature in Features)
            {
                copy.Features[feature.Key] = feature.Value.Copy();
            }
            copy.Exceptions.AddRange(Exceptions.Select(e => e.Copy()));
            copy.Logs.AddRange(Logs.Select(l => l.Copy()));
            return copy;
        }
    }
}
