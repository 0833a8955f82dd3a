/*
 * Style sheet entry for Razor pages. It differs from the ASPX one only in using @Url.Content for
 * the local href and a detector without <%= %> parts.
 */
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    internal class RazorStyleEntry : Entry
    {
        /// <summary>
        /// {0} receives the search pattern. The match covers leading tabs, a self-closing or
        /// explicitly closed link, and trailing text up to the next tab or &lt;.
        /// </summary>
        private const string StyleSheetEntryDetectorRazor = "\\t*<link[^<>]*href=\"[^<>]*/kendo\\.{0}\\.min\\.css\"[^<>]*(/>|></link>)[^\\t<]*";

        private readonly string cdnCssEntryFormatStringRazor = string.Format("<link href=\"{0}/styles/kendo.{{1}}.min.css\" rel=\"stylesheet\" type=\"text/css\" />", "http://cdn.kendostatic.com/{0}");

        /// <summary>
        /// After formatting, {0} is the version folder and {1} is the style name.
        /// </summary>
        private readonly string localCssEntryFormatStringRazor = string.Format("<link href=\"@Url.Content(\"~/Content/{0}/kendo.{{1}}.min.css\")\" rel=\"stylesheet\" type=\"text/css\" />", "kendo/{0}");

        public RazorStyleEntry(string name, string searchPattern, string version, bool createIfMissing)
            : base(name, version, new Regex(string.Format(StyleSheetEntryDetectorRazor, searchPattern), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase), createIfMissing)
        {
        }

        protected override string LocalEntryFormatString
        {
            get { return this.localCssEntryFormatStringRazor; }
        }

        protected override string CdnEntryFormatString
        {
            get { return this.cdnCssEntryFormatStringRazor; }
        }
    }
}
