/*
 * Runs an online update check for the product when the user settings allow it. It discovers
 * installed distributions and applies the update-check assembly filter to that list. The first
 * remaining entry's version is taken as the latest installed one, or an empty Version if none
 * remain. That version, the product info and the settings are handed to UpdateChecker.
 */
using System;
using System.Collections.Generic;
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.KendoUI.Mvc.VSX.UserSettings;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Helpers;
using Telerik.VSX.UserSettings;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    class UpdateCheckLauncher : IUpdateCheckLauncher
	{
		public void CheckForUpdates(IServiceProvider serviceProvider)
		{
			UserSettings.UserSettings settings = new UserSettings.UserSettings();
			OnlineUpdateSettings updateSettings = new OnlineUpdateSettings(settings, "KENDOUIMVC");

			if (!updateSettings.CheckShouldCheckForOnlineUpdates())
			{
				return;
			}

			Version latestInstalled;

			UpdateCheckerAssemblyFilter filter = new UpdateCheckerAssemblyFilter();
			KendoUIMvcDistributionSearcher distributionSearcher = new KendoUIMvcDistributionSearcher();
			IList<DistributionToken> installedDistributions = distributionSearcher.GetDistributions();

			filter.ApplyTo(installedDistributions);

			if (installedDistributions.Count > 0)
			{
				latestInstalled = installedDistributions[0].Version;
			}
			else
			{
				// new Version() is 0.0, the lowest possible version value.
				latestInstalled = new Version();
			}

			IProductVersionInfo productInfo = KendoUIMvcProductInfo.Get();
			UpdateChecker updateChecker = new Telerik.VSX.Helpers.UpdateChecker(serviceProvider,productInfo, latestInstalled, settings);
			updateChecker.CheckForUpdate();
		}
	}
}
