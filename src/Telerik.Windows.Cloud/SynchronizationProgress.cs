/*
 * Collects the outcome of a synchronization run: which stages were begun and finished, and which
 * actions touched which locally stored items. Internal code calls BeginStage and EndStage around a
 * stage and RecordItemAction for each item action. Public readers see only the completed stages
 * and the action list for each item. LatestSyncDate can be set only inside the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Cloud
{
    public class SynchronizationProgress
    {
        /// <summary>
        /// Maps each begun stage to whether it has ended; a stage begun but not yet ended maps to
        /// false.
        /// </summary>
        private Dictionary<SynchronizationStage, bool> stagesStore;
        /// <summary>
        /// One entry per LocalStorageId, which is why items with Guid.Empty are rejected.
        /// </summary>
        private Dictionary<Guid, ItemSynchronizationInfo> affectedItems;

        public SynchronizationProgress()
        {
            this.stagesStore = new Dictionary<SynchronizationStage, bool>();
            this.affectedItems = new Dictionary<Guid, ItemSynchronizationInfo>();
        }

        public DateTime LatestSyncDate { get; internal set; }

        public IEnumerable<ItemSynchronizationInfo> AffectedItems
        {
            get
            {
                foreach (var item in this.affectedItems.Values)
                {
                    yield return item;
                }
            }
        }

        public SynchronizationStage[] PerformedStages
        {
            get
            {
                // Lists only stages that reached EndStage, in dictionary enumeration order.
                return this.stagesStore.Keys.Where(stage => this.stagesStore[stage]).ToArray();
            }
        }

        internal void RecordItemAction(ISynchronizableCloudItem item, SynchronizationAction action)
        {
            if (item.LocalStorageId == Guid.Empty)
            {
                throw new InvalidOperationException("Item not stored locally");
            }

            ItemSynchronizationInfo info;
            if (this.affectedItems.TryGetValue(item.LocalStorageId, out info))
            {
                // The entry is replaced rather than changed in place: the action array is copied,
                // extended and stored with the new item reference. For example, an item recorded
                // as [UpdatedLocally] and then as UpdatedOnServer ends up with [UpdatedLocally,
                // UpdatedOnServer]. Update and Synchronized share UpdatedOnServer's value, so
                // recording either one after it throws.
                var actions = info.Actions.ToList();

                if (actions.Contains(action))
                {
                    throw new InvalidOperationException("Action already performed on item");
                }

                actions.Add(action);
                this.affectedItems.Remove(item.LocalStorageId);
                this.affectedItems.Add(item.LocalStorageId, new ItemSynchronizationInfo { Item = item, Actions = actions.ToArray() });
            }
            else
            {
                this.affectedItems.Add(item.LocalStorageId, new ItemSynchronizationInfo { Item = item, Actions = new SynchronizationAction[] { action } });
            }
        }

        internal void BeginStage(SynchronizationStage stage)
        {
            // Beginning the same stage twice throws, because Add rejects a duplicate key.
            this.stagesStore.Add(stage, false);
        }

        internal void EndStage(SynchronizationStage stage)
        {
            // Ending a stage that was never begun adds it as completed, because the indexer setter
            // inserts missing keys.
            this.stagesStore[stage] = true;
        }
    }
}
