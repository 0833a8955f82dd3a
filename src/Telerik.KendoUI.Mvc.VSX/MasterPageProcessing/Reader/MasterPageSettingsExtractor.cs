/*
 * Detects three settings in master page markup with regular expressions. These are: whether a src
 * or href points at the versioned CDN path, which skin stylesheet is referenced, and whether the
 * body tag carries the k-rtl class. Each value is computed on the first read of its property and
 * cached behind a separate flag. This relies on the readonly content never changing.
 */
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries;
using Telerik.VSX.DistributionListing.Serialization;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Reader
{
    public class MasterPageSettingsExtractor
    {
        private readonly string content;

        private readonly Regex cdnScriptDetectorRegex;
        private readonly Regex styleSheetEntryDetectorRegex;
        private readonly Regex rtlClassExtractor;

        private bool useCdnSupport;
        private bool useCdnSupportInitialized;

        private bool renderRtl;
        private bool renderRtlInitialized;

        private Skin skin;
        private bool skinInitialized;

        public MasterPageSettingsExtractor(string content)
        {
            // Matches a src or href attribute whose value starts with the CDN host followed by a
            // three-part numeric version such as 1.2.3. Case is ignored.
            string cdnScriptsSearchPattern = string.Format("(src|href)=\"{0}", "http://cdn.kendostatic.com/" + @"[0-9]+\.[0-9]+\.[0-9]+");
            cdnScriptDetectorRegex = new Regex(cdnScriptsSearchPattern, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Captures into group "style" the middle of a linked stylesheet name of the form
            // prefix.X.min.css. For example, X is "default" for the default skin sheet. The greedy
            // part before the slash means the last such segment in the href is used.
            styleSheetEntryDetectorRegex = new Regex("<link[^<>]*href=\"(<%=)?[^<>]*/kendo\\.(?<style>[^<>]*)\\.min\\.css\"", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Matches a body tag whose class attribute, quoted or unquoted, contains k-rtl as a
            // whole word. The \1 backreference makes the closing quote match the opening one.
            rtlClassExtractor = new Regex("<body\\s[^<>]*?class\\s*?=\\s*?((\\'|\\\")?)([^'\"]*?)\\bk-rtl\\b([^'\">]*?)\\1([^>]*?)?>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            this.content = content;
        }

        public bool UseCdnSupport
        {
            get
            {
                EnsureUseCdnSupportInitialized();
                return useCdnSupport;
            }
        }

        public bool RenderRtl
        {
            get
            {
                EnsureRenderRtlInitialized();
                return renderRtl;
            }
        }

        public Skin Skin
        {
            get
            {
                EnsureSkinInitialized();
                return skin;
            }
        }

        private void EnsureUseCdnSupportInitialized()
        {
            if (this.useCdnSupportInitialized)
            {
                return;
            }

            this.useCdnSupport = cdnScriptDetectorRegex.IsMatch(this.content);
            this.useCdnSupportInitialized = true;
        }

        private void EnsureSkinInitialized()
        {
            if (this.skinInitialized)
            {
                return;
            }

            var tempSkin = new Skin();
            foreach (Match match in styleSheetEntryDetectorRegex.Matches(this.content))
            {
                if (match.Groups["style"] != null)
                {
                    string style = match.Groups["style"].Value;
                    // Mobile, RTL, dataviz and common sheets are not skins, and common sheets are
                    // kept as CommonStyles instead. With several skin links the last one wins:
                    // default followed by black gives black.
                    var skinIsNotCommon = style != MasterPageContentConstants.MobileAll && style != MasterPageContentConstants.Rtl && !style.StartsWith(MasterPageContentConstants.DataViz) && !style.StartsWith(MasterPageContentConstants.Common);
                    if (skinIsNotCommon)
                    {
                        tempSkin.Name = style;
                    }
                    else if (style.StartsWith(MasterPageContentConstants.Common))
                    {
                        tempSkin.CommonStyles = style;
                    }
                }
            }

            // If no skin link is found, Skin is null even when a common stylesheet was seen, so
            // CommonStyles is dropped as well.
            skin = string.IsNullOrEmpty(tempSkin.Name) ? null : tempSkin;

            this.skinInitialized = true;
        }

        private void EnsureRenderRtlInitialized()
        {
            if (renderRtlInitialized)
            {
                return;
            }

            var matches = rtlClassExtractor.Matches(content);
            // Any single match counts as RTL.
            renderRtl = matches.Count != 0;
            this.renderRtlInitialized = true;
        }
    }
}
