/*
 * Describes one script reference for ASPX master pages: how to detect an existing script tag, and
 * the CDN and local tags to write in its place. The detector is built from the caller's search
 * pattern. It allows an optional <%= and %> around the src value and either a self-closing tag or
 * an explicit closing tag.
 */
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    internal class AspxScriptEntry : IContentEntry
    {
        private readonly string cdnDefaultScriptEntryFormatString;
        private readonly string name;
        private readonly string version;
        /// <summary>
        /// After the outer Format call the string still holds {0} for the version and {1} for the
        /// script name. For example, version 1.2.3 and name app.js give a Url.Content src ending in
        /// /1.2.3/app.js.
        /// </summary>
        private readonly string localDefaultScriptEntryFormatString = string.Format("<script src=\"<%= Url.Content(\"~/Scripts/{0}/{{1}}\") %>\"></script>", "kendo/{0}");
        private readonly Regex entryDetectorRegex = new Regex("\\t*<script[^<>]*src=\"(<%=)?[^<>]*jquery\\.[^<>]*min\\.js\"[^<>]*(%>)?[^<>]*(/>|></script>)[^\\t<]*", RegexOptions.Compiled | RegexOptions.Singleline);

        public AspxScriptEntry(string version, string searchPattern, string name, string cdnUrl, bool createIfMissing)
        {
            this.name = name;
            this.version = version;
            // The CDN tag uses cdnUrl verbatim; version and name do not enter it.
            this.cdnDefaultScriptEntryFormatString = string.Format("<script src=\"{0}\"></script>", cdnUrl);

            // searchPattern is inserted as regex text, so any special characters in it must be
            // escaped. The match also takes leading tabs and trailing text up to the next tab or
            // <, such as the line break after the tag.
            this.entryDetectorRegex = new Regex(string.Format("\\t*<script[^<>]*src=\"(<%=)?[^<>]*{0}\"[^<>]*(%>)?[^<>]*(/>|></script>)[^\\t<]*", searchPattern), RegexOptions.Compiled | RegexOptions.Singleline);
            this.CreateIfMissing = createIfMissing;
        }

        public string CdnEntry
        {
            get
            {
                return this.cdnDefaultScriptEntryFormatString;
            }
        }

        public string LocalEntry
        {
            get
            {
                return string.Format(this.localDefaultScriptEntryFormatString, version, name);
            }
        }

        public Regex EntryDetectorRegex
        {
            get
            {
                return this.entryDetectorRegex;
            }
        }

        public bool CreateIfMissing { get; private set; }
    }
}
