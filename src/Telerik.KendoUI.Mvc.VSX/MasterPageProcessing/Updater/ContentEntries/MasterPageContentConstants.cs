/*
 * Names and patterns shared by the entry classes, the script extractor and the settings extractor.
 */
namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    internal static class MasterPageContentConstants
    {
        public const string JqueryName = "jquery.min.js";
        public const string DataViz = "dataviz";
        public const string Common = "common";
        public const string MobileAll = "mobile.all";
        public const string Rtl = "rtl";

        public const string MainScriptName = "kendo.all.min.js";
        public const string AspNetMvcScriptName = "kendo.aspnetmvc.min.js";
        public const string JsZipScriptName = "jszip.min.js";

        public const string ScriptSearchPattern = "(<script\\s*[^<>]*src=\"<%= Url\\.Content\\(\"~/Scripts/kendo/[0-9.]*/|<script\\s*[^<>]*src=\"@Url\\.Content\\(\"~/Scripts/kendo/[0-9.]*/|<script\\s*[^<>]*src=\"http://cdn.kendostatic.com/[0-9.]*/js/)(?<scriptName>.*?)\"";
        public const string ScriptNameGroupName = "scriptName";

        /// <summary>
        /// Regex text that matches "common" followed lazily by any characters.
        /// </summary>
        public static readonly string CommonSearchPattern = string.Format("{0}.*?", MasterPageContentConstants.Common);
    }
}
