namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Keeps one block of bytes per key; Load returns null when nothing was saved.
    /// </summary>
    internal interface IStorage
    {
        void Save(string productID, byte[] data);
        byte[] Load(string productID);
    }
}
