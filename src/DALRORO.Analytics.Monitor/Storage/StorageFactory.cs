using System;
using System.Text;
using System.Xml.Linq;
using DALRORO.Analytics.Monitor.Model;

namespace DALRORO.Analytics.Monitor.Storage
{
    /// <summary>
    /// Stores the statistics with the cookie, alternative address and last send time as one XML
    /// document per product in an IStorage. The blocking window is not kept: it is on the uptime clock.
    /// The key starts with a space, which no assembly name does, so it never meets UserAcceptanceInfo's.
    /// </summary>
    internal class StorageFactory : IStorageFactory
    {
        private readonly IStorage _Storage;
        private readonly string _ProductId;
        private readonly int _MaxStorageSizeInKB;
        private readonly ILogAnalyticsMonitor _Log;

        internal StorageFactory(IStorage storage, string productId, int maxStorageSizeInKB, ILogAnalyticsMonitor log)
        {
            _Storage = Guard.IsNotNull(storage, "storage");
            _ProductId = Guard.IsNotNull(productId, "productId");
            _MaxStorageSizeInKB = maxStorageSizeInKB;
            _Log = Guard.IsNotNull(log, "log");
        }

        public Statistics LoadStatistics(AccessInfo accessInfo)
        {
            byte[] data = _Storage.Load(" statistics " + _ProductId);
            if (data == null)
            {
                return null;
            }
            XElement root = XElement.Parse(Encoding.UTF8.GetString(data));
            string alternativeUri = (string)root.Attribute("alternativeUri");
            accessInfo.Cookie = (string)root.Attribute("cookie") ?? "";
            accessInfo.AlternativeUri = alternativeUri == null ? null : new Uri(alternativeUri);
            accessInfo.LastSendTime = (DateTime)root.Attribute("lastSent");
            return StatisticsXml.Read(root.Element("Statistics"));
        }

        /// <summary>
        /// Statistics beyond MaxStorageSizeInKB are not written; the stored copy stays as it was.
        /// </summary>
        public void SaveStatistics(Statistics stats, AccessInfo accessInfo)
        {
            XElement root = new XElement("Storage", new XAttribute("cookie", accessInfo.Cookie ?? ""), new XAttribute("lastSent", accessInfo.LastSendTime),
                accessInfo.AlternativeUri == null ? null : new XAttribute("alternativeUri", accessInfo.AlternativeUri),
                StatisticsXml.Write(stats));
            byte[] data = Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting));
            if (data.Length > _MaxStorageSizeInKB * 1024L)
            {
                _Log.LogError(string.Format("Statistics of {0} bytes exceed the storage limit of {1} KB; not saved", data.Length, _MaxStorageSizeInKB));
                return;
            }
            _Storage.Save(" statistics " + _ProductId, data);
        }
    }
}
