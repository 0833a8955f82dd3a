/*
 * Builds distribution tokens from a package folder by looking inside each configured binary folder
 * for version subfolders. For each binary folder, only the first subfolder that holds a
 * distribution and passes the version check becomes a token. The token itself is made by the
 * caller-supplied creator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.VSX.DistributionListing.DistributionDiscovery;

namespace Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery
{
    internal class KendoUIFileBasedDistributionSearcher : FileBasedDistributionSearcher
    {
        public KendoUIFileBasedDistributionSearcher(DistributionSearchInfo distributionSearchInfo)
            : base(distributionSearchInfo)
        {

        }
        /// <summary>
        /// Traverse the package folder in order to create distribution tokens.
        /// </summary>
        /// <param name="packageFolder">The folder containing the items for the package.</param>
        /// <returns>A collection of distribution tokens.</returns>
        public override IList<DistributionToken> GetPackageDistributions(string packageFolder, Func<string, DistributionToken> fileBasedDistributionTokenCreator)
        {
            IList<DistributionToken> localAssemblies = new List<DistributionToken>();

            // Binary folders missing on disk are skipped. With two configured names that both
            // contain matching subfolders, the result holds two tokens.
            foreach (string initialFolderName in this.DistributionSearchInfo.BinaryFileFolderNames)
            {
                string assemblyFolderPath = Path.Combine(packageFolder, initialFolderName);

                if (this.FileOperator.CheckDirectoryExists(assemblyFolderPath))
                {
                    string[] assemblyFolderContents = this.FileOperator.GetDirectories(assemblyFolderPath);

                    foreach (string folderCandidate in assemblyFolderContents)
                    {
                        // "First" follows the order GetDirectories returns, so which version is
                        // picked depends on that order.
                        if (CheckFolderContainsDistribution(folderCandidate) && CheckIsSupportedVersion(folderCandidate))
                        {
                            localAssemblies.Add(fileBasedDistributionTokenCreator(folderCandidate));

                            break; // only the first candidate should be taken into account
                        }
                    }
                }
            }

            return localAssemblies;
        }
    }
}
