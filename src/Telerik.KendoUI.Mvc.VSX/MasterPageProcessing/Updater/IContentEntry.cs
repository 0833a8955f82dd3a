namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents an entry for replacement.
    /// </summary>
    internal interface IContentEntry
    {
        /// <summary>
        /// CDN entry to search for.
        /// </summary>
        string CdnEntry { get; } 

        /// <summary>
        /// The local entry.
        /// </summary>
        string LocalEntry { get; } 

        /// <summary>
        /// Determines if an entry should be created in case it is missing.
        /// </summary>
        bool CreateIfMissing { get; }

        /// <summary>
        /// Represents the entry detector.
        /// </summary>
        Regex EntryDetectorRegex { get; }
    }
}
