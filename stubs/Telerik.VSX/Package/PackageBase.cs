// Stand-in for the extension framework's package base and its helpers (Telerik.VSX.VSPackage,
// Telerik.VSX.CommandStateResolving, Telerik.VSX.Helpers): the package implements IVsPackage and IOleCommandTarget
// itself, since the served Shell package base cannot run under Mono. The update check asks the update service stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using IServiceProvider = System.IServiceProvider;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.CommandStateResolving;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.ProjectManagement;
using Telerik.VSX.UserSettings;

namespace Telerik.VSX.CommandStateResolving
{
    public interface ICommandExecutor
    {
        void Execute(uint commandId);
    }

    /// <summary>
    /// A Create… command is always enabled. The others ask the product's configuration for its wrap of the selected project: it
    /// must be one the product supports (the wrap's IsSupportedProject), and a command other than Convert… needs a project that
    /// uses the product already (it references the product's main assembly).
    /// </summary>
    public abstract class CommandStateControllerBase
    {
        /// <summary>The product's configuration, handed on by the package (CreateStreamlinedProjectConfiguration).</summary>
        public StreamlinedProjectConfiguration Configuration { get; internal set; }

        public virtual bool GetCommandEnabled(string commandName, IServiceProvider serviceProvider)
        {
            if (commandName.StartsWith("Create", StringComparison.Ordinal))
            {
                return true;
            }

            var project = this.Configuration == null ? null : this.Configuration.GetSelectedProjectWrap();
            if (project == null || !project.IsSupportedProject)
            {
                return false;
            }

            return commandName.StartsWith("Convert", StringComparison.Ordinal) || project.GetMainAssemblyReference() != null;
        }
    }
}

namespace Telerik.VSX.Helpers
{
    using Telerik.VSX.UserSettings;

    public interface IUpdateCheckLauncher
    {
        void CheckForUpdates(IServiceProvider serviceProvider);
    }

    /// <summary>Plain stand-in for the host's message boxes: the message goes to the standard error stream.</summary>
    public static class MessageDialog
    {
        public static void Show(string message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>Whether an online update check is due: allowed by the user and the product's interval (days) passed since the last one.</summary>
    public class OnlineUpdateSettings
    {
        private readonly GeneralUserSettings settings;
        private readonly string productCode;

        public OnlineUpdateSettings(GeneralUserSettings settings, string productCode)
        {
            this.settings = settings;
            this.productCode = productCode;
        }

        public bool CheckShouldCheckForOnlineUpdates()
        {
            if (!this.settings.ShouldCheckForOnlineUpdates)
            {
                return false;
            }

            DateTime lastCheck = this.settings.GetValue(UpdateChecker.LastCheckSettingId(this.productCode), DateTime.MinValue);
            return (DateTime.UtcNow - lastCheck).TotalDays >= this.settings.PerProductUpdateCheckInterval;
        }
    }

    /// <summary>
    /// Asks the online update service for the latest published version of the product and tells the user when it is a newer release
    /// than the latest installed one. The service's address is the setting TELERIK_VSX_UPDATE_SERVICE (read like the registry
    /// stand-in, e.g. http://127.0.0.1:5100/, the update service stand-in of stubs/UpdateService); without it only the time is kept.
    /// </summary>
    public class UpdateChecker
    {
        public const string ServiceAddressSetting = "TELERIK_VSX_UPDATE_SERVICE";
        private readonly IProductVersionInfo productInfo;
        private readonly Version latestInstalled;
        private readonly GeneralUserSettings settings;

        public UpdateChecker(IServiceProvider serviceProvider, IProductVersionInfo productInfo, Version latestInstalled, GeneralUserSettings settings)
        {
            this.productInfo = productInfo;
            this.latestInstalled = latestInstalled;
            this.settings = settings;
        }

        public void CheckForUpdate()
        {
            this.settings.SetValue(LastCheckSettingId(this.productInfo.ProductCode), DateTime.UtcNow);
            string address = Telerik.VSX.IO.StandInSettings.Read(ServiceAddressSetting);
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            Version published;
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    published = Version.Parse(client.DownloadString(new Uri(new Uri(address), "latest?product=" + Uri.EscapeDataString(this.productInfo.ProductCode))).Trim());
                }
            }
            catch (System.Net.WebException)
            {
                return; // the service is not reachable or knows no release of the product: nothing to tell
            }

            if (Release(published) > Release(this.latestInstalled))
            {
                MessageDialog.Show(string.Format("A newer version of {0} is available: {1} (installed: {2}).", this.productInfo.ProductCode, published, this.latestInstalled));
            }
        }

