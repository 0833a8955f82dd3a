/*
 * Razor counterpart of the ASPX script entry. It follows the same CDN and local tag scheme, but
 * the local tag uses @Url.Content, and the detector has no <%= %> parts and ignores case.
 */
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    internal class RazorScriptEntry : IContentEntry
    {
        private readonly string cdnDefaultScriptEntryFormatString;
        /// <summary>
        /// The format string keeps {0} for the version folder and {1} for the script file name;
        /// both are filled in LocalEntry.
        /// </summary>
        private readonly string localDefaultScriptEntryFormatString = string.Format("<script src=\"@Url.Content(\"~/Scripts/{0}/{{1}}\")\"></script>", "kendo/{0}");
        private readonly Regex entryDetectorRegex;
        private readonly string name;
        private readonly string version;

        public RazorScriptEntry(string version, string searchPattern, string name, string cdnUrl, bool createIfMissing)
        {
            this.name = name;
            this.version = version;
            // The CDN tag is fixed at construction from cdnUrl; version and name are not used in
            // it.
            this.cdnDefaultScriptEntryFormatString = string.Format("<script src=\"{0}\"></script>", cdnUrl);

            // searchPattern is raw regex text. The match includes leading tabs and trailing
            // characters up to the next tab or <, so removing a match also removes its line break.
            this.entryDetectorRegex = new Regex(string.Format("\\t*<script[^<>]*src=\"[^<>]*{0}\"[^<>]*(/>|></script>)[^\\t<]*", searchPattern), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            this.CreateIfMissing = createIfMissing;
        }

        public string CdnEntry
        {
            get
            {
                return this.cdnDefaultScriptEntryFormatString;
            }
        }

        public bool CreateIfMissing { get; private set; }

        public Regex EntryDetectorRegex
        {
            get
            {
                return this.entryDetectorRegex;
            }
        }

        public string LocalEntry
        {
            get
            {
                return string.Format(this.localDefaultScriptEntryFormatString, version, name);
            }
        }
    }
}
