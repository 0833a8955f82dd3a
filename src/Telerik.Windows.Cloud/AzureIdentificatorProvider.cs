/*
 * Supplies item ids and a per-user synchronization id for Azure items. The synchronization id is
 * cached in a field and persisted as text in the assembly's user isolated storage, so it survives
 * restarts. The first read either parses the stored Guid or creates, saves and returns a new one.
 * A reset deletes the file, so the next read generates a fresh id.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Telerik.Windows.Cloud
{
    public class AzureIdentificatorProvider<T> : IIdentificatorProvider<T> where T : ISynchronizableCloudItem
    {
        private const string SID_PATH = "sid.txt";
        private Guid synchronizationId;

        public Guid GetLocalStorageGuidForItem(T item)
        {
            // Every call returns a new random Guid, so the same item gets a different id each
            // time.
            return Guid.NewGuid();
        }

        public Guid GetSynchronizationId()
        {
            // Guid.Empty means "not loaded yet", so the file is read at most once until a reset.
            if (this.synchronizationId == Guid.Empty)
            {
                this.RetrieveSynchronizationId();
            }

            return this.synchronizationId;
        }

        public void ResetSynchronizationId()
        {
            using IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForAssembly();
            if (file.FileExists(SID_PATH))
            {
                file.DeleteFile(SID_PATH);
            }

            this.synchronizationId = Guid.Empty;
        }

        private void RetrieveSynchronizationId()
        {
            using IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForAssembly();

            if (file.FileExists(SID_PATH))
            {
                using (IsolatedStorageFileStream stream = file.OpenFile(SID_PATH, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // Guid.Parse throws a FormatException if the file does not hold a valid
                        // Guid.
                        this.synchronizationId = Guid.Parse(reader.ReadToEnd());
                    }
                }
            }
            else
            {
                using (IsolatedStorageFileStream stream = file.CreateFile(SID_PATH))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        this.synchronizationId = Guid.NewGuid();
                        writer.Write(this.synchronizationId);
                    }
                }
            }
        }
    }
}