        /// <summary>A release is named by its first three parts; the fourth tells a build of it (e.g. for an MVC version).</summary>
        private static Version Release(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
        }

        internal static string LastCheckSettingId(string productCode)
        {
            return productCode + "LastOnlineUpdateCheck";
        }
    }

    public static class VSTemplateDialogHelper
    {
        /// <summary>Opens the host's New Project dialog on the named category and template.</summary>
        public static void SelectProjectTemplate(IServiceProvider serviceProvider, string projectTypesCategory, string projectTemplate)
        {
            var dte = (DTE)serviceProvider.GetService(typeof(DTE));
            dte.ExecuteCommand("File.NewProject", string.Format("/category:\"{0}\" /template:\"{1}\"", projectTypesCategory, projectTemplate));
        }

        /// <summary>Opens the host's Add New Item dialog (for the selected project) on the named category and item template.</summary>
        public static void SelectItemTemplate(IServiceProvider serviceProvider, string itemTypesCategory, string itemTemplate)
        {
            var dte = (DTE)serviceProvider.GetService(typeof(DTE));
            dte.ExecuteCommand("Project.AddNewItem", string.Format("/category:\"{0}\" /template:\"{1}\"", itemTypesCategory, itemTemplate));
        }
    }
}

namespace Telerik.VSX.VSPackage
{
    /// <summary>
    /// Watches the solution's projects for a reference older than the newest build of its version in the distributions it was given;
    /// the notice it then shows (Notification) offers the upgrade, and taking it (RequestUpdate) raises UpdateRequested.
    /// </summary>
    public class UpgradeAvailabilityMonitor
    {
        private readonly IList<DistributionToken> distributions;
        private readonly IServiceProvider serviceProvider;
        private readonly string productName;

        public UpgradeAvailabilityMonitor(IList<DistributionToken> distributionsToMonitor, IServiceProvider serviceProvider, string productName)
        {
            this.distributions = distributionsToMonitor;
            this.serviceProvider = serviceProvider;
            this.productName = productName;
        }

        public event EventHandler UpdateRequested;

        public string Notification { get; private set; }

        public void Start()
        {
            this.Notification = this.CheckForUpgrade();
        }

        public void RequestUpdate()
        {
            var handler = this.UpdateRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private string CheckForUpgrade()
        {
            var dte = (DTE)this.serviceProvider.GetService(typeof(DTE));
            if (this.distributions.Count == 0 || dte == null)
            {
                return null;
            }

            string assemblyName = Path.GetFileNameWithoutExtension(this.distributions[0].MainAssemblyPath);
            var builds = this.distributions.SelectMany(d => Builds(d.MainAssemblyPath)).ToList();
            foreach (Project project in dte.Solution.Projects)
            {
                var reference = ApplicationProjectAssemblyReference.Retrieve(project, assemblyName);
                Version referenced;
                if (reference == null || !Version.TryParse(reference.Version, out referenced))
                {
                    continue;
                }

                // The build the upgrade would reference: the newest build of the project's version (phone OS, MVC), which a build's
                // revision names (71, 80; 440, 545), found in every binaries folder of the distributions.
                Version offered = builds.Where(v => v.Revision == referenced.Revision).Max();
                if (offered != null && referenced < offered)
                {
                    return string.Format("{0} {1} is available for {2} (it uses {3}). Upgrade?", this.productName, offered, project.Name, referenced);
                }
            }

            return null;
        }

        /// <summary>The versions of the main assembly's file in each folder beside its own (e.g. Binaries\Mvc4, Binaries\Mvc5).</summary>
        private static IEnumerable<Version> Builds(string mainAssemblyPath)
        {
            string path = PathHelper.Normalize(mainAssemblyPath);
            return Directory.GetDirectories(Path.GetDirectoryName(Path.GetDirectoryName(path)))
                .Select(folder => Path.Combine(folder, Path.GetFileName(path)))
                .Where(File.Exists)
                .Select(file => AssemblyWrapFactory.Instance.GetAssembly(file).AssemblyName.Version);
        }
    }
}

namespace Telerik.VSX.VSPackage
{
    using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

