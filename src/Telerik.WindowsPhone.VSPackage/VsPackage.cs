using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.CommandStateResolving;
using Telerik.VSX.VSPackage;
using Microsoft.Win32;
using System.Resources;
using EnvDTE;
using Telerik.VSX.Helpers;
using Telerik.WindowsPhone.VSX.ProjectConfigurators;
using Telerik.WindowsPhone.VSX.Helpers;
using Telerik.WindowsPhone.VSX.AssemblyDiscovery;
using Telerik.VSX.DistributionListing.DistributionDiscovery;

namespace Telerik.WindowsPhone.VSPackage {
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell.
	/// </para>
	/// </remarks>
	[Guid(GuidList.GuidTelerik_WindowsPhone_VSPackagePkgString)]
	[InstalledProductRegistration("#110", "#112", "2015.3.622.0", IconResourceID = 400, LanguageIndependentName = "Telerik Windows Phone VSExtensions")]
	public sealed class VsPackage : PackageBase {
		/// <summary>
		/// The members below supply product-specific values to PackageBase, which does the generic
		/// registration and wiring.
		/// </summary>
		protected override Type UserSettingsType {
			get {
				return typeof(Telerik.WindowsPhone.VSX.UserSettings.UserSettings);
			}
		}
		protected override Type CommandsType {
			get {
				return typeof(CommandIds.CommandName);
			}
		}
		protected override Guid MainCmdSet {
			get {
				return GuidList.MainCmdSet;
			}
		}
		protected override string ProductCode {
			get {
				// Product code and solution directory are short identifiers distinct from the
				// display ProductName.
				return "RCWP8";
			}
		}
		protected override string ProductName {
			get {
				return "Telerik UI for Windows Phone";
			}
		}
		protected override string MainAssemblyName {
			get {
				return "Telerik.Windows.Core";
			}
		}
		protected override bool ShowNotifications {
			get {
				return true;
			}
		}
		protected override string SolutionDirectory {
			get {
				return "RCWP";
			}
		}
		protected override bool IsSolutionDistributionSupported {
			get {
				return true;
			}
		}

		protected override Telerik.VSX.ProjectConfiguration.StreamlinedProjectConfiguration CreateStreamlinedProjectConfiguration() {
			return new Telerik.WindowsPhone.VSX.ProjectConfigurators.StreamlinedProjectConfiguration(this);
		}

		protected override CommandStateControllerBase CreateCommandStateController() {
			return new CommandStateController();
		}

		protected override ICommandExecutor CreateCommandExecutor() {
			return new CommandExecutor(this);
		}

		protected override IUpdateCheckLauncher GetUpdateCheckLauncher() {
			return new Telerik.WindowsPhone.VSX.Helpers.UpdateCheckLauncher();
		}

		protected override UpgradeAvailabilityMonitor GetUpgradeAvailabilityMonitor() {
			// A separate configurator from the one CommandExecutor owns; upgrade requests from the
			// monitor go through this instance.
			var cfg = new Telerik.WindowsPhone.VSX.ProjectConfigurators.StreamlinedProjectConfiguration(this);
			EventHandler upgradeRequested = (sender, e) => {
				cfg.StartUpgradeWizard();
			};
			var discovery = new WPDistributionSearcher();
			// Distributions are discovered once, when the monitor is created, so ones installed
			// later are not seen by it.
			var distributionList = discovery.GetDistributions();
			// The name passed here repeats ProductName and should be kept in step with it.
			var monitor = new UpgradeAvailabilityMonitor(distributionList, this, "Telerik UI for Windows Phone");
			// Subscribed before returning so no upgrade request raised by the monitor is missed.
			monitor.UpdateRequested += upgradeRequested;
			return monitor;
		}
	}
}
