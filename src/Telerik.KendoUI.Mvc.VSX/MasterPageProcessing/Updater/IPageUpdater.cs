namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    /// <summary>
    /// Updates selected page.
    /// </summary>
    public interface IPageUpdater
    {
        /// <summary>
        /// Returns the page content with the necessary scripts added.
        /// </summary>
        string GetUpdatedContent();
    }
}
