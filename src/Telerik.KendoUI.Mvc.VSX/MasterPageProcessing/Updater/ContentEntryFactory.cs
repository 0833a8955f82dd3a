/*
 * Maps each request for a script or style reference to a Razor or ASPX entry type chosen by the
 * stored view engine. Removal requests reuse the add path. They build a throwaway add entry only
 * to borrow its detector regex, then wrap that regex in RemoveContentEntry. A removal therefore
 * finds the same tags as an add whose search pattern equals the name.
 */
using System.Text.RegularExpressions;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    /// <summary>
    /// Creates entries in the markup style of the project's view engine; any other engine throws.
    /// </summary>
    internal class ContentEntryFactory : IContentEntryFactory
    {
        private readonly ViewEngine viewEngine;

        public ContentEntryFactory(ViewEngine viewEngine)
        {
            this.viewEngine = viewEngine;
        }

        /// <summary>
        /// The engine is checked on each call, not in the constructor, so a factory for an
        /// unsupported engine is created without error and throws only when an entry is requested.
        /// </summary>
        public IContentEntry CreateScriptEntry(string version, string searchPattern, string name, string cdnUrl, bool createIfMissing)
        {
            switch (this.viewEngine)
            {
                case ViewEngine.Razor:
                    return new ContentEntries.RazorScriptEntry(version, searchPattern, name, cdnUrl, createIfMissing);
                case ViewEngine.Aspx:
                    return new ContentEntries.AspxScriptEntry(version, searchPattern, name, cdnUrl, createIfMissing);
                default:
                    throw new System.InvalidOperationException("View engine not supported.");
            }
        }

        /// <summary>
        /// The name is passed as both search pattern and name, so removal targets tags that match
        /// the name itself.
        /// </summary>
        public IContentEntry CreateRemoveScriptEntry(string name)
        {
            // Only the detector regex is used, so version and CDN URL are given as empty.
            return new RemoveContentEntry(CreateScriptEntry(string.Empty, name, name, string.Empty, false).EntryDetectorRegex);
        }

        public IContentEntry CreateAddStyleOperation(string name, string searchPattern, string version, bool createIfMissing)
        {
            switch (this.viewEngine)
            {
                case ViewEngine.Razor:
                    return new ContentEntries.RazorStyleEntry(name, searchPattern, version, createIfMissing);
                case ViewEngine.Aspx:
                    return new ContentEntries.AspxStyleEntry(name, searchPattern, version, createIfMissing);
                default:
                    throw new System.InvalidOperationException("View engine not supported.");
            }
        }

        /// <summary>
        /// Passing the name twice makes it the search pattern, so ("x", v, true) behaves like ("x",
        /// "x", v, true).
        /// </summary>
        public IContentEntry CreateAddStyleOperation(string name, string version, bool createIfMissing)
        {
            return this.CreateAddStyleOperation(name, name, version, createIfMissing);
        }

        public IContentEntry CreateRemoveStyleOperation(string name)
        {
            // A null version is harmless because only the detector regex is used.
            return new RemoveContentEntry(this.CreateAddStyleOperation(name, null, false).EntryDetectorRegex);
        }
    }
}
