using System;

namespace DALRORO.Analytics.Monitor.Model
{
    /// <summary>
    /// Describes information that are obtained when a Cloud Service answers an upload request (mostly).
    /// </summary>
    internal class AccessInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessInfo" /> class.
        /// </summary>
        public AccessInfo()
        {
            Clear();
        }

        /// <summary>
        /// Gets or sets the alternative URI.
        /// </summary>
        /// <value>
        /// The alternative URI.
        /// </value>
        public Uri AlternativeUri { get; set; }

        /// <summary>
        /// Gets or sets the time when to start blocking.
        /// </summary>
        /// <value>
        /// The blocking start.
        /// </value>
        /// <seealso cref="SetBlockingTime"/>
        public TimeSpan BlockingStart { get; set; }

        /// <summary>
        /// Gets or sets the time to block until.
        /// </summary>
        /// <value>
        /// The blocking until.
        /// </value>
        /// <seealso cref="SetBlockingTime"/>
        public TimeSpan BlockingUntil { get; set; }

        /// <summary>
        /// Gets or sets the cookie string.
        /// </summary>
        /// <value>
        /// The cookie.
        /// </value>
        public string Cookie { get; set; }

        /// <summary>
        /// Gets or sets the last time a log were uploaded / type of data were send.
        /// </summary>
        /// <value>
        /// The last type send.
        /// </value>
        /// <seealso cref="Clear" />
        public DateTime LastSendTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether the access should be blocked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if blocking; otherwise, <c>false</c>.
        /// </value>
        public bool IsBlocking
        {
            get
            {
                var now = Timing.Uptime;
                // MinValue in both fields is the "no window" marker set by Clear.
                if (BlockingStart == TimeSpan.MinValue && BlockingUntil == TimeSpan.MinValue)
                {
                    return false;
                }

                // Both bounds are inclusive and compare against Timing.Uptime, not wall-clock
                // time.
                if (BlockingStart <= now && now <= BlockingUntil)
                {
                    return true;
                }

                BlockingStart = TimeSpan.MinValue;
                BlockingUntil = TimeSpan.MinValue;
                return false;
            }
        }

        /// <summary>
        /// Clears all information.
        /// </summary>
        public void Clear()
        {
            AlternativeUri = null;
            BlockingStart = TimeSpan.MinValue;
            BlockingUntil = TimeSpan.MinValue;
            Cookie = "";
            LastSendTime = DateTime.MinValue;
        }

        /// <summary>
        /// Sets the time the upload of data should be blocked for.
        /// </summary>
        /// <param name="time">The time.</param>
        public void SetBlockingTime(TimeSpan time)
        {
            var now = Timing.Uptime;
            BlockingStart = now;
            // Example: uptime 10 min, time 5 min blocks until uptime 15 min. A negative time gives
            // an empty window. A sum beyond TimeSpan.MaxValue throws OverflowException.
            BlockingUntil = now + time;
        }
    }
}
