/*
 * Keeps one data file recoverable across an interrupted save by using a .bak sibling. Save moves
 * the current file to filename.bak, writes the new bytes, then deletes the backup. Load first
 * moves any leftover backup over the main file, so a .bak present at load time wins, and then
 * reads the file whole. Moves go through IFileOperations and fall back to read-then-write copying
 * when it cannot move.
 */
using System;
using System.IO;

namespace DALRORO.Analytics.Monitor.Storage
{
    internal class AtomicFileOperations
    {
        private readonly ILogAnalyticsMonitor _Log;
        private const string s_Extension = ".bak";
        private readonly IFileOperations _FileOperations;

        internal AtomicFileOperations(ILogAnalyticsMonitor log, IFileOperations fileoperations)
        {
            _Log = Guard.IsNotNull(log, "log");
            _FileOperations = Guard.IsNotNull(fileoperations, "fileoperations");
        }

        internal void Save(string filename, byte[] rawData)
        {
            // Null data leaves both files untouched.
            if (rawData == null)
            {
                return;
            }

            string backupFile = filename + s_Extension;
            // A failed move is logged and returns false, which is ignored here, so the write still
            // goes ahead.
            OverrideWithIfExists(filename, backupFile);
            WriteDataToFile(filename, rawData);
            try
            {
                // Once the new data is written the backup is no longer needed; a failed delete is
                // only logged.
                _FileOperations.Delete(backupFile);
            }
            catch (Exception e)
            {
                _Log.LogError("Failed to delete backup file. Exception message was " + e.Message);
            }
        }

        public byte[] Load(string filePath)
        {
            //The application might have died before we could save the file to disk.
            //Check for a backup first.
            OverrideWithIfExists(filePath + s_Extension, filePath); 

            // Returns null when neither file was there.
            if (_FileOperations.Exists(filePath))
            {
                Stream stream = null;
                try
                {
                    stream = _FileOperations.OpenStreamForReading(filePath);
                    return ReadAllBytesFromStream(stream);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Flush();
                        stream.Close();
                    }
                }
            }
            return null;
        }

        private static byte[] ReadAllBytesFromStream(Stream stream)
        {
            if (stream != null)
            {
                // Sizes the buffer from stream.Length and fills it with a single Read call.
                byte[] retVal = new byte[stream.Length];
                stream.Read(retVal, 0, retVal.Length);
                return retVal;
            }
            return null;
        }

        private bool OverrideWithIfExists(string sourceFile, string destinationFile)
        {
            try
            {
                // A missing source is not an error: nothing happens and true is returned.
                if (_FileOperations.Exists(sourceFile))
                {
                    if (_FileOperations.Exists(destinationFile))
                    {
                        // The destination is cleared first so that the move or the write starts
                        // from no file.
                        _FileOperations.Delete(destinationFile);
                    }
                    if (_FileOperations.SupportsMove)
                    {
                        _FileOperations.Move(sourceFile, destinationFile);
                    }
                    else
                    {
                        // Without move support the source is copied and stays in place.
                        byte[] rawData = ReadDataFromFile(sourceFile);
                        WriteDataToFile(destinationFile, rawData);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _Log.LogError(string.Format("Failed to move the sourcefile {0} to the desination {1}. Error is: {2}", sourceFile, destinationFile, e.Message));
                // Any failure is logged and reported as false instead of thrown.
                return false;
            }
        }

        private void WriteDataToFile(string filename, byte[] data)
        {
            if (data == null)
            {
                return;
            }

            Stream stream = null;
            try
            {
                stream = _FileOperations.OpenStreamForWriting(filename);
                stream.Write(data, 0, data.Length);
            }
            finally
            {
                // The stream is flushed and closed even when the write throws; the exception still
                // reaches the caller.
                if (stream != null)
                {
                    stream.Flush();
                    stream.Close();
                }
            }
        }

        private byte[] ReadDataFromFile(string filePath)
        {
            if (_FileOperations.Exists(filePath))
            {
                Stream stream = null;
                try
                {
                    stream = _FileOperations.OpenStreamForReading(filePath);
                    return ReadAllBytesFromStream(stream);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Flush();
                        stream.Close();
                    }
                }
            }
            return null;
        }

    }
}
