/*
 * Reports whether the project's Content\Site.css contains either of two specific rule openings: a
 * body rule whose declarations reach border-top: solid 10px #000, or a "th a" rule that begins
 * with display: block and position: relative. A missing Site.css counts as no issue.
 */
using System.IO;
using System.Text.RegularExpressions;
using Telerik.VSX.Internal.ProjectManagement;

namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    public class BrakingStyleSheetDetector
    {
        private readonly IProjectWrap project;

        /// <summary>
        /// Singleline lets the lazy .*? cross line breaks, so the match can span several body
        /// declarations up to the first matching border-top.
        /// </summary>
        private readonly Regex bodyBorderRegex = new Regex(
            @"body\s*{\s*.*?;\s*border-top\s*:\s*solid\s*10px\s*#000\s*;",
            RegexOptions.Singleline);

        private readonly Regex anchorRegex = new Regex(
            @"th\s*a\s*{\s*display\s*:\s*block\s*;\s*position\s*:\s*relative\s*;",
            RegexOptions.Singleline);

        public BrakingStyleSheetDetector(IProjectWrap project)
        {
            this.project = project;
        }

        public bool CheckForCompatibilityIssues()
        {
            string siteCssPath = Path.Combine(project.ProjectFolderPath, @"Content\Site.css");
            if (!File.Exists(siteCssPath))
            {
                return false;
            }

            string contentSite = File.ReadAllText(siteCssPath);
            return CheckForBrakingCss(contentSite);
        }

        protected bool CheckForBrakingCss(string content)
        {
            // A match from either pattern is enough to report an issue.
            if (bodyBorderRegex.IsMatch(content) ||
                anchorRegex.IsMatch(content))
            {
                return true;
            }

            return false;
        }
    }
}
