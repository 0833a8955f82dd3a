using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.Windows.Core.Cloud.Synchronization;

namespace Telerik.Windows.Cloud.Azure
{
    /// <summary>
    /// Any property change raised through OnPropertyChanged marks the item modified. A sync context
    /// is created on the first call to SynchronizeAsync, UpdateAsync or DeleteAsync.
    /// </summary>
    public class AzureSynchronizableCloudItem : AzureItem, ISynchronizableCloudItem
    {
        private Guid guidID = Guid.Empty;
        private string id;
        private bool isObjectModified;
        private ISynchronizationContext context;
        private DateTime createdAt;
        private DateTime modifiedAt;
        private Guid synchronizationId;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the time when the item was created.
        /// </summary>
        [Microsoft.WindowsAzure.MobileServices.CreatedAt]
        public DateTime CreatedAt 
        {
            get
            {
                return this.createdAt;
            }
            set
            {
                if (this.createdAt != value)
                {
                    this.createdAt = value;
                    this.OnPropertyChanged("CreatedAt");
                }                
            }
        }

        /// <summary>
        /// Gets or sets the time when the item was last modified.
        /// </summary>
        [Microsoft.WindowsAzure.MobileServices.UpdatedAt]
        public DateTime ModifiedAt 
        {
            get
            {
                return this.modifiedAt;
            }
            set
            {
                if (this.modifiedAt != value)
                {
                    this.modifiedAt = value;
                    this.OnPropertyChanged("ModifiedAt");
                }
            }
        }

        /// <summary>
        /// Determines whether the item is soft deleted by the server.
        /// </summary>
        [JsonIgnore]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets a value indicating whether reflects that the object is changed after the last synchronization.
        /// </summary>
        [JsonIgnore]
        public bool IsObjectModified
        {
            get
            {
                return this.isObjectModified;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether reflects that the object was local and still has to update on the server.
        /// </summary>
        [JsonIgnore]
        public bool IsObjectModifiedLocally { get; set; }

        /// <summary>
        /// LocalStorageId is the key in the local database and is never serialized to the server.
        /// </summary>
        [JsonIgnore, System.ComponentModel.DataAnnotations.Key]
        public Guid LocalStorageId 
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the synchronization id of the services sending the synchronization request.
        /// </summary>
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
                    this.OnPropertyChanged("SynchronizationId");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether synchronization is in progress.
        /// </summary>
        [JsonIgnore]
        public bool IsSynchronizing
        {
            get
            {
                // No context is set before InitSynchronizationContext or after
                // ResetSynchronizationContext, so nothing is synchronizing.
                if (this.context == null)
                {
                    return false;
                }

                return this.context.IsSynchronizing;
            }          
        }

        [JsonProperty(PropertyName = "id")]
        public string Id 
        {
            get
            {
                return this.id;
            }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.OnPropertyChanged("Id");
                } 
            }
        }

        public IEnumerable<TItem> GetRelatedItems<TItem>() where TItem : ISynchronizableCloudItem
        {
            throw new NotImplementedException();
        }

        public override Guid GetId()
        {
            return this.guidID;
        }

        public void InitSynchronizationContext(ISynchronizationContext context)
        {
            this.context = context;
        }

        public void MarkObjectAsNotModified()
        {
            this.isObjectModified = false;
        }

        /// <summary>
        /// A server-side update clears both the in-memory and the local modified flags.
        /// </summary>
        public void OnItemUpdatedOnServer(object creationInfo)
        {
            this.MarkObjectAsNotModified();
            this.IsObjectModifiedLocally = false;    
        }

        /// <summary>
        /// Rebuilds the in-memory flag from IsObjectModifiedLocally, so an item loaded with pending
        /// edits still counts as modified.
        /// </summary>
        public void OnObjectRetrievedFromLocalDataBase()
        {
            if (this.IsObjectModifiedLocally == false)
            {
                this.MarkObjectAsNotModified();
            }
            else
            {
                this.isObjectModified = true;
            }
        }

        public void PrepareForStoringLocally()
        {
            // Until Id holds a non-empty Guid, edits are not copied into IsObjectModifiedLocally.
            if (this.guidID == Guid.Empty)
            {
                return;
            }

            if (this.IsObjectModified)
            {
                this.IsObjectModifiedLocally = true;
            }   
        }

        public void ResetSynchronizationContext()
        {
            this.context = null;
        }

        public void ResumePropertyChangeTracking()
        {
        }

        public void SuspendPropertyChangeTracking()
        {
        }

        /// <summary>
        /// The flags must be cleared after the copy, because the copied setters mark the item
        /// modified again.
        /// </summary>
        public void SynchWithObject(ISynchronizableCloudItem source)
        {
            ReflectionHelper.SyncObjectPropertyValues(source as AzureSynchronizableCloudItem, this, ShouldIgnoreProperty);
            this.ModifiedAt = source.ModifiedAt;
            this.IsObjectModifiedLocally = false;
            this.MarkObjectAsNotModified();
        }

        /// <summary>
        /// Creates a synchronization context in order to serialize OR cloud item synchronization processes.
        /// </summary>
        /// <returns>A newly created instance of a context.</returns>
        public virtual ISynchronizationContext CreateSynchronizationContext()
        {
            // The context is looked up by the runtime type of the item, not by this base type.
            return SynchronizationContextPool.GetContextForType(this.GetType());
        }

        /// <summary>
        /// Adds or updates the item from the local store and the cloud source.
        /// </summary>
        /// <returns>The synchronization progress in form of SynchronizationProgress instance.</returns>
        public async Task<SynchronizationProgress> SynchronizeAsync()
        {
            // Only an item without a context is added. An item that already has one is not added
            // again.
            if (this.context == null)
            {
                this.context = this.CreateSynchronizationContext();
                await this.context.AddAsync(this);
            }

            // Pending edits are pushed before the item is synchronized.
            if (this.IsObjectModified)
            {
                await this.UpdateAsync();
            }

            // While the context is already synchronizing, an empty progress is returned and no
            // second pass starts.
            if (this.context.IsSynchronizing == false)
            {
                return await this.context.SynchronizeItemAsync(this);
            }

            return new SynchronizationProgress();
        }

        /// <summary>
        /// Updates the item in the local store and the cloud source.
        /// </summary>
        public async Task UpdateAsync()
        {
            // Unlike SynchronizeAsync, this creates a context without adding the item first.
            if (this.context == null)
            {
                this.context = this.CreateSynchronizationContext();
            }

            await this.context.UpdateAsync(this);
        }

        /// <summary>
        /// Deletes the item from the local store and on the cloud source.
        /// </summary>
        public async Task DeleteAsync()
        {
            if (this.context == null)
            {
                this.context = this.CreateSynchronizationContext();
            }

            await this.context.DeleteAsync(this);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Setting Id also updates guidID. An Id that is not a Guid string makes Guid.Parse
            // throw after the field is assigned. A null Id leaves guidID unchanged.
            if (propertyName == "Id" && this.id != null)
            {
                this.guidID = Guid.Parse(this.id);
            }

            // This runs for every property, including Id and the timestamps, so values set by the
            // server also mark the item modified.
            this.isObjectModified = true;

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Skips indexers, read-only properties, members declared on this class and members marked
        /// ReflectionHelperIgnore. Id, timestamps and flags are therefore never copied.
        /// </summary>
        private static bool ShouldIgnoreProperty(PropertyInfo info)
        {
            if (info.GetIndexParameters().Length > 0)
            {
                return true;
            }

            if (info.CanWrite == false)
            {
                return true;
            }

            if (info.DeclaringType == typeof(AzureSynchronizableCloudItem))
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
