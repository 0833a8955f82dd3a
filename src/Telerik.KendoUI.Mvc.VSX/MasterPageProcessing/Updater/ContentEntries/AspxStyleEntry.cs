/*
 * Style sheet entry for ASPX pages. It supplies the detector and the CDN and local link templates,
 * which Entry fills with version and name.
 */
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    internal class AspxStyleEntry : Entry
    {
        private const string StyleSheetEntryDetectorAspx = "\\t*<link[^<>]*href=\"(<%=)?[^<>]*/kendo\\.{0}\\.min\\.css\"[^<>]*(%>)?[^<>]*(/>|></link>)[^\\t<]*";

        /// <summary>
        /// The string keeps {0} for the version and {1} for the style name: version 1.2.3 with name
        /// default gives an href ending in /1.2.3/styles/ and then the default sheet name.
        /// </summary>
        private readonly string cdnCssEntryFormatStringAspx = string.Format("<link href=\"{0}/styles/kendo.{{1}}.min.css\" rel=\"stylesheet\" type=\"text/css\" />", "http://cdn.kendostatic.com/{0}");

        private readonly string localCssEntryFormatStringAspx = string.Format("<link href=\"<%= Url.Content(\"~/Content/{0}/kendo.{{1}}.min.css\") %>\" rel=\"stylesheet\" type=\"text/css\" />", "kendo/{0}");

        /// <summary>
        /// searchPattern goes into the regex between the fixed name prefix and .min.css, so it must
        /// be regex text; matching ignores case.
        /// </summary>
        public AspxStyleEntry(string name, string searchPattern, string version, bool createIfMissing)
           : base(name, version, new Regex(string.Format(StyleSheetEntryDetectorAspx, searchPattern), RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase), createIfMissing)
        {
        }

        protected override string LocalEntryFormatString
        {
            get { return this.localCssEntryFormatStringAspx; }
        }

        protected override string CdnEntryFormatString
        {
            get { return this.cdnCssEntryFormatStringAspx; }
        }
    }
}
