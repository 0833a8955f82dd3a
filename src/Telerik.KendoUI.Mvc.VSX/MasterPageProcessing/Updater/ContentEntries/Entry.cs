/*
 * Base class for content entries whose tags come from two format strings, filled with the version
 * as {0} and the name as {1}. Subclasses supply the strings, and the detector regex is passed in
 * at construction.
 */
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    public abstract class Entry : IContentEntry
    {
        private readonly string name;
        private readonly string version;
        
        public Entry(string name, string version, Regex detectionRegex, bool createIfMissing)
        {
            this.name = name;
            this.version = version;
            this.EntryDetectorRegex = detectionRegex;
            this.CreateIfMissing = createIfMissing;
        }

        public string CdnEntry
        {
            get
            {
                // Formatted on every read, so a literal brace in a subclass string must be doubled
                // or string.Format throws.
                return string.Format(this.CdnEntryFormatString, version, name);
            }
        }

        public bool CreateIfMissing { get; private set; }

        public Regex EntryDetectorRegex { get; private set; }

        public string LocalEntry
        {
            get
            {
                return string.Format(this.LocalEntryFormatString, version, name);
            }
        }

        protected abstract string CdnEntryFormatString { get; }

        protected abstract string LocalEntryFormatString { get; }
    }
}
