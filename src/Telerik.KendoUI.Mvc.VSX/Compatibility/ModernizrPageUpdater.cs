/*
 * Makes sure a page's head contains exactly one kendo.modernizr.custom.js script tag in the form
 * used by its view engine, Razor or ASPX. Every existing matching tag is removed wherever it is,
 * and a fresh tag is appended at the end of head. In update-only mode, a page with no such tag is
 * left unchanged; otherwise the tag is added even if none was there. The inserted tags match the
 * search patterns, so repeated runs still leave a single copy.
 */
using System;
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    public class ModernizrPageUpdater : HtmlUpdaterBase, IPageUpdater
    {
        private const string RazorModernizrEntry = "<script src=\"@Url.Content(\"~/Scripts/kendo.modernizr.custom.js\")\"></script>";
        private const string AspxModernizrEntry = "<script src=\"<%= Url.Content(\"~/Scripts/kendo.modernizr.custom.js\") %>\"></script>";
        /// <summary>
        /// Each match includes the leading tabs, either a self-closing or a closing tag, and any
        /// following characters up to the next tab or '&lt;'. Removing it therefore also removes
        /// the line break after the tag.
        /// </summary>
        private const string ModernizrSearchPatternRazor = "\\t*<script\\s*src=\"@Url.Content\\(\"~/Scripts/kendo.modernizr.custom.js\"\\)\"[^<>]*(/>|></script>)[^\\t<]*";
        private const string ModernizrSearchPatternAspx = "\\t*<script\\s*src=\"<%=\\s*Url.Content\\(\"~/Scripts/kendo.modernizr.custom.js\"\\)\\s*%>\"[^<>]*(/>|></script>)[^\\t<]*";

        private readonly Regex entryDetectorRegex;
        private readonly ViewEngine viewEngine;
        private readonly bool updateOnly;

        private string pageContent;

        public ModernizrPageUpdater(string pageContent, ViewEngine viewEngine, bool updateOnly)
        {
            this.viewEngine = viewEngine;
            this.pageContent = pageContent;
            this.updateOnly = updateOnly;

            // Any view engine other than Razor or Aspx makes the constructor throw
            // InvalidOperationException.
            entryDetectorRegex = new Regex(GetSearchPattern(viewEngine), RegexOptions.Compiled | RegexOptions.Singleline);
        }

        public string GetUpdatedContent()
        {
            MatchCollection modernizrEntries = entryDetectorRegex.Matches(pageContent);
            if (modernizrEntries.Count == 0 && this.updateOnly)
            {
                return pageContent;
            }

            foreach (Match modernizrEntry in modernizrEntries)
            {
                // Replace also removes identical copies of the same tag text in one pass.
                pageContent = pageContent.Replace(modernizrEntry.Value, string.Empty);
            }

            string compatibilityEntry = GetModernizrEntry(this.viewEngine);
            AddContentEntry(ref pageContent, compatibilityEntry);
            return pageContent;
        }

        private static string GetModernizrEntry(ViewEngine viewEngine)
        {
            switch (viewEngine)
            {
                case ViewEngine.Razor:
                    return RazorModernizrEntry;
                case ViewEngine.Aspx:
                    return AspxModernizrEntry;
                default:
                    throw new InvalidOperationException("Unexpected view engine.");
            }
        }

        private static string GetSearchPattern(ViewEngine viewEngine)
        {
            switch (viewEngine)
            {
                case ViewEngine.Razor:
                    return ModernizrSearchPatternRazor;
                case ViewEngine.Aspx:
                    return ModernizrSearchPatternAspx;
                default:
                    throw new InvalidOperationException("Unexpected view engine.");
            }
        }
    }
}
