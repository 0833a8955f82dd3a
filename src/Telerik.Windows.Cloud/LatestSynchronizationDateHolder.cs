/*
 * Keeps the latest synchronization date as a DateTime, with a string Id marked as its key.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Telerik.Windows.Cloud
{
    internal class LatestSynchronizationDateHolder
    {
        public LatestSynchronizationDateHolder()
        {
        }

        [Key]
        public string Id { get; set; }

        public DateTime LatestSyncDate { get; set; }
    }
}
