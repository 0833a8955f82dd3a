/*
 * Lists the file names of versioned script references found in page content, in document order,
 * using the shared script search pattern.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries
{
    public class ScriptExtractor
    {
        private readonly Regex scriptNameExtractionRegex;

        public ScriptExtractor()
        {
            this.scriptNameExtractionRegex = new Regex(MasterPageContentConstants.ScriptSearchPattern, RegexOptions.Compiled | RegexOptions.Singleline);
        }

        public List<string> GetKendoScripts(string pageContent)
        {
            List<string> result = new List<string>();

            foreach (Match match in this.scriptNameExtractionRegex.Matches(pageContent))
            {
                // Duplicates are kept: two tags for a.js yield a.js twice. Content with no match
                // yields an empty list.
                if (match.Groups[MasterPageContentConstants.ScriptNameGroupName] != null)
                {
                    result.Add(match.Groups[MasterPageContentConstants.ScriptNameGroupName].Value);
                }
            }

            return result;
        }
    }
}
