/*
 * Adds or removes the k-rtl class on the body tag so the markup matches the wanted RTL setting.
 * GetUpdatedContent reuses MasterPageSettingsExtractor to test the current state, then edits the
 * tag or returns the content unchanged.
 */
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Reader;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    internal class BodyTagUpdater : IContentUpdater
    {
        private readonly bool renderRtl;

        public BodyTagUpdater(bool renderRtl)
        {
            this.renderRtl = renderRtl;
        }

        public string GetUpdatedContent(string rawContent)
        {
            MasterPageSettingsExtractor settingsExtractor = new MasterPageSettingsExtractor(rawContent);

            bool hasRtlClass = settingsExtractor.RenderRtl;

            // There are three outcomes. RTL wanted but the class is absent: add it. RTL unwanted
            // but the class is present: clean it. Any other case: pass the content through
            // unchanged.
            if (this.renderRtl && !hasRtlClass)
            {
                return AddRtlClass(rawContent);
            }
            else if (!this.renderRtl)
            {
                if (hasRtlClass)
                {
                    return CleanRtlClass(rawContent);
                }
            }

            return rawContent;
        }

        /// <summary>
        /// This updater removes nothing here; its class edits all happen in GetUpdatedContent.
        /// </summary>
        void IContentUpdater.ClearExistingEntries(ref string rawContent)
        {
        }

        private string AddRtlClass(string content)
        {
            // Group Start captures everything up to and including the opening quote of the body's
            // class attribute. Group End captures the current class list, the closing quote and
            // the rest of the tag.
            Regex regex = new Regex(
@"(?<Start><body\s.*?class\s*?=\s*?((\'|\"")?))(?<End>(?<CurrentClass>[^'"">]*?)\1[^>]*?>)");

            string result = content;
            MatchCollection matches = regex.Matches(result);
            if (matches.Count > 0)
            {
                string newClassList = "k-rtl";
                string newClassStringStart = string.Empty;
                
                // A space separates k-rtl from existing classes: class="main" becomes class="k-rtl
                // main", and class="" becomes class="k-rtl". Only the last match decides the
                // space, but Replace rewrites every match.
                if (matches[matches.Count - 1].Groups["CurrentClass"].Value != string.Empty)
                {
                    newClassStringStart = " ";
                }

                string replacementString = "${Start}" + newClassList + newClassStringStart + "${End}";
                result = regex.Replace(result, replacementString);
            }
            else
            {
                // With no class attribute on a body tag, class="k-rtl" is inserted after every
                // occurrence of <body.
                result = result.Replace("<body", "<body class=\"k-rtl\"");
            }

            return result;
        }

        private string CleanRtlClass(string content)
        {
            // Removes the k-rtl word and any whitespace after it from the class value, keeping the
            // other classes.
            Regex cleanRule = new Regex(
@"(?<Start><body\s.*?class\s*?=\s*?((\'|\"")?)([^>'""]*?))\bk-rtl\s*(?<End>([^'"">]*?)\1[^>]*?>)");
            string replaceResult = cleanRule.Replace(content, "${Start}${End}");

            // Then drops a class attribute left empty, so <body class="k-rtl"> ends up as <body>.
            Regex rtlTagOnly = new Regex(
@"(?<Start><body(?:\s.*?)?)\sclass\s*?=\s*?(\'|\"")\s*?\1(?<End>([^>]*?)>)");
            replaceResult = rtlTagOnly.Replace(replaceResult, "${Start}${End}");

            return replaceResult;
        }
    }
}
