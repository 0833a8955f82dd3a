/*
 * Names each phase a synchronization run can report through SynchronizationProgress.BeginStage and
 * EndStage; PerformedStages returns the completed ones.
 */
namespace Telerik.Windows.Cloud
{
    public enum SynchronizationStage
    {                 
        Synchronization,
        LoadingLocalDataBase,
        DeletingItemsRemovedOnServer,
        DeletingLocalItemsOnServer,
        DeletingLocalItems,
        MarkingItemsAsDeleted,
        GettingNewAndUpdatedItemsFromServer,
        UpdatingLocalItemsOnServer,
        CreatingLocalItemsOnServer,
        UpdatingItemsLocally,
        CreatingItemsLocally
    }
}
