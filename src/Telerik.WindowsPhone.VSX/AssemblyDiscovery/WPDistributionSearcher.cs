/*
 * Locates installed distributions by supplying a fixed search description: the installation key
 * name, a binaries subfolder and the identifying assembly name. It also extends the install-folder
 * search with a second registry key. The search info and the token factory are each created lazily
 * on first access and then reused. The factory is built from the search info, so reading
 * DistributionTokenFactory also creates the search info.
 */
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using System.Collections.Generic;

namespace Telerik.WindowsPhone.VSX.AssemblyDiscovery
{
    /// <summary>
    /// Searches for assemblies that are matching the Windows Phone hueristics
    /// </summary>
    internal class WPDistributionSearcher : DistributionSearcher
    {
        /// <summary>
        /// This second installation key is searched in FindInstallFolders in addition to the key
        /// held in the search info.
        /// </summary>
        private const string WindowsPhone8InstallationKeyName = "RadControlsForWindowsPhone8";
        private DistributionSearchInfo searchInfo;
        private WPDistributionTokenFactory distributionTokenFactory;

        internal override DistributionTokenFactory DistributionTokenFactory
        {
            get { return this.SpecificDistributionTokenFactory; }
        }

        internal override string LastSelectedMiscDistributionPath
        {
            get
            {
                // A new WPConfiguration is created on every read, so the value is never cached
                // here.
                return new WPConfiguration().LastSelectedMiscAssembly;
            }
        }

        /// <summary>
        /// The factory is created on first access from SearchInfo and reused after that.
        /// </summary>
        internal WPDistributionTokenFactory SpecificDistributionTokenFactory
        {
            get
            {
                if (this.distributionTokenFactory == null)
                {
                    this.distributionTokenFactory = new WPDistributionTokenFactory(this.SearchInfo);
                }

                return this.distributionTokenFactory;
            }
        }

        protected override DistributionSearchInfo SearchInfo
        {
            get
            {
                return this.PredefinedDistributionSearchInfo;
            }
        }

        /// <summary>
        /// The search info is built on first read. Later reads return the same object, so changes
        /// to it persist.
        /// </summary>
        internal DistributionSearchInfo PredefinedDistributionSearchInfo
        {
            get
            {
                if (this.searchInfo == null)
                {
                    this.searchInfo = new DistributionSearchInfo()
                    {
                        ProductInstallationKeyName = "RadControlsForWindowsPhone",
                        BinaryFileFolderNames = 
                    { 
                        "Binaries\\WindowsPhone"
                    },
                        DistributionIdentifierAssemblyNames =
                        {
                            "Telerik.Windows.Core"
                        }
                    };
                }

                return this.searchInfo;
            }
        }

        /// <summary>
        /// Folders from the base search come first, then those found under the WindowsPhone8 key.
        /// Duplicates between the two are not removed here.
        /// </summary>
        protected override IList<string> FindInstallFolders()
        {
            var installFolderPaths = new List<string>();
            installFolderPaths.AddRange(base.FindInstallFolders());

            installFolderPaths.AddRange(InstallationRegistrySearcher.GetInstallFolders(WindowsPhone8InstallationKeyName));

            return installFolderPaths;
        }
    }
}
