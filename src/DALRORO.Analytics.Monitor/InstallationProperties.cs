/*
 * Collects installation key-value pairs from a COM client for
 * AnalyticsMonitorCOM.SetInstallationInfoAndProperties.
 */
namespace DALRORO.Analytics.Monitor
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("8F2367D4-2223-4F78-9563-E727BEF2FF5D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class InstallationProperties : IInstallationProperties
    {
        private readonly Dictionary<string, string> m_innerDictionary = new Dictionary<string,string>();

        [ComVisible(true)]
        public void Clear()
        {
            m_innerDictionary.Clear();
        }

        [ComVisible(true)]
        public void Add(string key, string value)
        {
            // Uses indexer assignment, so adding an existing key replaces its value instead of
            // throwing; a null key still throws.
            m_innerDictionary[key] = value;
        }

        [ComVisible(false)]
        internal Dictionary<string, string> GetDictionary()
        {
            // Returns a copy, so later Add or Clear calls do not change a dictionary already
            // handed to the monitor.
            return new Dictionary<string, string>(m_innerDictionary);
        }
    }
}
