/*
 * Locates installed distributions by their registry install folders and by files on disk. The
 * search settings are built once and shared by the token factory and the file-based searcher. Both
 * are created on first access from SearchInfo, which resolves to that shared instance. The
 * constructor that takes a version sets the binaries path the search info copies, so it must run
 * before any of these properties are read.
 */
using System.Collections.Generic;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.IO;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery
{
    /// <summary>
    /// Finds installed Kendo MVC distributions, including trial installs, optionally limited to one
    /// MVC version's binaries folder.
    /// </summary>
    internal class KendoUIMvcDistributionSearcher : DistributionSearcher
    {
        /// <summary>
        /// Registry key name queried by FindInstallFolders in addition to the base product key.
        /// </summary>
        private const string KendoTrialInstallationKeyName = "KendoUITrial";
        /// <summary>
        /// A single relative path despite the plural name; it becomes the only entry of the search
        /// info's BinaryFileFolderNames.
        /// </summary>
        private readonly string binaryFileFolderNames;
        /// <summary>
        /// Keeps the enum's default value when the parameterless constructor is used;
        /// FileBasedDistributionSearcher compares it with None to pick the searcher type.
        /// </summary>
        private readonly TargetMvcVersion mvcVersion;

        /// <summary>
        /// These three fields are caches filled on first property access and then reused for the
        /// searcher's lifetime.
        /// </summary>
        private DistributionSearchInfo searchInfo;
        private KendoUIMvcDistributionTokenFactory distributionTokenFactory;
        private FileBasedDistributionSearcher fileBasedDistributionSearcher;

        /// <summary>
        /// The versioned constructor chains here first, so it can append the version folder to this
        /// base path.
        /// </summary>
        public KendoUIMvcDistributionSearcher()
        {
            this.binaryFileFolderNames = @"wrappers\aspnetmvc\Binaries";
        }

        public KendoUIMvcDistributionSearcher(TargetMvcVersion mvcVersion)
            : this()
        {
            this.mvcVersion = mvcVersion;
            // Narrows the binaries folder to one MVC version, e.g.
            // wrappers\aspnetmvc\Binaries\Mvc5.
            this.binaryFileFolderNames = string.Format(@"{0}\{1}", this.binaryFileFolderNames, mvcVersion.ToString());
        }

        /// <summary>
        /// Exposes the specific factory through the base type, so base search code gets the title
        /// and name rules of KendoUIMvcDistributionTokenFactory.
        /// </summary>
        internal override DistributionTokenFactory DistributionTokenFactory
        {
            get { return SpecificDistributionTokenFactory; }
        }

        /// <summary>
        /// A new configuration object is read on every get, so the value is not cached by this
        /// searcher.
        /// </summary>
        internal override string LastSelectedMiscDistributionPath
        {
            get { return new KendoUIMvcConfiguration().LastSelectedMiscAssembly; }
        }

        internal DistributionSearchInfo PredefinedDistributionSearchInfo
        {
            // Created once and reused so every searcher and factory shares the same search
            // settings.
            get
            {
                // The path in binaryFileFolderNames is captured here once; later reads return the
                // same instance.
                if (searchInfo == null)
                {
                    searchInfo = new DistributionSearchInfo
                                     {
                                         ProductInstallationKeyName = "KendoUIMvc",
                                         BinaryFileFolderNames = { binaryFileFolderNames },
                                         DistributionIdentifierAssemblyNames = { "Kendo.Mvc" }
                                     };
                }
                return searchInfo;
            }
        }

        internal KendoUIMvcDistributionTokenFactory SpecificDistributionTokenFactory
        {
            get
            {
                if (distributionTokenFactory == null)
                {
                    // SearchInfo returns PredefinedDistributionSearchInfo, so the factory shares
                    // the cached search settings.
                    distributionTokenFactory = new KendoUIMvcDistributionTokenFactory(SearchInfo);
                }
                return distributionTokenFactory;
            }
        }

        internal override FileBasedDistributionSearcher FileBasedDistributionSearcher
        {
            get
            {
                if (fileBasedDistributionSearcher == null)
                {
                    // Without a target version the Kendo-specific file searcher is used; otherwise
                    // the general one.
                    if (mvcVersion != TargetMvcVersion.None)
                    {
                        fileBasedDistributionSearcher = new FileBasedDistributionSearcher(SearchInfo);
                    }
                    else
                    {
                        fileBasedDistributionSearcher = new KendoUIFileBasedDistributionSearcher(SearchInfo);
                    }
                }
                return fileBasedDistributionSearcher;
            }
        }

        protected override DistributionSearchInfo SearchInfo
        {
            get { return PredefinedDistributionSearchInfo; }
        }

        /// <summary>
        /// Base results come first and trial folders follow; the same folder found under both keys
        /// would appear twice, since nothing removes duplicates.
        /// </summary>
        protected override IList<string> FindInstallFolders()
        {
            var installFolders = new List<string>();
            installFolders.AddRange(base.FindInstallFolders());
            // Trial installs are registered under a separate key, so they are appended to the
            // regular install folders.
            installFolders.AddRange(InstallationRegistrySearcher.GetInstallFolders(KendoTrialInstallationKeyName));
            return installFolders;
        }
    }
}
