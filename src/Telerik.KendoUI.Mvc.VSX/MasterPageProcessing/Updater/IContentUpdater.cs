namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    /// <summary>
    /// Instance responsible for updating content based on <see cref="IContentEntry"/>.
    /// </summary>
    internal interface IContentUpdater
    {
        /// <summary>
        /// Returns the content after the replacements are done.
        /// </summary>
        string GetUpdatedContent(string rawContent);

        /// <summary>
        /// Gets rid of any existing entries that will conflict with the current entries to add
        /// </summary>
        void ClearExistingEntries(ref string rawContent);
    }
}
