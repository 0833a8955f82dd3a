/*
 * Moves a Razor (@) or ASPX (<%:) Scripts.Render call that references "~/bundles/jquery" out of
 * the page body and appends it to the end of head, preceded by a marker comment. A page with no
 * such call in its body is returned unchanged.
 */
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    public class BundleCompatibilityPageUpdater : HtmlUpdaterBase, IPageUpdater
    {
        private const string JQueryBundleComment = "<!--This bundle was moved by the Telerik VS Extensions for compatibility reasons-->";

        private string pageContent;
        /// <summary>
        /// Only the first call found between &lt;body&gt; and &lt;/body&gt; is captured. The
        /// trailing (%&gt;)? includes the ASPX closing tag in the captured text.
        /// </summary>
        private readonly Regex jQueryBundleRegex = new Regex(
            @"<body>.*?(?<jQueryBundle>(@|<%:)\s*Scripts.Render\([^)]*?""~/bundles/jquery""[^)]*?\)[\t ]*(%>)?).*?</body>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        public BundleCompatibilityPageUpdater(string pageContent)
        {
            this.pageContent = pageContent;
        }

        public string GetUpdatedContent()
        {
            Match jQueryBundleMatch = jQueryBundleRegex.Match(this.pageContent);
            if (jQueryBundleMatch.Success &&
                jQueryBundleMatch.Groups["jQueryBundle"] != null &&
                !string.IsNullOrEmpty(jQueryBundleMatch.Groups["jQueryBundle"].Value))
            {
                // String.Replace removes every identical copy of the call anywhere in the page.
                // The marker comment is then added before the call, so the call lands directly
                // beneath it at the end of head.
                pageContent = pageContent.Replace(jQueryBundleMatch.Groups["jQueryBundle"].Value, "");
                AddContentEntry(ref pageContent, JQueryBundleComment);
                AddContentEntry(ref pageContent, jQueryBundleMatch.Groups["jQueryBundle"].Value);
            }

            return pageContent;
        }
    }
}
