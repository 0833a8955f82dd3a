/*
 * Runs an online update check for the phone suite. It first reads the user settings under the
 * RCWP8 key and returns early when no check is due. It then finds the installed phone
 * distributions, filters them, and hands the version of the first remaining one, with the product
 * info and settings, to the shared update checker.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using System;
    using Telerik.VSX.DistributionListing.DistributionDiscovery;
    using Telerik.VSX.Helpers;
    using Telerik.VSX.UserSettings;
    using Telerik.WindowsPhone.VSX.AssemblyDiscovery;
    using Telerik.WindowsPhone.VSX.UserSettings;

    internal class UpdateCheckLauncher : IUpdateCheckLauncher
    {
        public void CheckForUpdates(IServiceProvider serviceProvider)
        {
            var userSettings = new UserSettings();
            var onlineUpdateSettings = new OnlineUpdateSettings(userSettings, "RCWP8");
            if (!onlineUpdateSettings.CheckShouldCheckForOnlineUpdates())
            {
                return;
            }

            var distributionSearcher = new WPDistributionSearcher();
            var foundDistributions = distributionSearcher.GetDistributions();
            var filter = new UpdateCheckerAssemblyFilter();
            filter.ApplyTo(foundDistributions);

            // The list is not sorted here, so which entry comes first depends on the searcher and
            // the filter. With nothing left after filtering, an empty Version (0.0) is passed on
            // instead.
            Version distributionVersion;
            if (foundDistributions.Count > 0)
            {
                distributionVersion = foundDistributions[0].Version;
            }
            else
            {
                distributionVersion = new Version();
            }

            var updateChecker = new UpdateChecker(serviceProvider, WPProductInfo.Get(), distributionVersion, userSettings);
            updateChecker.CheckForUpdate();
        }
    }
}
