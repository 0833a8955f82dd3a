/*
 * The package class. It supplies the values and factories that PackageBase asks for: settings and
 * command types, the command set GUID, product strings, and the objects that run commands and
 * check for upgrades. CreateCommandExecutor and GetUpgradeAvailabilityMonitor pass the package
 * itself as the service provider.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Telerik.KendoUI.Mvc.VSX;
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.KendoUI.Mvc.VSX.UserSettings;
using Telerik.VSX.CommandStateResolving;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Helpers;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.ProjectManagement;
using Telerik.VSX.VSPackage;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    [InstalledProductRegistration("#110", "#112", "2015.1.224.0", IconResourceID = 400, LanguageIndependentName = "Telerik ASP.NET MVC VSExtensions")]
    [Guid(GuidList.GuidTelerik_KendoUIMvc_VSPackagePkgString)]

    [SuppressMessage("StyleCop.CSharp.NamingRules",
        "SA1650:ElementDocumentationMustBeSpelledCorrectly",
        Justification = "The Kendo UI is properly spelled. StyleCop complains that is not proper English word.")]
    public sealed class VsPackage : PackageBase
    {
        protected override Type UserSettingsType
        {
            get { return typeof(UserSettings); }
        }

        protected override Type CommandsType
        {
            get { return typeof(CommandIds.CommandName); }
        }

        protected override Guid MainCmdSet
        {
            get
            {
                return GuidList.MainCmdSet;
            }
        }

        /// <summary>
        /// The same code string the template wizards return from their ProductCode.
        /// </summary>
        protected override string ProductCode
        {
            get { return "KENDOUIMVC"; }
        }

        protected override string ProductName
        {
            get { return "Telerik UI for ASP.NET MVC"; }
        }

        protected override string MainAssemblyName
        {
            get { return "Kendo.Mvc"; }
        }

        protected override bool ShowNotifications
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the product code string as the directory name.
        /// </summary>
        protected override string SolutionDirectory
        {
            get
            {
                return "KENDOUIMVC";
            }
        }

        protected override bool IsSolutionDistributionSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the MVC-specific configuration, qualified by full name because its class name is
        /// the same as the return type's.
        /// </summary>
        protected override StreamlinedProjectConfiguration CreateStreamlinedProjectConfiguration()
        {
            return new Telerik.KendoUI.Mvc.VSX.ProjectConfigurators.StreamlinedProjectConfiguration(this);
        }

        protected override CommandStateControllerBase CreateCommandStateController()
        {
            return new CommandStateController();
        }

        protected override ICommandExecutor CreateCommandExecutor()
        {
            // The package is the service provider, which CommandExecutor also uses to build its
            // own StreamlinedProjectConfiguration.
            return new CommandExecutor(this);
        }

        protected override IUpdateCheckLauncher GetUpdateCheckLauncher()
        {
            return new UpdateCheckLauncher();
        }

        protected override UpgradeAvailabilityMonitor GetUpgradeAvailabilityMonitor()
        {
            // A separate configuration instance from the one CommandExecutor uses; the handler
            // captures it, so it lives as long as the monitor's subscription.
            var configurator = new Telerik.KendoUI.Mvc.VSX.ProjectConfigurators.StreamlinedProjectConfiguration(this);
            // Ignores the sender and event arguments and always starts the upgrade wizard.
            EventHandler updateRequested = (x, y) => { configurator.StartUpgradeWizard(); };

            var distributionsSearcher = new KendoUIMvcDistributionSearcher();
            // The searcher's list of found distributions is handed to the monitor to watch.
            IList<DistributionToken> distributionsToMonitor = distributionsSearcher.GetDistributions();

            var monitor = new UpgradeAvailabilityMonitor(distributionsToMonitor, this, "Telerik UI for ASP.NET MVC");
            monitor.UpdateRequested += updateRequested;

            return monitor;
        }
    }
}
