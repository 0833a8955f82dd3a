/*
 * File-system operations that AtomicFileOperations needs; SupportsMove tells it whether Move may
 * be used or whether it must copy by reading and writing.
 */
using System.IO;

namespace DALRORO.Analytics.Monitor.Storage
{
    internal interface IFileOperations
    {
        bool Exists(string fileName);
        void Delete(string fileName);
        bool SupportsMove { get; }
        void Move(string sourceFileName, string destinationFileName);
        Stream OpenStreamForReading(string fileName);
        Stream OpenStreamForWriting(string fileName);
    }
}
