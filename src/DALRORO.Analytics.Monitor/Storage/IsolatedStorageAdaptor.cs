/*
 * Stores one byte blob per product ID in the user's assembly-scoped isolated storage, as
 * storage_<id>.bin. Save replaces the whole file, and Load returns null when no such file exists.
 * A per-instance lock keeps saves and loads through one adaptor from overlapping.
 */
using System.IO.IsolatedStorage;
using System.Text;
using System.IO;
using System;
namespace DALRORO.Analytics.Monitor.Storage
{
    /// <summary>
    /// Adaptor to Isolated storage.
    /// </summary>
    internal class IsolatedStorageAdaptor : IStorage
    {
        private readonly IsolatedStorageFile _IsolatedStore;
        private readonly Object m_Lock = new object();

        internal IsolatedStorageAdaptor()
        {
            _IsolatedStore = IsolatedStorageFile.GetUserStoreForAssembly();
        }

        private static string GetFileName(string productID)
        {
            return string.Format("storage_{0}.bin", productID);
        }

        /// <summary>
        /// Saves the specified data.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <param name="data">The data.</param>
        public void Save(string productID, byte[] data)
        {
            if (data == null)
            {
                // Null data returns early and leaves any existing file as it was.
                return;
            }
            lock (m_Lock)
            {
                // FileMode.Create truncates an existing file.
                using (IsolatedStorageFileStream saver = new IsolatedStorageFileStream(GetFileName(productID), FileMode.Create, _IsolatedStore))
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(saver, Encoding.UTF8))
                    {
                        // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix,
                        // so the file holds exactly data.
                        binaryWriter.Write(data);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the specified product ID.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <returns></returns>
        public byte[] Load(string productID)
        {
            byte[] retVal = null;
            lock (m_Lock)
            {
                string file = GetFileName(productID);
                // The exact file name serves as the search pattern; no match means null.
                string[] match = _IsolatedStore.GetFileNames(file);
                if (match.Length > 0)
                {
                    using (
                        IsolatedStorageFileStream loader =
                            new IsolatedStorageFileStream(GetFileName(productID), FileMode.OpenOrCreate, _IsolatedStore))
                    {
                        using (BinaryReader reader = new BinaryReader(loader, Encoding.UTF8))
                        {
                            // Reads the whole file back in one call.
                            retVal = reader.ReadBytes((int)reader.BaseStream.Length);
                        }
                    }
                }
            }
            return retVal;
        }

    }
}
