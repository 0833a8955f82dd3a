/*
 * Turns a Statistics snapshot into a UTF-8 XML body for the messaging subsystem.
 * SetInstallationInfo replaces the installation id and the properties dictionary as whole
 * references, and both are held in volatile fields. A message built on another thread therefore
 * reads the latest reference assigned to each field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DALRORO.Analytics.Monitor.Model;

namespace DALRORO.Analytics.Monitor.Messaging
{
    /// <summary>
    /// Writes the statistics message: an Analytics element naming the product, version, test
    /// mode, cookie and installation (with its properties), around the statistics.
    /// </summary>
    internal class MessageFactory : IMessageFactory
    {
        private readonly IAnalyticsMonitorSettings _Settings;
        private readonly AccessInfo _AccessInfo;
        private volatile string _InstallationId;
        private volatile Dictionary<string, string> _InstallationProperties = new Dictionary<string, string>();

        internal MessageFactory(IAnalyticsMonitorSettings settings, AccessInfo accessInfo)
        {
            _Settings = Guard.IsNotNull(settings, "settings");
            _AccessInfo = Guard.IsNotNull(accessInfo, "accessInfo");
        }

        internal void SetInstallationInfo(string installationId, Dictionary<string, string> properties)
        {
            _InstallationId = installationId;
            _InstallationProperties = properties ?? new Dictionary<string, string>();
        }

        public MessagePayload BuildStatisticsMessage(string cookie, Statistics stats, bool includeLastSentTime)
        {
            // Read once into a local so the null check and the attribute use the same value.
            string installationId = _InstallationId;
            // XElement drops null children, so a missing installation id or a false
            // includeLastSentTime simply omits that attribute; a null cookie or property value is
            // written as an empty string.
            XElement message = new XElement("Analytics",
                new XAttribute("product", _Settings.ProductId), new XAttribute("version", _Settings.Version),
                new XAttribute("test", _Settings.TestMode), new XAttribute("cookie", cookie ?? ""),
                installationId == null ? null : new XAttribute("installation", installationId),
                includeLastSentTime ? new XAttribute("lastSent", _AccessInfo.LastSendTime) : null,
                _InstallationProperties.Select(p => new XElement("Property", new XAttribute("key", p.Key), new XAttribute("value", p.Value ?? ""))),
                StatisticsXml.Write(stats));
            return new MessagePayload(Encoding.UTF8.GetBytes(message.ToString(SaveOptions.DisableFormatting)));
        }
    }
}
