/*
 * Supplies the identifiers used for Everlive sync. Every item gets a fresh random local-storage
 * GUID. One synchronization GUID is kept in the isolated storage for the current user and
 * assembly. GetSynchronizationId loads that GUID lazily, or creates and saves a new one on first
 * use, and caches it in a field. ResetSynchronizationId deletes the file and clears the cache, so
 * the next read generates a different GUID.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Telerik.Windows.Core.Cloud.Synchronization;

namespace Telerik.Windows.Cloud
{
    public class EverliveIdentificatorProvider<T> : IIdentificatorProvider<T> where T : ISynchronizableCloudItem
    {
        private const string SID_PATH = "sid.txt";

        /// <summary>
        /// Guid.Empty marks the value as not yet loaded; RetrieveSynchronizationId fills it and
        /// ResetSynchronizationId clears it.
        /// </summary>
        private Guid synchronizationId;

        public Guid GetLocalStorageGuidForItem(T item)
        {
            // for the Everlive sync - the server database is the master copy
            // we don't need to know which localStorageId the record has on all other devices
            // so we don't need to care for any identificators on the local storage.
            return Guid.NewGuid();
        }

        public Guid GetSynchronizationId()
        {
            if (this.synchronizationId == Guid.Empty)
            {
                this.RetrieveSynchronizationId();
            }

            return this.synchronizationId;
        }

        public void ResetSynchronizationId()
        {
            using IsolatedStorageFile isolatedFileProvider = IsolatedStorageFile.GetUserStoreForAssembly();
            if (isolatedFileProvider.FileExists(SID_PATH))
            {
                isolatedFileProvider.DeleteFile(SID_PATH);
            }

            // Clearing the field as well as the file makes GetSynchronizationId create and store a
            // new GUID instead of returning the cached one.
            this.synchronizationId = Guid.Empty;
        }

        private void RetrieveSynchronizationId()
        {
            using IsolatedStorageFile isolatedFileProvider = IsolatedStorageFile.GetUserStoreForAssembly();
            if (isolatedFileProvider.FileExists(SID_PATH))
            {
                using (IsolatedStorageFileStream isfs = isolatedFileProvider.OpenFile(SID_PATH, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(isfs))
                    {
                        this.synchronizationId = Guid.Parse(reader.ReadToEnd());
                    }
                }
            }
            else
            {
                using (IsolatedStorageFileStream isfs = isolatedFileProvider.CreateFile(SID_PATH))
                {
                    using (StreamWriter writer = new StreamWriter(isfs))
                    {
                        this.synchronizationId = Guid.NewGuid();

                        // The GUID is written in its default hyphenated text form, which the
                        // Guid.Parse call above reads back on later loads.
                        writer.Write(this.synchronizationId);
                    }
                }
            }
        }
    }
}
