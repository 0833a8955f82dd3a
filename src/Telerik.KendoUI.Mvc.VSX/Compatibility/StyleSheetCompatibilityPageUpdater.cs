/*
 * Adds a kendo.compatibility.css link, preceded by a marker comment, to the end of the page's head
 * in Razor or ASPX form. When the exact link text is already somewhere in the page, the content is
 * returned unchanged, so repeated runs add nothing. Any view engine other than Razor or Aspx
 * throws InvalidOperationException.
 */
using System;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    public class StyleSheetCompatibilityPageUpdater : HtmlUpdaterBase, IPageUpdater
    {
        private const string StyleSheetCompatibilityComment = "<!--This CSS entry was added by the Telerik VS Extensions for compatibility reasons-->";
        private const string RazorCompatibilityEntry = @"<link href=""@Url.Content(""~/Content/kendo.compatibility.css"")"" rel=""stylesheet"" type=""text/css"" />";
        private const string AspxCompatibilityEntry = @"<link href=""<%= Url.Content(""~/Content/kendo.compatibility.css"") %>"" rel=""stylesheet"" type=""text/css"" />";

        private readonly ViewEngine viewEngine;
        private string pageContent;

        public StyleSheetCompatibilityPageUpdater(string pageContent, ViewEngine viewEngine)
        {
            this.viewEngine = viewEngine;
            this.pageContent = pageContent;
        }

        public string GetUpdatedContent()
        {
            string compatibilityEntry = GetCompatibilityEntry(this.viewEngine);
            // This is an exact text comparison, so a link to the same file written with different
            // spacing or attribute order does not prevent a second insertion.
            if (pageContent.Contains(compatibilityEntry))
            {
                return pageContent;
            }

            // Each entry is appended just before </head>, so adding the comment first places it
            // directly above the link.
            AddContentEntry(ref pageContent, StyleSheetCompatibilityComment);
            AddContentEntry(ref pageContent, compatibilityEntry);

            return pageContent;
        }

        private static string GetCompatibilityEntry(ViewEngine viewEngine)
        {
            switch (viewEngine)
            {
                case ViewEngine.Razor:
                    return RazorCompatibilityEntry;
                case ViewEngine.Aspx:
                    return AspxCompatibilityEntry;
                default:
                    throw new InvalidOperationException("Unexpected view engine.");
            }
        }
    }
}
