/*
 * Per-item state returned by ISynchronizationContext.GetSynchronizationStateAsync.
 */
namespace Telerik.Windows.Cloud
{
    public enum SynchronizationState
    { 
        Unknown,
	    NotModified,
	    Modified,
	    ScheduledForUpload,
	    ScheduledForDeletion,
	    Deleted 
    }
}
