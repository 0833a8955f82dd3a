/*
 * Base class for records that keep a local copy and synchronize it with a cloud service through a
 * SynchronizationContextPool context, looked up by the record's runtime type on the first call
 * that needs it. Unsaved edits survive local storage as a comma-separated list of property names.
 * PrepareForStoringLocally writes that list before saving, and OnObjectRetrievedFromLocalDataBase
 * replays it after loading. SynchWithObject and OnItemUpdatedOnServer clear it once the record
 * matches the server. Property-change events are raised on the UI dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SyriLin.Sdk.Core.Model.Base;
using SyriLin.Sdk.Core.Model.Interfaces;
using SyriLin.Sdk.Core.Serialization;
using Telerik.Windows.Core.Cloud.Synchronization;

namespace Telerik.Windows.Cloud
{
    public class SynchronizableDataItem : Item, ISynchronizableCloudItem
    {
        private Guid localStorageId;
        private Guid synchronizationId;
        /// <summary>
        /// Null until InitSynchronizationContext attaches a context or SynchronizeAsync,
        /// UpdateAsync or DeleteAsync fetches one lazily; ResetSynchronizationContext sets it back
        /// to null.
        /// </summary>
        private ISynchronizationContext synchContext;
        private bool isObjectModifiedLocally;

        [Key]
        [ServerIgnore]
        public Guid LocalStorageId
        {
            get
            {
                return this.localStorageId;
            }

            set
            {
                this.localStorageId = value;
            }
        }

        /// <summary>
        /// Comma-separated names of properties changed locally but not yet sent, for example
        /// "Title,Price"; ServerIgnore keeps it out of the SynchWithObject copy.
        /// </summary>
        [ServerIgnore]
        public string DirtyProperties
        {
            get;
            set;
        }

        [ServerIgnore]
        public bool IsObjectModifiedLocally
        {
            get
            {
                return this.isObjectModifiedLocally;
            }

            set
            {
                // Unlike SynchronizationId, a change here raises no property-change event.
                if (this.isObjectModifiedLocally != value)
                {
                    this.isObjectModifiedLocally = value;
                }
            }
        }

        /// <summary>
        /// Redeclared only to carry ReflectionHelperIgnore; both accessors forward to the base
        /// indexer.
        /// </summary>
        [ReflectionHelperIgnore]
        public new object this[string property]
        {
            get
            {
                return base[property];
            }

            set
            {
                base[property] = value;
            }
        }

        public Guid SynchronizationId
        {
            get
            {
                return this.synchronizationId;
            }

            set
            {
                if (this.synchronizationId != value)
                {
                    this.synchronizationId = value;
                    this.OnPropertyChanged(() => this.SynchronizationId);
                }
            }
        }

        [ServerIgnore]
        [ReflectionHelperIgnore]
        public bool IsSynchronizing
        {
            get
            {
                // A record with no context yet reports that it is not synchronizing.
                if (this.synchContext == null)
                {
                    return false;
                }

                return this.synchContext.IsSynchronizing;
            }
        }

        [ServerIgnore]
        public bool IsDeleted
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the related items.
        /// </summary>
        /// <typeparam name="TItem">The type of the item.</typeparam>
        /// <returns>Collection of all related items</returns>
        public IEnumerable<TItem> GetRelatedItems<TItem>() where TItem : ISynchronizableCloudItem
        {
            Type type = typeof(TItem);
            // DeclaredOnly limits the search to properties declared on TItem itself, so relation
            // properties inherited from a base class are not found.
            var possiblePropertyInfos = type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);

            var possibleProperties = possiblePropertyInfos.Where(
                info => info.GetCustomAttribute<RelationAttribute>() != null);

            // Fails early when TItem has no relation properties at all, with the same message as
            // when none of them targets this type.
            if (possibleProperties.Count() == 0)
            {
                throw new InvalidOperationException("No existing relation to " + this.GetType().FullName + " found on " + typeof(TItem).FullName + ".");
            }

            // SingleOrDefault gives null when no relation property points at this type, so the null
            // check below reports it; several matching properties still throw.
            var targetInfo = possibleProperties.SingleOrDefault(info => info.GetCustomAttribute<RelationAttribute>().RelatedType == this.GetType());
            if (targetInfo == null)
            {
                throw new InvalidOperationException("No existing relation to " + this.GetType().FullName + " found on " + typeof(TItem).FullName + ".");
            }

            RelationAttribute attr = targetInfo.GetCustomAttribute<RelationAttribute>();

            SynchronizationContext<TItem> context = SynchronizationContextPool.GetContextForType<TItem>();

            // Without a pooled context for TItem there is no View to search, so the call fails
            // here.
            if (context == null)
            {
                throw new InvalidOperationException("No SynchronizationContext exists for " + typeof(TItem).FullName + ".");
            }

            // The key is read from this record. For example, with PrimaryKeyProperty "Id" on a
            // relation property named OwnerId, an item is returned when its OwnerId equals this
            // record's Id.
            var primaryRelationKey = this.GetType().GetProperty(attr.PrimaryKeyProperty);

            if (primaryRelationKey == null)
            {
                throw new InvalidOperationException("The PrimaryRelationKey property: " + attr.PrimaryKeyProperty + " on the RelationAttribute does not exist on the relation type: " + attr.RelatedType.FullName);
            }

            // Compares the relation property on each item with this record's key property. An item
            // whose relation property is null is not related.
            return context.View.Where(item => object.Equals(targetInfo.GetValue(item), primaryRelationKey.GetValue(this))).ToList();
        }

        public async Task<SynchronizationProgress> SynchronizeAsync()
        {
            // On the first call the record is also added to the context; UpdateAsync and
            // DeleteAsync never add it.
            if (this.synchContext == null)
            {
                this.synchContext = this.CreateSynchronizationContext();

                await this.synchContext.AddAsync(this);
            }

            // Pending edits are passed to UpdateAsync before the synchronize step below.
            if (this.IsObjectModified)
            {
                await this.UpdateAsync();
            }

            // If the context is already running a synchronization, a new empty
            // SynchronizationProgress is returned instead of starting another run.
            if (!this.synchContext.IsSynchronizing)
            {
                return await this.synchContext.SynchronizeItemAsync(this);
            }
            else
            {
                return new SynchronizationProgress();
            }
        }

        public async Task UpdateAsync()
        {
            if (this.synchContext == null)
            {
                this.synchContext = this.CreateSynchronizationContext();
            }

            await this.synchContext.UpdateAsync(this);
        }

        public async Task DeleteAsync()
        {
            if (this.synchContext == null)
            {
                this.synchContext = this.CreateSynchronizationContext();
            }

            await this.synchContext.DeleteAsync(this);
        }

        /// <summary>
        /// Create a compatible SynchronizationContext with this DataItem.
        /// </summary>
        /// <returns>A compatible SynchronizationContext</returns>
        public virtual ISynchronizationContext CreateSynchronizationContext()
        {
            // Uses the runtime type, so each subclass gets the context registered for it;
            // overrides can supply a different one.
            return SynchronizationContextPool.GetContextForType(this.GetType());
        }

        public void SynchWithObject(ISynchronizableCloudItem source)
        {
            var item = source as IDataItem;
            // Copies the source's property values onto this record and skips members for which
            // ShouldIgnoreProperty returns true, so local-only fields such as LocalStorageId and
            // DirtyProperties keep their values.
            ReflectionHelper.SyncObjectPropertyValues(source as DataItem, this, ShouldIgnoreProperty);
            this.ModifiedAt = item.ModifiedAt;
            this.OnPropertyChanged(() => this.ModifiedAt);
            // After the copy the record equals the server copy, so all local change tracking is
            // cleared.
            this.isObjectModifiedLocally = false;
            this.DirtyProperties = string.Empty;
            base.MarkObjectAsNotModified();
        }

        public void InitSynchronizationContext(ISynchronizationContext context)
        {
            this.synchContext = context;
        }

        /// <summary>
        /// After a reset, the next SynchronizeAsync fetches a context again and adds the record to
        /// it once more.
        /// </summary>
        public void ResetSynchronizationContext()
        {
            this.synchContext = null;
        }

        public void PrepareForStoringLocally()
        {
            // A record whose Id is still empty returns here with its dirty state unchanged.
            if (this.Id == Guid.Empty)
            {
                return;
            }

            // Merges the names in changedProperties into DirtyProperties without duplicates. For
            // example, DirtyProperties "Title" with changes to Title and Price becomes
            // "Title,Price". A null DirtyProperties starts as an empty name list and an empty
            // builder.
            if (this.IsObjectModified)
            {
                this.isObjectModifiedLocally = true;

                string[] dirtyNames = this.DirtyProperties != null ?
                    this.DirtyProperties.Split(new char[] { ',' }) :
                    new string[0];

                if (this.changedProperties.Count > 0)
                {
                    StringBuilder sb = new StringBuilder(this.DirtyProperties);
                    foreach (var item in this.changedProperties)
                    {
                        if (!dirtyNames.Contains(item))
                        {
                            // The comma goes only between names, so the list never starts with
                            // one.
                            if (sb.Length != 0)
                            {
                                sb.Append(',');
                            }

                            sb.Append(item);
                        }
                    }

                    this.DirtyProperties = sb.ToString();
                }
            }
        }

        public virtual void OnObjectRetrievedFromLocalDataBase()
        {
            // A record stored without local edits is loaded as unmodified.
            if (!this.isObjectModifiedLocally)
            {
                this.MarkObjectAsNotModified();
            }
            else
            {
                // Raises a change for each stored name that changedProperties does not yet hold,
                // so names saved by PrepareForStoringLocally are raised again after loading.
                string[] dirtyNames = this.DirtyProperties.Split(new char[] { ',' });

                foreach (var item in dirtyNames)
                {
                    if (!this.changedProperties.Contains(item))
                    {
                        this.OnPropertyChanged(item);
                    }
                }
            }

            // Runs on both paths, after the dirty state has been restored.
            this.OnItemInitialized();
        }

        public void OnItemUpdatedOnServer(object creationInfo)
        {
            // Once the server has the record, the modified state, the dirty list and the local
            // flag are all cleared, as in SynchWithObject.
            this.MarkObjectAsNotModified();
            this.DirtyProperties = string.Empty;
            this.isObjectModifiedLocally = false;
        }

        public void SuspendPropertyChangeTracking()
        {
            //Not implemented in this version of Sync
        }

        public void ResumePropertyChangeTracking()
        {
            //Not implemented in this version of Sync
        }

        /// <summary>
        /// Returns Id, not LocalStorageId.
        /// </summary>
        public Guid GetId()
        {
            return this.Id;
        }

        protected override void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // When called on the dispatcher thread, the event is raised at once; from any other
            // thread it is posted with BeginInvoke and runs later on the dispatcher thread.
            if (Deployment.Current.Dispatcher.CheckAccess())
            {
                base.RaisePropertyChanged(args);
                return;
            }

            Deployment.Current.Dispatcher.BeginInvoke(() => base.RaisePropertyChanged(args));
        }

        /// <summary>
        /// Decides which properties SynchWithObject skips: indexers, members declared on DataItem,
        /// and properties marked ServerIgnore or ReflectionHelperIgnore.
        /// </summary>
        private static bool ShouldIgnoreProperty(PropertyInfo info)
        {
            if (info.GetIndexParameters().Length > 0)
            {
                return true;
            }

            if (info.DeclaringType == typeof(DataItem))
            {
                return true;
            }

            if (info.GetCustomAttribute<ServerIgnoreAttribute>() != null)
            {
                return true;
            }

            if (info.GetCustomAttribute<ReflectionHelperIgnoreAttribute>() != null)
            {
                return true;
            }

            return false;
        }
    }
}
