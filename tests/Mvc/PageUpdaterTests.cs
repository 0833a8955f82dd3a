/*
 * Runs the page updaters directly on short page strings and checks the text they return with
 * Contains and regular expressions. Update wraps PageUpdater in full mode. Tests that feed one
 * pass's output into another show what a second pass replaces, keeps or drops. MasterPageReader is
 * checked to read back what PageUpdater wrote. The compatibility updaters for the jQuery bundle,
 * Modernizr and the compatibility stylesheet are checked for where they insert and for adding
 * nothing on a second pass.
 */
using System;
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.Compatibility;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Reader;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.VSX.DistributionListing.Serialization;
using Telerik.VSX.Web.Helpers;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The rules of the layout and master page updaters and of the compatibility fixes, on page text.
    /// </summary>
    public class PageUpdaterTests
    {
        /// <summary>
        /// A minimal Razor layout whose jQuery bundle sits at the end of the body, which is what
        /// the jQuery fix moves.
        /// </summary>
        private const string RazorPage = "<html>\n<head>\n\t<title>t</title>\n</head>\n<body>\n\t@RenderBody()\n\t@Scripts.Render(\"~/bundles/jquery\")\n</body>\n</html>";
        /// <summary>
        /// An ASPX master page with no bundle, so the bundle fix must return it unchanged.
        /// </summary>
        private const string AspxPage = "<html>\n<head runat=\"server\">\n\t<title>t</title>\n</head>\n<body>\n\t<asp:ContentPlaceHolder ID=\"MainContent\" runat=\"server\" />\n</body>\n</html>";

        /// <summary>
        /// Both skins share the CommonStyles value common, which the reader must return unchanged.
        /// </summary>
        private static readonly Skin Silver = new Skin { Name = "silver", CommonStyles = "common" };
        private static readonly Skin Default = new Skin { Name = "default", CommonStyles = "common" };

        [Fact]
        public void Razor_Local_AddsTheStylesThenTheScriptsOfTheVersionInOrder()
        {
            string page = Update(RazorPage, ViewEngine.Razor, "2015.1.224", new PageSettingsUpgradeInfo { Skin = Silver });

            // Singleline lets .* cross line breaks, so the pattern fixes the order: the common,
            // mobile and dataviz styles, then the skin and its dataviz style, then jQuery, JSZip,
            // the Kendo script and the MVC script, all before the end of head.
            Assert.Matches(new Regex("kendo\\.common\\.min\\.css.*kendo\\.mobile\\.all.*kendo\\.dataviz\\.min\\.css.*kendo\\.silver\\.min\\.css.*kendo\\.dataviz\\.silver\\.min\\.css" +
                ".*jquery\\.min\\.js.*jszip\\.min\\.js.*kendo\\.all\\.min\\.js.*kendo\\.aspnetmvc\\.min\\.js.*</head>", RegexOptions.Singleline), page);
            // Local entries point under ~/Scripts/kendo/<version> and ~/Content/kendo/<version>
            // through the Razor form of Url.Content.
            Assert.Contains("<script src=\"@Url.Content(\"~/Scripts/kendo/2015.1.224/kendo.all.min.js\")\"></script>", page);
            Assert.Contains("<link href=\"@Url.Content(\"~/Content/kendo/2015.1.224/kendo.silver.min.css\")\" rel=\"stylesheet\" type=\"text/css\" />", page);
            // RenderRtl is false by default, so no rtl entry or class appears.
            Assert.DoesNotContain("rtl", page);
        }

        [Fact]
        public void Aspx_Cdn_WritesCdnEntriesAndRtl()
        {
            string page = Update(AspxPage, ViewEngine.Aspx, "2015.1.224", new PageSettingsUpgradeInfo { Skin = Silver, UseCdnSupport = true, RenderRtl = true });

            // With CDN support every entry is an absolute URL of the version with a js/ or styles/
            // folder, and no Url.Content is written.
            Assert.Contains("<script src=\"http://cdn.kendostatic.com/2015.1.224/js/kendo.all.min.js\"></script>", page);
            Assert.Contains("<link href=\"http://cdn.kendostatic.com/2015.1.224/styles/kendo.silver.min.css\" rel=\"stylesheet\" type=\"text/css\" />", page);
            Assert.Contains("http://cdn.kendostatic.com/2015.1.224/styles/kendo.rtl.min.css", page);
            // RenderRtl adds both the rtl stylesheet and the k-rtl class on body.
            Assert.Contains("<body class=\"k-rtl\">", page);
            Assert.DoesNotContain("Url.Content", page);
        }

        [Fact]
        public void AnUpdatedPage_ReplacesThePreviousSkinAndVersionAndDropsRtl()
        {
            string configured = Update(AspxPage, ViewEngine.Aspx, "2015.1.224", new PageSettingsUpgradeInfo { Skin = Default, RenderRtl = true });

            // The second pass names the first pass's skin as PreviousSkin and leaves RenderRtl
            // false, so the default skin, the old version and both rtl parts must go.
            string page = Update(configured, ViewEngine.Aspx, "2015.2.805", new PageSettingsUpgradeInfo { Skin = Silver, PreviousSkin = Default });

            // ASPX pages get the <%= %> form of Url.Content.
            Assert.Contains("<link href=\"<%= Url.Content(\"~/Content/kendo/2015.2.805/kendo.silver.min.css\") %>\"", page);
            Assert.Contains("<script src=\"<%= Url.Content(\"~/Scripts/kendo/2015.2.805/kendo.all.min.js\") %>\"></script>", page);
            Assert.DoesNotContain("default", page);
            Assert.DoesNotContain("2015.1.224", page);
            Assert.DoesNotContain("rtl", page);
            // The old kendo.all entry is rewritten in place, not added beside the new one.
            Assert.Single(Regex.Matches(page, "kendo\\.all\\.min\\.js"));
        }

        [Fact]
        public void DroppingRtl_KeepsTheBodyAttributesBeforeTheClass()
        {
            string page = Update(RazorPage.Replace("<body>", "<body id=\"main\" class=\"k-rtl\">"), ViewEngine.Razor, "2015.1.224", new PageSettingsUpgradeInfo { Skin = Silver });

            // Only the k-rtl class is removed: the id before it stays and no empty class attribute
            // remains.
            Assert.Contains("<body id=\"main\">", page);
        }

        [Fact]
        public void UpdateOnly_ChangesExistingScriptsButAddsNoMissingOnes()
        {
            string page = RazorPage.Replace("</head>", "\t<script src=\"@Url.Content(\"~/Scripts/kendo/2014.1.318/kendo.all.min.js\")\"></script>\n</head>");

            // The fifth argument, true, is update-only mode: the one existing Kendo script moves
            // to the new version, and the missing MVC and jQuery scripts are not added.
            string updated = new PageUpdater(page, ViewEngine.Razor, "2015.1.224", new PageSettingsUpgradeInfo(), true).GetUpdatedContent();

            Assert.Contains("~/Scripts/kendo/2015.1.224/kendo.all.min.js", updated);
            Assert.DoesNotContain("2014.1.318", updated);
            Assert.DoesNotContain("kendo.aspnetmvc.min.js", updated);
            Assert.DoesNotContain("jquery.min.js", updated);
        }

        [Fact]
        public void ADistributionBefore2014Q3_GetsNoJsZipAndLosesAnExistingOne()
        {
            string page = RazorPage.Replace("</head>", "\t<script src=\"@Url.Content(\"~/Scripts/kendo/2014.3.1119/jszip.min.js\")\"></script>\n</head>");

            // 2014.1.318 is older than the JSZip cutoff named in the test, so the existing jszip
            // entry of a later version is removed rather than rewritten.
            string updated = Update(page, ViewEngine.Razor, "2014.1.318", new PageSettingsUpgradeInfo { Skin = Silver });

            Assert.DoesNotContain("jszip", updated);
            Assert.Contains("~/Scripts/kendo/2014.1.318/kendo.all.min.js", updated);
        }

        [Fact]
        public void TheSettingsReader_FindsSkinCdnAndRtlOfAnUpdatedPage()
        {
            string page = Update(RazorPage, ViewEngine.Razor, "2015.1.224", new PageSettingsUpgradeInfo { Skin = Silver, UseCdnSupport = true, RenderRtl = true });

            // Reading back the updated page must give the skin and both flags that were written.
            var settings = new MasterPageReader(page).MasterPageSettings;

            Assert.Equal("silver", settings.Skin.Name);
            Assert.Equal("common", settings.Skin.CommonStyles);
            Assert.True(settings.UseCdnSupport);
            Assert.True(settings.RenderRtl);
            // A page with no Kendo styles gives a null skin.
            Assert.Null(new MasterPageReader(RazorPage).MasterPageSettings.Skin);
        }

        [Fact]
        public void JQueryFix_MovesTheJQueryBundleIntoTheHeadBehindItsComment()
        {
            string page = new BundleCompatibilityPageUpdater(RazorPage).GetUpdatedContent();

            // The moved bundle must follow the inserted comment right before </head> and must no
            // longer appear inside the body.
            Assert.Matches(new Regex("<!--This bundle was moved.*-->\\s*@Scripts.Render\\(\"~/bundles/jquery\"\\)\\s*</head>", RegexOptions.Singleline), page);
            Assert.DoesNotMatch(new Regex("<body>.*bundles/jquery", RegexOptions.Singleline), page);
            Assert.Equal(AspxPage, new BundleCompatibilityPageUpdater(AspxPage).GetUpdatedContent());
        }

        [Fact]
        public void Html5Fix_KeepsOneModernizrEntryAndUpdateOnlyAddsNone()
        {
            // In update-only mode, a page without a Modernizr entry stays unchanged.
            Assert.Equal(RazorPage, new ModernizrPageUpdater(RazorPage, ViewEngine.Razor, true).GetUpdatedContent());

            string once = new ModernizrPageUpdater(AspxPage, ViewEngine.Aspx, false).GetUpdatedContent();
            // The second pass, over a page that already has the entry, must leave only one.
            string twice = new ModernizrPageUpdater(once, ViewEngine.Aspx, true).GetUpdatedContent();

            Assert.Single(Regex.Matches(twice, "kendo\\.modernizr\\.custom\\.js"));
            Assert.Contains("<script src=\"<%= Url.Content(\"~/Scripts/kendo.modernizr.custom.js\") %>\"></script>", twice);
            // ViewEngine.Both is rejected when the updater is built, before any text is changed.
            Assert.Throws<InvalidOperationException>(() => new ModernizrPageUpdater(RazorPage, ViewEngine.Both, false));
        }

        [Fact]
        public void StyleSheetFix_AddsTheCompatibilityStylesOnce()
        {
            string once = new StyleSheetCompatibilityPageUpdater(RazorPage, ViewEngine.Razor).GetUpdatedContent();

            // A second pass over its own output must return the same text.
            Assert.Equal(once, new StyleSheetCompatibilityPageUpdater(once, ViewEngine.Razor).GetUpdatedContent());
            Assert.Contains("@Url.Content(\"~/Content/kendo.compatibility.css\")", once);
            Assert.Contains("<!--This CSS entry was added", once);
        }

        /// <summary>
        /// Full mode: updateOnly is false, so missing entries are added.
        /// </summary>
        private static string Update(string page, ViewEngine viewEngine, string version, PageSettingsUpgradeInfo settings) =>
            new PageUpdater(page, viewEngine, version, settings, false).GetUpdatedContent();
    }
}