    public class SolutionEventsSynchtonizer
    {
        private static readonly SolutionEventsSynchtonizer instance = new SolutionEventsSynchtonizer();

        public static SolutionEventsSynchtonizer Instance
        {
            get { return instance; }
        }

        public bool ShouldHandleSoulutionOpenedEvent { get; set; }
    }

    /// <summary>
    /// The product's package: on SetSite it registers the command ids of CommandsType on MainCmdSet, reads the options of
    /// UserSettingsType, runs the update check and starts the upgrade monitor. The site must be a System.IServiceProvider too.
    /// </summary>
    public abstract class PackageBase : IVsPackage, IOleCommandTarget, IServiceProvider
    {
        private const int S_OK = 0;
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int UnknownGroup = unchecked((int)0x80040104);
        private const int NotSupported = unchecked((int)0x80040100);
        private const int Disabled = unchecked((int)0x80040101);
        private readonly Dictionary<uint, string> commands = new Dictionary<uint, string>();
        private IServiceProvider site;
        private CommandStateControllerBase commandStateController;
        private ICommandExecutor commandExecutor;

        /// <summary>The options page's entries: the settings of UserSettingsType that carry a UserSettingInfo.</summary>
        public IList<UserSettingInfoAttribute> UserSettingOptions { get; private set; }

        public UpgradeAvailabilityMonitor UpgradeMonitor { get; private set; }

        protected abstract Type UserSettingsType { get; }

        protected abstract Type CommandsType { get; }

        protected abstract Guid MainCmdSet { get; }

        protected abstract string ProductCode { get; }

        protected abstract string ProductName { get; }

        protected abstract string MainAssemblyName { get; }

        protected abstract bool ShowNotifications { get; }

        protected abstract string SolutionDirectory { get; }

        protected abstract bool IsSolutionDistributionSupported { get; }

        public object GetService(Type serviceType)
        {
            return this.site == null ? null : this.site.GetService(serviceType);
        }

        int IVsPackage.SetSite(IOleServiceProvider psp)
        {
            if (psp == null)
            {
                this.site = null;
                return S_OK;
            }

            this.site = psp as IServiceProvider;
            if (this.site == null)
            {
                throw new ArgumentException("The package site must also be a System.IServiceProvider.");
            }

            this.Initialize();
            return S_OK;
        }

        int IVsPackage.QueryClose(out int pfCanClose)
        {
            pfCanClose = 1;
            return S_OK;
        }

        int IVsPackage.Close()
        {
            return S_OK;
        }

        int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp)
        {
            ppDisp = null;
            return E_NOTIMPL;
        }

        int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot)
        {
            return E_NOTIMPL;
        }

        int IVsPackage.ResetDefaults(uint grfFlags)
        {
            return S_OK;
        }

