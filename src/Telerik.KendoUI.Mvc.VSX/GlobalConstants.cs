/*
 * Product-specific constants layered on the shared web GlobalConstants base: product code, names
 * and extension version, wizard keys for the MVC target versions and the visibility of the MVC
 * pages, skin file name patterns, and the Rtl minimum version.
 */
using Telerik.VSX.Web;

namespace Telerik.KendoUI.Mvc.VSX
{
    class GlobalConstants : Telerik.VSX.Web.GlobalConstants
    {
        public const string KendoUIMvcProductCode = "KENDOUIMVC";
        /// <summary>
        /// The distribution directory name is the product code itself.
        /// </summary>
        public const string SolutionDistributionProductDirectoryName = KendoUIMvcProductCode;

        public const string KendoUIMvcProductName = "Telerik UI for ASP.NET MVC";
        public const string KendoUIMvcVsExtensionsProductVersion = "2012.2.706.0";
        public const string KendoUIMvcVsExtensionsProductName = "Telerik ASP.NET MVC VSExtensions";

        public const string DistributionChooserMvcTargetVersionKey = "DistributionChooserMvcTargetVersion";

        /// <summary>
        /// Formatted with a skin name: "silver" gives kendo.silver.min.css, and the dataviz pattern
        /// below gives kendo.dataviz.silver.min.css.
        /// </summary>
        public const string SkinFileNamesFormatString = "kendo.{0}.min.css";
        public const string DatavizSkinFileNamesFormatString = "kendo.dataviz.{0}.min.css";
        public const string WebConfigTemplateFolderKey = "WebConfigTemplateFolder"; 

        public const string Mvc3TargetVersionKey = "Mvc3TargetVersion";
        public const string Mvc4TargetVersionKey = "Mvc4TargetVersion";
        public const string Mvc5TargetVersionKey = "Mvc5TargetVersion";
        public const string ShouldShowMvc3PageKey = "ShouldShowMvc3Page";
        public const string ShouldShowMvc4PageKey = "ShouldShowMvc4Page";
        public const string ShouldShowMvc5PageKey = "ShouldShowMvc5Page";

        public const string RtlMinimumSupportedVersion = "2012.3.0.0";
    }
}
