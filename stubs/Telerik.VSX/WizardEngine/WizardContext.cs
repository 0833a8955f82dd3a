// Stand-in for the extension framework's wizard context and configuration (Telerik.VSX, Telerik.VSX.WizardEngine,
// Telerik.VSX.WizardFramework, Telerik.VSX.UserSettings, Telerik.VSX.Helpers.ProductInfo).
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Telerik.VSX.DistributionListing.Serialization;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine.Helpers;

namespace Telerik.VSX.UserSettings
{
    [AttributeUsage(AttributeTargets.Property)]
    public class UserSettingInfoAttribute : Attribute
    {
        public UserSettingInfoAttribute(string settingId, string text, string groupName, bool defaultValue)
        {
            this.SettingId = settingId;
        }

        public string SettingId { get; private set; }

        public int SortOrder { get; set; }

        public string SubGroupName { get; set; }
    }

    /// <summary>User settings kept in the host's settings store; the stand-in store lives as long as the process.</summary>
    public abstract class GeneralUserSettings
    {
        private static readonly Dictionary<string, object> Store = new Dictionary<string, object>();

        public abstract string LastSelectedMiscAssembly { get; set; }

        public abstract int PerProductUpdateCheckInterval { get; set; }

        public abstract bool ShouldCheckForOnlineUpdates { get; set; }

        public abstract bool ShouldUseInternalBuilds { get; set; }

        public T GetValue<T>(string settingId, T defaultValue)
        {
            lock (Store)
            {
                object value;
                return Store.TryGetValue(settingId, out value) ? (T)value : defaultValue;
            }
        }

        public void SetValue<T>(string settingId, T value)
        {
            lock (Store)
            {
                Store[settingId] = value;
            }
        }
    }
}

namespace Telerik.VSX.Helpers
{
    public interface IProductVersionInfo
    {
        string ProductCode { get; }
    }

    public class ProductInfo : IProductVersionInfo
    {
        public ProductInfo(string productName, string productCode, System.Drawing.Image icon)
        {
            this.ProductCode = productCode;
        }

        public string ProductCode { get; private set; }

        public virtual string SolutionDirectory
        {
            get { return this.ProductCode; }
        }
    }
}

namespace Telerik.VSX
{
    using Telerik.VSX.UserSettings;

    /// <summary>The scenario folders, below ProjectManagement beside the product's assembly.</summary>
    public class ProjectManagementFolders
    {
        public ProjectManagementFolders(string baseFolder)
        {
            this.Convert = Path.Combine(baseFolder, "Convert");
            this.Configure = Path.Combine(baseFolder, "Configure");
            this.Upgrade = Path.Combine(baseFolder, "Upgrade");
            this.NewProject = Path.Combine(baseFolder, "NewProject");
            this.CommonProjectTemplateFilesPath = Path.Combine(baseFolder, "Common");
        }

        public string Convert { get; private set; }

        public string Configure { get; private set; }

        public string Upgrade { get; private set; }

        public string NewProject { get; private set; }

        public string CommonProjectTemplateFilesPath { get; private set; }
    }

    public abstract class ConfigurationBase
    {
        private GeneralUserSettings userSettings;

        public GeneralUserSettings UserSettings
        {
            get { return this.userSettings ?? (this.userSettings = this.CreateUserSettings()); }
        }

        public string LastSelectedMiscAssembly
        {
            get { return this.UserSettings.LastSelectedMiscAssembly; }
        }

        public ProjectManagementFolders ProjectManagementFolders
        {
            get
            {
                // The code base, not the location: a test runner may run a shadow copy of the assembly.
                string assemblyFile = new Uri(this.GetType().Assembly.CodeBase).LocalPath;
                return new ProjectManagementFolders(Path.Combine(Path.GetDirectoryName(assemblyFile), "ProjectManagement"));
            }
        }

        protected abstract GeneralUserSettings CreateUserSettings();
    }
}

namespace Telerik.VSX.WizardEngine.Helpers
{
    public interface IAdvancedWizardContext
    {
        IProjectWrap Project { get; }
    }
}

namespace Telerik.VSX.WizardEngine
{
    /// <summary>What a wizard run works on: the project, the host's services, its log and the product's configuration.</summary>
    public abstract class WizardContext : IAdvancedWizardContext
    {
        private readonly Version targetFramework;
        private ConfigurationBase configuration;
        private ILogService logService;

        protected WizardContext(IProjectWrap project, IServiceProvider serviceProvider, Version targetFramework)
        {
            this.Project = project;
            this.ServiceProvider = serviceProvider;
            this.targetFramework = targetFramework;
        }

        public IProjectWrap Project { get; internal set; }

        public IServiceProvider ServiceProvider { get; private set; }

        public DTE2 DTE
        {
            get { return (DTE2)this.ServiceProvider.GetService(typeof(DTE)); }
        }

        public ILogService LogService
        {
            get { return this.logService ?? (this.logService = new LogService((DTE)this.DTE)); }
        }

        public ConfigurationBase Configuration
        {
            get { return this.configuration ?? (this.configuration = this.CreateConfiguration()); }
        }

        /// <summary>The folder of the open solution, or null when the solution is not saved.</summary>
        public string GetSolutionDirectory()
        {
            string solution = this.DTE.Solution.FullName;
            return string.IsNullOrEmpty(solution) ? null : Path.GetDirectoryName(Telerik.VSX.Internal.PathHelper.Normalize(solution));
        }

        public Version GetTargetFramework()
        {
            return this.targetFramework;
        }

        protected abstract ConfigurationBase CreateConfiguration();
    }
}

namespace Telerik.VSX.WizardFramework
{
    using Telerik.VSX.IO;
    using Telerik.VSX.WizardEngine;
    using Telerik.WizardFramework;

    /// <summary>A wizard context that knows its product and the product's release listing.</summary>
    public abstract class WizardContextUIComponentsBase : WizardContext
    {
        private DistributionInfo distributionInfo;

        protected WizardContextUIComponentsBase(IProjectWrap project, IServiceProvider serviceProvider)
            : base(project, serviceProvider, null)
        {
        }

        protected WizardContextUIComponentsBase(IProjectWrap project, IServiceProvider serviceProvider, Version targetFramework)
            : base(project, serviceProvider, targetFramework)
        {
        }

        public ProductInfo ProductInfo
        {
            get { return this.GetProductInfo(); }
        }

        public DistributionInfo DistributionInfo
        {
            get { return this.distributionInfo ?? (this.distributionInfo = new DistributionInfo(InstallationRegistrySearcher.GetInstallFolders(this.ProductInfo.ProductCode))); }
        }

        protected abstract ProductInfo GetProductInfo();
    }

    /// <summary>Holds when one of the project lists named by ProjectListArgumentKeys has a project selected.</summary>
    public abstract class ProjectSelectedCondition
    {
        protected abstract List<string> ProjectListArgumentKeys { get; }

        public bool Check(IPropertyDataDictionary allPropertyValues)
        {
            foreach (string key in this.ProjectListArgumentKeys)
            {
                PropertyData list;
                if (allPropertyValues.TryGetValue(key, out list) && list.Value is System.Collections.ICollection && ((System.Collections.ICollection)list.Value).Count > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
