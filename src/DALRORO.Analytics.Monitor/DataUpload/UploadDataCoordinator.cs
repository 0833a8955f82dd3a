/*
 * Queues large data items and uploads them on one lazily started background thread, then reports
 * handled items through DataHandled and the log. Start only arms the coordinator; the first
 * AddData after it starts the worker, and each AddData sets the signal that wakes it. The worker
 * snapshots the pending list, hands it to the transmitter, and reports the items it sent. Stop
 * cancels the transmitter, force-reports whatever is still queued and wakes the worker so it can
 * leave. The list and the worker field are shared across threads and guarded by m_lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using DALRORO.Analytics.Monitor.Messaging;
using DALRORO.Analytics.Monitor.Policy;

namespace DALRORO.Analytics.Monitor.DataUpload
{
    /// <summary>
    /// Carries the items that were just handled, so DataHandled subscribers can read their result
    /// codes.
    /// </summary>
    internal class UploadDataEventArgs : EventArgs
    {
        internal UploadDataItem[] Items { get; private set; }

        internal UploadDataEventArgs(UploadDataItem[] items)
        {
            Items = items;
        }
    }

    internal class UploadDataCoordinator : IUploadDataCoordinator, IDisposable
    {
        readonly object m_lock = new object();
        private readonly IUploadDataTransmitter m_transmitter;
        private readonly MonitorPolicy m_policy;
        private readonly List<UploadDataItem> m_pendingDataList = new List<UploadDataItem>();
        private readonly ILogAnalyticsMonitor m_log;

        /// <summary>
        /// Created only when large data is supported and a transmitter exists; in every other case
        /// AddData, Start and Stop return before using it.
        /// </summary>
        private readonly AutoResetEvent m_dataSignal;

        internal UploadDataCoordinator(IUploadDataTransmitter transmitter, MonitorPolicy policy, ILogAnalyticsMonitor log)
        {
            m_transmitter = transmitter;
            m_policy = policy;
            m_log = log;

            if (PlatformUtil.IsLargeDataSupported() && transmitter != null)
            {
                m_dataSignal = new AutoResetEvent(false);
            }
        }


        public event EventHandler<UploadDataEventArgs> DataHandled;

        /// <summary>
        /// Removing an item from the pending list decides which caller reports it, so an item is
        /// reported once even when Stop and the worker race. Example: with items [A, B] where Stop
        /// already removed B, a non-forced call reports only A. With forceEvent true every given
        /// item is reported.
        /// </summary>
        protected virtual void OnDataHandled(UploadDataItem[] items, bool forceEvent)
        {
            if (items.Length == 0)
            {
                return;
            }

            List<UploadDataItem> applicable = new List<UploadDataItem>();
            lock (m_lock)
            {
                foreach (UploadDataItem item in items)
                {
                    if (m_pendingDataList.Remove(item) || forceEvent)
                    {
                        applicable.Add(item);
                        // The payload bytes are released once the item is reported; DataSize still
                        // holds the original length.
                        item.ClearData();
                    }
                }
            }

            if (applicable.Count == 0)
            {
                return;
            }

            // The delegate is copied first, so a subscriber that unsubscribes between the check
            // and the call cannot cause a null invocation.
            EventHandler<UploadDataEventArgs> temp = DataHandled;
            if (temp != null)
            {
                temp(this, new UploadDataEventArgs(applicable.ToArray()));
            }

            // Example: two items give "Upload process completed for 2 items. Results: NotSend,
            // NotSend".
            m_log.LogMessage(String.Format("Upload process completed for {0} item{1}. Result{1}: {2}", applicable.Count, applicable.Count == 1 ? "" : "s", GetItemsDescription(applicable)));
        }

        public bool IsUploading
        {
            // Without a transmitter the coordinator never uploads, so this is false.
            get { return (m_transmitter != null) && m_transmitter.IsUploading; }
        }

        public void Dispose()
        {
            try
            {
                // Any exception from closing is swallowed, so Dispose does not throw.
                if (m_dataSignal != null)
                {
                    m_dataSignal.Close();
                }
            }
            catch { }
        }

        public void AddData(string message, byte[] data, string mimeType)
        {
            // Data given before Start or after Stop is dropped without a log entry.
            if (!PlatformUtil.IsLargeDataSupported() || !m_isStarted || m_transmitter == null)
            {
                return;
            }

            UploadDataItem item = new UploadDataItem(Timing.Uptime, data, message, mimeType);

            lock (m_lock)
            {
                // The limit is read from policy on every call. Example: a limit of 3 with 3 items
                // queued rejects the new item and logs it; an empty list always accepts one item
                // whatever the limit.
                int maxPendingItems = m_policy.SettingsRestrictions.MaxLargeDataItemsWaiting.Value;
                while (m_pendingDataList.Count > 0 && m_pendingDataList.Count >= maxPendingItems)
                {
                    m_log.LogMessage(String.Format("Unable to add upload data. Already {0} pending upload data item{1} in the queue", maxPendingItems, maxPendingItems == 1 ? "" : "s"));
                    return;
                }

                m_pendingDataList.Add(item);
            }

            // The worker is started before signalling, so a freshly created thread still finds the
            // signal set when it first waits.
            StartUploadWorkerThread();
            m_dataSignal.Set();
        }

        private bool IsThreadAlive()
        {
            if (m_uploadWorkerThread != null && m_uploadWorkerThread.IsAlive)
            {
                return true;
            }
            // A dead thread still counts as alive until Stop or the worker's own exit clears the
            // field, so no second worker starts while Stop is running.
            if (m_uploadWorkerThread != null) // Not yet cleared in the finally block of Stop()
            {
                return true;
            }

            return false;
        }




        Thread m_uploadWorkerThread;

        private void StartUploadWorkerThread()
        {
            try
            {

                // This unlocked check skips the lock on the common path; the locked check below
                // settles the race between two AddData calls.
                if (!PlatformUtil.IsLargeDataSupported() || !m_isStarted || IsThreadAlive())
                {
                    return;
                }

                lock (m_lock)
                {
                    if (IsThreadAlive())
                    {
                        return;
                    }

                    try
                    {
                        m_uploadWorkerThread = new Thread(new ThreadStart(RunUploadLoop));
                        m_uploadWorkerThread.IsBackground = true;
                        m_uploadWorkerThread.Name = "DALROROAnalyticsMonitor:UploadDataThread";
                        m_uploadWorkerThread.Start();
                    }
                    catch (Exception e)
                    {
                        m_log.LogError("Failed to start data upload thread. " + e.Message);
                        // Clearing the field lets a later AddData try again.
                        m_uploadWorkerThread = null;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure here is only logged, so the item stays queued and AddData still
                // returns normally.
                m_log.LogMessage("Error starting upload thread: " + e.Message);
            }
        }

        bool m_isStarted = false;

        public void Start()
        {
            if (m_transmitter == null || !PlatformUtil.IsLargeDataSupported())
            {
                return;
            }

            // No thread starts here; the worker begins with the first AddData.
            m_isStarted = true;
        }

        public void Stop()
        {
            if (!PlatformUtil.IsLargeDataSupported() || !m_isStarted)
            {
                return;
            }

            try
            {
                // Clearing the flag first makes AddData refuse new items and tells the worker loop
                // to leave.
                m_isStarted = false;


                UploadDataItem[] pendingItems;

                lock (m_lock)
                {
                    pendingItems = m_pendingDataList.ToArray();
                }

                // Cancel comes before the forced report so an upload in progress is told to stop
                // before its items are reported.
                m_transmitter.Cancel();
                OnDataHandled(pendingItems, true);

                // Setting the signal wakes a worker waiting up to 30 seconds, so it sees the
                // cleared flag and returns at once.
                m_dataSignal.Set();

            }
            catch (Exception e)
            {
                m_log.LogMessage("Failed to stop the large data upload gracefully. No action is required: " + e.Message);
            }
            finally
            {
                // Clearing the field runs even on failure, which releases the worker through its
                // thread check and lets a later Start and AddData create a fresh one.
                m_uploadWorkerThread = null;

            }
        }


        private void RunUploadLoop()
        {
            try
            {
                // A worker that Stop let go leaves once another worker holds the field.
                while (m_isStarted && m_uploadWorkerThread == Thread.CurrentThread)
                {
                        int waitMilliseconds = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
                        // Returns after up to 30 seconds even without a signal, so items queued
                        // while an upload ran are picked up on the next pass.
                        PlatformUtil.Wait(m_dataSignal, waitMilliseconds);
                        if (!m_isStarted || m_uploadWorkerThread != Thread.CurrentThread)
                        {
                            return;
                        }

                        UploadDataItem[] uploadDataList;
                        lock (m_lock)
                        {
                            // The list is copied under the lock and sent outside it, so AddData is
                            // not blocked while the transmitter runs.
                            uploadDataList = m_pendingDataList.ToArray();
                        }
                        if (uploadDataList.Length != 0 && m_isStarted)
                        {
                            try
                            {
                                m_transmitter.TransmitData(uploadDataList);
                            }
                            finally
                            {
                                // Running in finally reports the items even when TransmitData
                                // throws; the exception then ends the loop and is logged below.
                                OnDataHandled(uploadDataList, false);
                            }
                        }
                    
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                // Errors after Stop are not logged, since cancelling the transmitter can make it
                // throw.
                if (m_isStarted)
                {
                    m_log.LogMessage("Unable to complete upload process correctly: " + e.Message);
                }
            }
            finally
            {
                // A worker that leaves on an exception frees the field, so the next AddData starts
                // a new one.
                lock (m_lock)
                {
                    if (m_uploadWorkerThread == Thread.CurrentThread)
                    {
                        m_uploadWorkerThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Joins the result codes with ", " in list order; an empty list gives an empty string.
        /// </summary>
        private static string GetItemsDescription(IEnumerable<UploadDataItem> items)
        {
            StringBuilder sb = new StringBuilder();

            foreach (UploadDataItem item in items)
            {
                sb.Append(sb.Length == 0 ? "" : ", ");
                sb.Append(item.ResultCode);
            }
            return sb.ToString();
        }
        
    }

}