        int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            return E_NOTIMPL;
        }

        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (pguidCmdGroup != this.MainCmdSet)
            {
                return UnknownGroup;
            }

            for (int i = 0; i < cCmds; i++)
            {
                string name;
                if (!this.commands.TryGetValue(prgCmds[i].cmdID, out name))
                {
                    return NotSupported;
                }

                uint flags = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                prgCmds[i].cmdf = this.commandStateController.GetCommandEnabled(name, this) ? flags : (uint)OLECMDF.OLECMDF_SUPPORTED;
            }

            return S_OK;
        }

        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (pguidCmdGroup != this.MainCmdSet)
            {
                return UnknownGroup;
            }

            string name;
            if (!this.commands.TryGetValue(nCmdID, out name))
            {
                return NotSupported;
            }

            if (!this.commandStateController.GetCommandEnabled(name, this))
            {
                return Disabled;
            }

            this.commandExecutor.Execute(nCmdID);
            return S_OK;
        }

        protected abstract StreamlinedProjectConfiguration CreateStreamlinedProjectConfiguration();

        protected abstract CommandStateControllerBase CreateCommandStateController();

        protected abstract ICommandExecutor CreateCommandExecutor();

        protected abstract IUpdateCheckLauncher GetUpdateCheckLauncher();

        protected abstract UpgradeAvailabilityMonitor GetUpgradeAvailabilityMonitor();

        private void Initialize()
        {
            foreach (var value in Enum.GetValues(this.CommandsType))
            {
                this.commands[Convert.ToUInt32(value)] = Enum.GetName(this.CommandsType, value);
            }

            this.commandStateController = this.CreateCommandStateController();
            this.commandStateController.Configuration = this.CreateStreamlinedProjectConfiguration();
            this.commandExecutor = this.CreateCommandExecutor();
            this.UserSettingOptions = this.UserSettingsType.GetProperties()
                .Select(p => p.GetCustomAttribute<UserSettingInfoAttribute>())
                .Where(a => a != null)
                .OrderBy(a => a.SortOrder)
                .ToList();

            this.GetUpdateCheckLauncher().CheckForUpdates(this);
            this.UpgradeMonitor = this.GetUpgradeAvailabilityMonitor();
            if (this.ShowNotifications)
            {
                this.UpgradeMonitor.Start();
            }
        }
    }

    /// <summary>Base of the inner template wizards: every step does nothing unless overridden.</summary>
    public abstract class WizardBase : IWizard
    {
        public virtual void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
        }

        public virtual void ProjectFinishedGenerating(Project project)
        {
        }

        public virtual void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        bool IWizard.ShouldAddProjectItem(string filePath)
        {
            return this.ShouldAddProjectItem(filePath);
        }

        public virtual void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public virtual void RunFinished()
        {
        }

        /// <summary>Whether the host adds the template's file (its path in the template); every file unless overridden.</summary>
        protected virtual bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }
    }

    /// <summary>Base of a product's entry point template wizards.</summary>
    public abstract class TemplateWizardBase : WizardBase
    {
        private static readonly List<string> TrackedTemplates = new List<string>();

        /// <summary>The uses of the products' project templates TrackProjectTemplate recorded: "product code, language, host version".</summary>
        public static IList<string> TrackedProjectTemplates
        {
            get
            {
                lock (TrackedTemplates)
                {
                    return TrackedTemplates.ToList();
                }
            }
        }

        protected abstract string ProductCode { get; }

        /// <summary>The version of the host the template runs in (e.g. 11.0).</summary>
        protected string DteVersion { get; set; }

        /// <summary>The template's language (its $Language$, e.g. CSharp).</summary>
        protected string Language { get; set; }

        /// <summary>
        /// Records a use of the product's project template (the product's usage tracking; the stand-in keeps it in TrackedProjectTemplates).
        /// </summary>
        protected void TrackProjectTemplate()
        {
            lock (TrackedTemplates)
            {
                TrackedTemplates.Add(string.Join(", ", this.ProductCode, this.Language, this.DteVersion));
            }
        }

        /// <summary>The template's framework; a missing or malformed value throws.</summary>
        protected Version GetTargetFramework(Dictionary<string, string> replacementsDictionary)
        {
            return new Version(replacementsDictionary["$targetframeworkversion$"]);
        }

        /// <summary>
        /// The MVC versions a new project of that framework can target: MVC 5 from .NET 4.5 on, MVC 4 and MVC 3 from .NET 4.0 on
        /// when their runtimes are registered, newest first.
        /// </summary>
        protected List<Telerik.VSX.Web.Helpers.TargetMvcVersion> GetMvcChoices(Version targetFramework)
        {
            var choices = new List<Telerik.VSX.Web.Helpers.TargetMvcVersion>();
            if (targetFramework >= new Version(4, 5))
            {
                choices.Add(Telerik.VSX.Web.Helpers.TargetMvcVersion.Mvc5);
            }

            if (targetFramework >= new Version(4, 0) && !string.IsNullOrEmpty(Telerik.VSX.Web.Helpers.Registry.GetAspNetMVC4RuntimeFolder()))
            {
                choices.Add(Telerik.VSX.Web.Helpers.TargetMvcVersion.Mvc4);
            }

            if (targetFramework >= new Version(4, 0) && !string.IsNullOrEmpty(Telerik.VSX.Web.Helpers.Registry.GetAspNetMVC3RuntimeFolder()))
            {
                choices.Add(Telerik.VSX.Web.Helpers.TargetMvcVersion.Mvc3);
            }

            return choices;
        }
    }

    /// <summary>Base of the template wizards whose templates install NuGet packages.</summary>
    public abstract class NuGetTemplateWizardBase : WizardBase
    {
    }
}
