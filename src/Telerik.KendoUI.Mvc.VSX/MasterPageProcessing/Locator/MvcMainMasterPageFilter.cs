/*
 * Picks the main master page from a list of project-relative paths. The first path that begins
 * with the base folder name wins; otherwise the first path in the list is used. An empty list
 * yields an empty string, and a null list throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.VSX.Web.MasterPageProcessing.Locator;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Locator
{
    internal class MvcMainMasterPageFilter : IMainMasterPageFilter
    {
        private const string MasterPageBaseFolderName = "Views";

        public string Filter(IList<string> allMasterPages)
        {
            if (allMasterPages == null)
            {
                throw new NullReferenceException("Master pages list cannot be null.");
            }

            string result = string.Empty;

            if (allMasterPages.Count != 0)
            {
                result = allMasterPages.Where(x => x.StartsWith(MasterPageBaseFolderName)).FirstOrDefault();

                // FirstOrDefault returns null when nothing matches, so the head of the list is
                // used instead: {"Shared/a", "Views/b"} gives "Views/b", while {"Shared/a"} gives
                // "Shared/a".
                if (string.IsNullOrEmpty(result))
                {
                    result = allMasterPages[0];
                }
            }

            return result;
        }
    }
}
