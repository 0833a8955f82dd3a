using System;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// This class represents the data associated with the ConnectivityStatusChangedEvent.
    /// </summary>
    public class ConnectivityStatusChangedEventArgs :  EventArgs
    {
        /// <summary>
        /// This property returns the new status for the Analytics Monitor
        /// </summary>
        public ConnectivityStatus NewStatus { get; private set; }

        /// <summary>
        /// This property returns the old status for the Analytics Monitor
        /// </summary>
        public ConnectivityStatus OldStatus { get; private set; }

        /// <summary>
        /// This constructor creates an instance of the ConnectivityStatusChangedEventArgs class.
        /// </summary>
        /// <param name="newStatus">the new status.</param>
        /// <param name="oldStatus">the old status.</param>
        public ConnectivityStatusChangedEventArgs(ConnectivityStatus newStatus, ConnectivityStatus oldStatus)
        {
            // Both values are taken as given with no check that they differ.
            NewStatus = newStatus;
            OldStatus = oldStatus;
        }
    }
}
