/*
 * Builds the option sets that start the four project wizards: new project, conversion,
 * configuration and solution upgrade. Each public method loads the scenario from its own folder in
 * the configuration and creates the wizard form with its own title and image. It also fills the
 * property dictionary that the wizard gets before its first page. The context given to the
 * constructor is shared by all four methods, and its solution is what the project searcher scans.
 * Upgrade and conversion both let the distribution helper add its solution-distribution entries to
 * their dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using Telerik.VSX;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.UI;
using Telerik.VSX.Helpers;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.WindowsPhone.VSX.Helpers;

namespace Telerik.WindowsPhone.VSX.ProjectConfigurators
{
    class ProjectConfigurationTypeSelector : ProjectConfigurationTypeSelectorBase
    {
        private readonly WPWizardContext context;
        /// <summary>
        /// Scans the host's solution for projects by target framework; in this class only the
        /// upgrade data uses it.
        /// </summary>
        private readonly ProjectSearcher projectSearcher;
        /// <summary>
        /// One helper instance serves both the upgrade and the conversion data.
        /// </summary>
        private readonly AddDistributionToSolutionHelper addDistributionToSolutionHelper;

        public ProjectConfigurationTypeSelector(WPWizardContext context)
        {
            this.context = context;
            this.projectSearcher = new ProjectSearcher(context.DTE.Solution);
            this.addDistributionToSolutionHelper = new AddDistributionToSolutionHelper(); 
        }

        /// <summary>
        /// supportedWPVersions must hold at least one version, because the default target is read
        /// from it by index and the fallback index is 0. The host's version string goes into the
        /// dictionary as DteVersion.
        /// </summary>
        public ProjectConfigurationType NewProject(IList<Version> supportedWPVersions)
        {
            var template = GetScenario(context.Configuration.ProjectManagementFolders.NewProject);
            return new ProjectConfigurationType
            {
                Scenario = template,
                WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.NewProject, ProjectResources.WizardFormBackground),
                PreWizardData = GetNewProjectPreWizardData(template, supportedWPVersions, context.DTE.Version),
                WizardContext = context
            };
        }

        public ProjectConfigurationType ProjectConversion()
        {
            var template = GetScenario(context.Configuration.ProjectManagementFolders.Convert);
            return new ProjectConfigurationType
            {
                Scenario = template,
                WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.ConvertProject, ProjectResources.WizardFormBackground),
                PreWizardData = GetConvertWizardPreWizardData(),
                WizardContext = context
            };
        }

        /// <summary>
        /// Configure takes its pre-wizard data from the context's current project rather than from
        /// a scan of the solution.
        /// </summary>
        public ProjectConfigurationType ProjectConfiguration()
        {
            var template = GetScenario(context.Configuration.ProjectManagementFolders.Configure);
            return new ProjectConfigurationType
            {
                Scenario = template,
                WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.ConfigureProject, ProjectResources.WizardFormBackground),
                PreWizardData = GetConfigureProjectPreWizardData(),
                WizardContext = context
            };
        }

        /// <summary>
        /// Upgrade is the only option with the "Solution Upgrade Wizard" title, and its data is
        /// gathered across all projects in the solution.
        /// </summary>
        public ProjectConfigurationType ProjectUpgrade()
        {
            var template = GetScenario(context.Configuration.ProjectManagementFolders.Upgrade);
            return new ProjectConfigurationType
            {
                Scenario = template,
                WizardForm = WizardForm.Create("Solution Upgrade Wizard", ProjectResources.UpgradeProject, ProjectResources.WizardFormBackground),
                PreWizardData = GetUpgradeWizardPreWizardData(),
                WizardContext = context
            };
        }

        /// <summary>
        /// Records which of the three framework groups the solution contains and whether the
        /// validation page is needed. Every flag is stored as the string "True" or "False" from
        /// bool.ToString().
        /// </summary>
        private WizardFramework.IPropertyDataDictionary GetUpgradeWizardPreWizardData()
        {
            var result = new WizardFramework.PropertyDataDictionary();

            bool doProjectsWithWP7TargetFrameworkExist = this.projectSearcher.CheckIfProjectsExist(TargetFrameworkConstants.SilverlightForWindowsPhone70);
            result["ShouldShowWP7Page"] = WizardFramework.PropertyData.Create(doProjectsWithWP7TargetFrameworkExist.ToString());

            bool doProjectsWithWP71TargetFrameworkExist = this.projectSearcher.CheckIfProjectsExist(TargetFrameworkConstants.SilverlightForWindowsPhone71);
            result["ShouldShowWP71Page"] = WizardFramework.PropertyData.Create(doProjectsWithWP71TargetFrameworkExist.ToString());

            bool doProjectsWithWP8TargetFrameworkExist = this.projectSearcher.CheckIfProjectsExist(TargetFrameworkConstants.SilverlightForWindowsPhone80);
            result["ShouldShowWP8Page"] = WizardFramework.PropertyData.Create(doProjectsWithWP8TargetFrameworkExist.ToString());

            // Each "only" flag is true when exactly its own group has projects and the other two
            // have none.
            var isWP7OnlySolution = doProjectsWithWP7TargetFrameworkExist && !doProjectsWithWP71TargetFrameworkExist && !doProjectsWithWP8TargetFrameworkExist;
            var isWP71OnlySolution = !doProjectsWithWP7TargetFrameworkExist && doProjectsWithWP71TargetFrameworkExist && !doProjectsWithWP8TargetFrameworkExist;
            var isWP8OnlySolution = !doProjectsWithWP7TargetFrameworkExist && !doProjectsWithWP71TargetFrameworkExist && doProjectsWithWP8TargetFrameworkExist;

            // Example: a solution with both WP7 and WP8 projects matches none of the only-flags,
            // so UseValidationPage is "True", while a WP8-only solution gives "False". A solution
            // with none of the three frameworks also leaves every flag false and so gets "True".
            bool shouldSkipValidationStep = isWP7OnlySolution || isWP71OnlySolution || isWP8OnlySolution;

            result["UseValidationPage"] = WizardFramework.PropertyData.Create((!shouldSkipValidationStep).ToString());

            // The same constants used for the three searches are passed as values, so the
            // dictionary names exactly the frameworks that the Should-show flags were computed
            // from.
            result["WindowsPhone7TargetFramework"] = WizardFramework.PropertyData.Create(TargetFrameworkConstants.SilverlightForWindowsPhone70);
            result["WindowsPhone71TargetFramework"] = WizardFramework.PropertyData.Create(TargetFrameworkConstants.SilverlightForWindowsPhone71);
            result["WindowsPhone8TargetFramework"] = WizardFramework.PropertyData.Create(TargetFrameworkConstants.SilverlightForWindowsPhone80);

            // Convert passes the same length limit and reason key, so both wizards fill the distribution
            // keys the same way.
            this.addDistributionToSolutionHelper.CheckSolutionDistribution(result, this.context.GetSolutionDirectory(), ConfigurationConstants.MaxAllowedSolutionDirectoryLength, "SuppressSolutionDistributionReason");

            return result;
        }

        /// <summary>
        /// Builds a redirection helper on the context's project and stores its main assembly load
        /// string and its redirection flag.
        /// </summary>
        private WizardFramework.IPropertyDataDictionary GetConfigureProjectPreWizardData()
        {
            var result = new WizardFramework.PropertyDataDictionary();

            var distributionRedirectionHelper = new DistributionRedirectionHelper(this.context.Project);
            string mainAssemblyLoadInfo = distributionRedirectionHelper.GetMainAssemblyLoadInfo();

            result["MainAssemblyLoadInformation"] = WizardFramework.PropertyData.Create(mainAssemblyLoadInfo);
            // The value stored under ShouldAddDistributionToSolution is the helper's
            // IsDistributionRedirected flag, not the result of a solution scan.
            result["ShouldAddDistributionToSolution"] = WizardFramework.PropertyData.Create(distributionRedirectionHelper.IsDistributionRedirected);

            return result;
        }

        /// <summary>
        /// TemplateFolder is the base folder of the scenario that NewProject just loaded, so
        /// templates are read from the place the scenario was found.
        /// </summary>
        private WizardFramework.IPropertyDataDictionary GetNewProjectPreWizardData(WizardFramework.ScenarioDriven.IScenarioDef template, IList<Version> supportedWPVersions, string dteVersion)
        {
            var result = new WizardFramework.PropertyDataDictionary();
            result["TemplateFolder"] = WizardFramework.PropertyData.Create(template.BaseFolderPath);

            int defaultWPVersionIndex = this.GetDefaultWPVersionIndex(supportedWPVersions);
            // TargetWPVersion holds the chosen default as a string, while SupportedWPVersions
            // holds the list object itself.
            result["TargetWPVersion"] = WizardFramework.PropertyData.Create(supportedWPVersions[defaultWPVersionIndex].ToString());
            result["SupportedWPVersions"] = WizardFramework.PropertyData.Create(supportedWPVersions);

            result.Add("DteVersion", WizardFramework.PropertyData.Create(dteVersion));

            return result;
        }

        /// <summary>
        /// Walks from the last version down and asks each version's filter whether any installed
        /// distribution matches it; the first version that matches is chosen. Example: with [7.1,
        /// 8.0] and only 7.1 distributions installed, index 1 filters to zero, the index drops to
        /// 0, 7.1 matches, and 0 is returned.
        /// </summary>
        private int GetDefaultWPVersionIndex(IEnumerable<Version> supportedWPVersions)
        {
            var distributionSearcher = new AssemblyDiscovery.WPDistributionSearcher();
            // All installed distributions are fetched once, and the same set is filtered for each
            // version.
            var allDistributions = distributionSearcher.GetDistributions();

            // Get the latest version for which there is at least one distribution installed.
            // The order of the supported targets is expected to be by from lowest to highest.
            int latestVersionIndex = supportedWPVersions.Count() - 1;
            while (latestVersionIndex >= 0)
            {
                var distributionFilter = new AssemblyDiscovery.WPAssemblyWrapFilter(supportedWPVersions.ElementAt(latestVersionIndex));
                var filteredDistributions = distributionFilter.GetFilteredDistributions(allDistributions);
                if (filteredDistributions.Count != 0)
                    break;

                latestVersionIndex--;
            }

            // If no version has a matching distribution, the index ends at -1 and is raised to 0,
            // which is the first version in the list.
            if (latestVersionIndex < 0)
                latestVersionIndex = 0;

            return latestVersionIndex;
        }

        /// <summary>
        /// Conversion needs only the distribution entries; it runs no framework scan.
        /// </summary>
        private WizardFramework.IPropertyDataDictionary GetConvertWizardPreWizardData()
        {
            var result = new WizardFramework.PropertyDataDictionary();

            this.addDistributionToSolutionHelper.CheckSolutionDistribution(result, this.context.GetSolutionDirectory(), ConfigurationConstants.MaxAllowedSolutionDirectoryLength, "SuppressSolutionDistributionReason");

            return result;
        }
    }
}
