namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    /// <summary>
    /// Represents a factory for creating <see cref="IContentEntry"/>
    /// </summary>
    internal interface IContentEntryFactory
    {
        /// <summary>
        /// Creates an <see cref="IContentEntry"/> for JS files.
        /// </summary>
        IContentEntry CreateScriptEntry(string version, string searchPattern, string name, string cdnUrl, bool createIfMissing);

        /// <summary>
        /// Creates an <see cref="IContentEntry"/> for adding CSS files.
        /// </summary>
        IContentEntry CreateAddStyleOperation(string name, string searchPattern, string version, bool createIfMissing);

        /// <summary>
        /// Overloads CreateAddStyleOperation with the default second searchPattern
        /// </summary>
        IContentEntry CreateAddStyleOperation(string name, string version, bool createIfMissing);

        /// <summary>
        /// Creates an <see cref="IContentEntry"/> for removing CSS files.
        /// </summary>
        IContentEntry CreateRemoveStyleOperation(string name);

        /// <summary>
        /// Creates an <see cref="IContentEntry"/> for removing JS files.
        /// </summary>
        IContentEntry CreateRemoveScriptEntry(string name);
    }
}
