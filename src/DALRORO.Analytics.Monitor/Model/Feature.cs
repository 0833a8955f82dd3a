using System;

namespace DALRORO.Analytics.Monitor.Model
{
    /// <summary>
    /// Usage of one feature in a session: plain hits, timed spans (ActiveStartTime is MinValue
    /// while none runs), cancelled spans and tracked values.
    /// </summary>
    internal class Feature
    {
        internal int SessionHit { get; set; }
        internal int SessionActiveHit { get; set; }
        internal int SessionActiveCount { get; set; }
        internal TimeSpan SessionActiveTime { get; set; }
        internal TimeSpan ActiveStartTime { get; set; }
        internal int SessionCancelCount { get; set; }
        internal int SessionValueCount { get; set; }
        internal long SessionValueSum { get; set; }

        internal Feature()
        {
            ActiveStartTime = TimeSpan.MinValue;
        }

        internal bool IsActive
        {
            get { return ActiveStartTime != TimeSpan.MinValue; }
        }

        internal void AddValue(long value)
        {
            SessionValueCount++;
            SessionValueSum += value;
        }

        /// <summary>
        /// Ends the running span without adding its time; false when none runs.
        /// </summary>
        internal bool Cancel()
        {
            if (!IsActive)
            {
                return false;
            }
            ActiveStartTime = TimeSpan.MinValue;
            SessionCancelCount++;
            return true;
        }

        internal Feature Copy()
        {
            return (Feature)MemberwiseClone();
        }
    }
}
