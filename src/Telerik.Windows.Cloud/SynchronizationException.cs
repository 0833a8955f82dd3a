/*
 * Exception for a failed synchronization that reuses the inner exception's message and carries the
 * given SynchronizationProgress.
 */
using System;

namespace Telerik.Windows.Cloud
{
    public class SynchronizationException : Exception
    {
        /// <summary>
        /// innerException must not be null, because its Message is read in the base constructor
        /// call.
        /// </summary>
        public SynchronizationException(SynchronizationProgress progress, Exception innerException)
            : base(innerException.Message, innerException)
        {
            this.Progress = progress;
        }

        public SynchronizationProgress Progress { get; private set; }
    }
}
