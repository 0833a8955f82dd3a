/*
 * Rewrites page content so that each configured entry appears in its CDN or local form.
 * GetUpdatedContent walks the entries in order. Removal entries delete their matches, and other
 * entries replace the first existing match. Missing entries marked CreateIfMissing are queued and
 * then added through the base class. ClearExistingEntries deletes every match of every entry's
 * detector.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    internal class ContentUpdater : HtmlUpdaterBase, IContentUpdater
    {
        /// <summary>
        /// Null counts as false, so local entries are written unless this is true.
        /// </summary>
        private readonly bool? useCdnSupport;
        private readonly IEnumerable<IContentEntry> contentEntries;

        public ContentUpdater(bool? useCdnSupport, IEnumerable<IContentEntry> contentEntries)
        {
            this.useCdnSupport = useCdnSupport;
            this.contentEntries = contentEntries;
        }

        public void ClearExistingEntries(ref string rawContent)
        {
            var regexItemsToRemove = this.contentEntries.Select(x => x.EntryDetectorRegex);
            foreach (Regex regex in regexItemsToRemove)
            {
                foreach (Match match in regex.Matches(rawContent))
                {
                    // string.Replace removes every occurrence of the matched text, not only the
                    // matched position.
                    rawContent = rawContent.Replace(match.Value, string.Empty);
                }
            }
        }

        public string GetUpdatedContent(string rawContent)
        {
            List<string> entriesToAdd = new List<string>();

            foreach (var contentItem in this.contentEntries)
            {
                if (contentItem is RemoveContentEntry)
                {
                    foreach (Match match in contentItem.EntryDetectorRegex.Matches(rawContent))
                    {
                        rawContent = rawContent.Replace(match.Value, string.Empty);
                    }

                    continue;
                }

                string entryContent = this.GetEntry(contentItem);
                Match entryMatch = contentItem.EntryDetectorRegex.Match(rawContent);
                if (entryMatch.Success)
                {
                    // Queued missing entries are written together with this one at the position of
                    // the found tag. With entries A (missing) and B (present), A and then B end up
                    // where B was.
                    entriesToAdd.Add(entryContent);
                    // Each written line gets a leading tab and a trailing newline, because the
                    // detector match had consumed the old leading tabs and trailing line break.
                    rawContent = rawContent.Replace(entryMatch.Value,
                        string.Format("\t{0}{1}", string.Join(System.Environment.NewLine + "\t", entriesToAdd), System.Environment.NewLine));
                    entriesToAdd.Clear();
                }
                else if (contentItem.CreateIfMissing)
                {
                    entriesToAdd.Add(entryContent);
                }
            }

            // Only missing entries queued after the last found one remain here; the base class
            // decides where AddContentEntry places them.
            foreach (string item in entriesToAdd)
            {
                this.AddContentEntry(ref rawContent, item);
            }

            return rawContent;
        }

        private string GetEntry(IContentEntry contentItem)
        {
            return (this.useCdnSupport.HasValue && this.useCdnSupport.Value) ? contentItem.CdnEntry : contentItem.LocalEntry;
        }
    }
}
