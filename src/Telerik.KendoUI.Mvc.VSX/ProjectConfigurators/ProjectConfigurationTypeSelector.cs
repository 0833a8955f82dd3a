/*
 * Builds the settings package for each project wizard: configure, convert, upgrade, and two forms
 * of new project. Each public method uses the inherited GetScenario to look up a scenario by a
 * folder from the context's configuration. It wraps that scenario with a titled wizard form and a
 * pre-wizard property dictionary. The dictionary is filled by a private Get…PreWizardData method
 * from the current project, the whole solution, or fixed defaults. All methods share one wizard
 * context, one project searcher bound to the solution at construction, and one
 * solution-distribution helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.VSX.DistributionListing.Serialization;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.TextTemplating;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.UI;
using Telerik.VSX.Web.Helpers;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;
using Telerik.KendoUI.Mvc.VSX.Compatibility;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing;
using Telerik.KendoUI.Mvc.VSX.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.ProjectConfigurators
{
    /// <summary>
    /// Each call to a public method builds a new scenario, form and dictionary. Nothing is cached
    /// between calls except the two helper objects held in fields.
    /// </summary>
    internal class ProjectConfigurationTypeSelector : ProjectConfigurationTypeSelectorBase
    {
        /// <summary>
        /// Source of the DTE, the project, the configuration folders and the target MVC version.
        /// The same instance is also handed to every wizard as its WizardContext.
        /// </summary>
        private readonly KendoUIMvcWizardContext context;
        /// <summary>
        /// Created once from the DTE solution and used only by ShouldShowTargetMvcPage, once for
        /// each MVC version checked.
        /// </summary>
        private readonly ProjectSearcher projectSearcher;
        /// <summary>
        /// Shared by the upgrade and convert data builders, which both call
        /// CheckSolutionDistribution on it.
        /// </summary>
        private readonly AddDistributionToSolutionHelper addDistributionToSolutionHelper;

        public ProjectConfigurationTypeSelector(KendoUIMvcWizardContext context)
        {
            this.context = context;
            // context.DTE is read here, so the context must already have its DTE when the selector
            // is built.
            projectSearcher = new ProjectSearcher(context.DTE.Solution);
            addDistributionToSolutionHelper = new AddDistributionToSolutionHelper();
        }

        /// <summary>
        /// Scenario and pre-wizard data come from the same scenario object, so TemplateFolder
        /// always points at the chosen scenario's base folder.
        /// </summary>
        public ProjectConfigurationType ProjectConfiguration()
        {
            IScenarioDef scenario = this.GetScenario(context.Configuration.ProjectManagementFolders.Configure);

            // WizardContext is the selector's own context, so the wizard works on the same project
            // the pre-wizard data was read from.
            return new ProjectConfigurationType()
                   {
                       Scenario = scenario,
                       WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.ConfigureProject,
                                                      ProjectResources.WizardFormBackground),
                       PreWizardData = GetConfigureProjectPreWizardData(scenario),
                       WizardContext = context,

                   };

        }
        
        /// <summary>
        /// Same shape as ProjectConfiguration, but uses the Convert scenario folder, the conversion
        /// image and the conversion data set.
        /// </summary>
        public ProjectConfigurationType ProjectConversion()
        {
            IScenarioDef scenario = this.GetScenario(context.Configuration.ProjectManagementFolders.Convert);

            return new ProjectConfigurationType()
                   {
                       Scenario = scenario,
                       WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.ConvertProject, 
                       ProjectResources.WizardFormBackground),
                       PreWizardData = GetConvertProjectPreWizardData(scenario),
                       WizardContext = context,

                   };

        }

        public ProjectConfigurationType ProjectUpgrade()
        {
            // Passing null means no extra entries are added beyond the upgrade data itself.
            return ProjectUpgrade(null);
        }

        /// <summary>
        /// Unlike the other wizards, this one uses the Upgrade folder and the "Solution Upgrade
        /// Wizard" title, and lets the caller add pre-wizard entries.
        /// </summary>
        public ProjectConfigurationType ProjectUpgrade(IPropertyDataDictionary additionalPreWizardData)
        {
            IScenarioDef scenario = this.GetScenario(context.Configuration.ProjectManagementFolders.Upgrade);

            var wizardData = GetProjectUpgradePreWizardData(scenario);

            // Merges the caller's extra data into the upgrade data; the parameterless overload
            // passes null here.
            Dispatcher.MergePropertyData(wizardData, additionalPreWizardData);

            return new ProjectConfigurationType()
                   {
                       Scenario = scenario,
                       WizardForm = WizardForm.Create("Solution Upgrade Wizard", ProjectResources.UpgradeProject, 
                       ProjectResources.WizardFormBackground),
                       PreWizardData = wizardData,
                       WizardContext = context,

                   };

        }

        /// <summary>
        /// Full new-project wizard: the caller supplies only the list of MVC versions the user may
        /// choose from.
        /// </summary>
        public ProjectConfigurationType NewProject(IList<TargetMvcVersion> supportedMvcVersions)
        {
            IScenarioDef scenario = this.GetScenario(context.Configuration.ProjectManagementFolders.NewProject);

            return new ProjectConfigurationType()
                   {
                       Scenario = scenario,
                       WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.NewProject,
                                                      ProjectResources.WizardFormBackground),
                       PreWizardData = GetNewProjectPreWizardData(scenario, supportedMvcVersions),
                       WizardContext = context,

                   };

        }

        /// <summary>
        /// Simplified new-project wizard: version and view engine are fixed by the caller, so the
        /// data builder marks the simplified flow.
        /// </summary>
        public ProjectConfigurationType NewProject(TargetMvcVersion targetMvcVersion, ViewEngine viewEngine)
        {
            IScenarioDef scenario = this.GetScenario(context.Configuration.ProjectManagementFolders.NewProject);

            return new ProjectConfigurationType()
                   {
                       Scenario = scenario,
                       WizardForm = WizardForm.Create("Project Configuration Wizard", ProjectResources.NewProject,
                                                      ProjectResources.WizardFormBackground),
                       PreWizardData = GetNewProjectPreWizardData(scenario, targetMvcVersion, viewEngine),
                       WizardContext = context,

                   };

        }

        /// <summary>
        /// Reads the existing project to seed the configure wizard. The MVC version is read first
        /// because the redirection helper needs it. The load information must exist before
        /// CopyGlobalResources is computed.
        /// </summary>
        private IPropertyDataDictionary GetConfigureProjectPreWizardData(IScenarioDef template)
        {
            IPropertyDataDictionary predata = new PropertyDataDictionary();
            // Read once and used for both the redirection helper and TargetMVCVersion, so the two
            // always agree.
            TargetMvcVersion mvcVersion = context.GetTargetMvcVersion();

            var distributionRedirectionHelper = new DistributionRedirectionHelper(context.Project, mvcVersion);
            // Later passed to Assembly.LoadFrom, so this value is used as a file path.
            string mainAssemblyLoadInfo = distributionRedirectionHelper.GetMainAssemblyLoadInfo();

            // Supplies master page detection, skin, CDN and right-to-left settings for the current
            // project.
            var projectSettingsReader = new ProjectSettingsReader(context.Project);

            predata["MainAssemblyLoadInformation"] = PropertyData.Create(mainAssemblyLoadInfo);
            predata["TemplateFolder"] = PropertyData.Create(template.BaseFolderPath);
            
            predata["MasterPageCreated"] = PropertyData.Create(projectSettingsReader.MasterPageDetected);
            // With no skin found in the project settings, the wizard falls back to "default";
            // PreviousSkin keeps the raw value, which may be null.
            predata["DefaultSkinName"] = PropertyData.Create(projectSettingsReader.MasterPageSettings.Skin == null ? "default" : projectSettingsReader.MasterPageSettings.Skin.Name);
            // Stores the skin object itself, not its name, unlike DefaultSkinName.
            predata["PreviousSkin"] = PropertyData.Create(projectSettingsReader.MasterPageSettings.Skin);
            predata["UseCdnSupport"] = PropertyData.Create(projectSettingsReader.UseCdnSupport);
            predata["RenderRtl"] = PropertyData.Create(projectSettingsReader.MasterPageSettings.RenderRtl);
            // The main assembly version decides which cultures folder to look for, so the load
            // information must be computed first.
            predata["CopyGlobalResources"] = PropertyData.Create(CheckForGlobalResourcesFolder(mainAssemblyLoadInfo));
            // Stored as the enum name, for example TargetMvcVersion.Mvc4 becomes "Mvc4".
            predata["TargetMVCVersion"] = PropertyData.Create(mvcVersion.ToString());
            // When the distribution is redirected, the wizard is told to add the distribution to
            // the solution.
            predata["ShouldAddDistributionToSolution"] = PropertyData.Create(distributionRedirectionHelper.IsDistributionRedirected);
            return predata;
        }

        /// <summary>
        /// Upgrade data depends on the whole solution and the installed distributions, not on one
        /// project's settings. It holds three page flags, the validation choice, the three version
        /// values and the distribution entries.
        /// </summary>
        private IPropertyDataDictionary GetProjectUpgradePreWizardData(IScenarioDef template)
        {
            IPropertyDataDictionary predata = new PropertyDataDictionary();
            predata["TemplateFolder"] = PropertyData.Create(template.BaseFolderPath);

            // The DTE version string is passed through unchanged.
            predata["DteVersion"] = PropertyData.Create(context.DTE.Version);

            // Each flag is stored as a string ("True"/"False") rather than a bool, so these keys
            // must be read as strings.
            bool shouldShowMvc3TargetPage = this.ShouldShowTargetMvcPage(TargetMvcVersion.Mvc3);
            predata["ShouldShowMvc3Page"] = PropertyData.Create(shouldShowMvc3TargetPage.ToString());

            bool shouldShowMvc4TargetPage = this.ShouldShowTargetMvcPage(TargetMvcVersion.Mvc4);
            predata["ShouldShowMvc4Page"] = PropertyData.Create(shouldShowMvc4TargetPage.ToString());

            bool shouldShowMvc5TargetPage = this.ShouldShowTargetMvcPage(TargetMvcVersion.Mvc5);
            predata["ShouldShowMvc5Page"] = PropertyData.Create(shouldShowMvc5TargetPage.ToString());
            
            // The validation page is skipped only when exactly one MVC target page is shown. For
            // example, Mvc4 alone gives false; Mvc3 with Mvc4, all three, or none gives true.
            bool useValidationPage = !(!shouldShowMvc3TargetPage && shouldShowMvc4TargetPage && !shouldShowMvc5TargetPage ||
                shouldShowMvc3TargetPage && !shouldShowMvc4TargetPage && !shouldShowMvc5TargetPage ||
                !shouldShowMvc3TargetPage && !shouldShowMvc4TargetPage && shouldShowMvc5TargetPage
                );

            predata["UseValidationPage"] = PropertyData.Create(useValidationPage.ToString());

            // These three are stored as enum values, while TargetMVCVersion elsewhere is stored as
            // a string.
            predata["Mvc3TargetVersion"] = PropertyData.Create(TargetMvcVersion.Mvc3);
            predata["Mvc4TargetVersion"] = PropertyData.Create(TargetMvcVersion.Mvc4);
            predata["Mvc5TargetVersion"] = PropertyData.Create(TargetMvcVersion.Mvc5);

            // Set by the upgrade, convert and both new-project builders; the configure builder
            // does not set it.
            predata["WebConfigTemplateFolder"] = PropertyData.Create(context.Configuration.ProjectManagementFolders.CommonProjectTemplateFilesPath);
            
            // Adds the solution-distribution entries to predata, with the longest solution directory
            // allowed and the suppress-reason key as its inputs.
            addDistributionToSolutionHelper.CheckSolutionDistribution(predata, context.GetSolutionDirectory(), ConfigurationConstants.MaxAllowedSolutionDirectoryLength, "SuppressSolutionDistributionReason");

            return predata;
        }

        /// <summary>
        /// Like the configure data, but without the main assembly load information, global
        /// resources check or redirection flag. It adds the compatibility-stylesheet flag, the web
        /// config folder and the solution distribution entries.
        /// </summary>
        private IPropertyDataDictionary GetConvertProjectPreWizardData(IScenarioDef template)
        {
            IPropertyDataDictionary predata = new PropertyDataDictionary();
            var projectSettingsReader = new ProjectSettingsReader(context.Project);
            predata["TemplateFolder"] = PropertyData.Create(template.BaseFolderPath);
            predata["MasterPageCreated"] = PropertyData.Create(projectSettingsReader.MasterPageDetected);
            predata["UseCdnSupport"] = PropertyData.Create(projectSettingsReader.UseCdnSupport);
            predata["RenderRtl"] = PropertyData.Create(projectSettingsReader.MasterPageSettings.RenderRtl);
            predata["WebConfigTemplateFolder"] = PropertyData.Create(context.Configuration.ProjectManagementFolders.CommonProjectTemplateFilesPath);
            predata["DefaultSkinName"] = PropertyData.Create(projectSettingsReader.MasterPageSettings.Skin == null ? "default" : projectSettingsReader.MasterPageSettings.Skin.Name);
            predata["PreviousSkin"] = PropertyData.Create(projectSettingsReader.MasterPageSettings.Skin);
            // Stored as "True" or "False", while MasterPageCreated and UseCdnSupport hold bool
            // values.
            predata["ShouldAddCompatibilityCss"] = PropertyData.Create(CheckShouldAddCompatibilityCss().ToString());
            // Read directly from the context here; no redirection helper is created for
            // conversion.
            predata["TargetMVCVersion"] = PropertyData.Create(context.GetTargetMvcVersion().ToString());
            
            addDistributionToSolutionHelper.CheckSolutionDistribution(predata, context.GetSolutionDirectory(), ConfigurationConstants.MaxAllowedSolutionDirectoryLength, "SuppressSolutionDistributionReason");

            return predata;
        }

        /// <summary>
        /// No project exists yet, so settings are fixed defaults: master page on, CDN and
        /// right-to-left off, Razor views and the "default" skin.
        /// </summary>
        private IPropertyDataDictionary GetNewProjectPreWizardData(IScenarioDef template, IList<TargetMvcVersion> supportedMvcVersions)
        {
            IPropertyDataDictionary predata = new PropertyDataDictionary();
            predata["TemplateFolder"] = PropertyData.Create(template.BaseFolderPath);
            predata["DteVersion"] = PropertyData.Create(context.DTE.Version);
            
            predata["MasterPageCreated"] = PropertyData.Create(true);
            predata["UseCdnSupport"] = PropertyData.Create(false);
            predata["RenderRtl"] = PropertyData.Create(false);
            predata["WebConfigTemplateFolder"] = PropertyData.Create(context.Configuration.ProjectManagementFolders.CommonProjectTemplateFilesPath);
            predata["SelectedViewEngine"] = PropertyData.Create(ViewEngine.Razor.ToString());
            // Unspecified leaves the MVC version for the user to pick from SupportedMvcVersions in
            // the full wizard.
            predata["TargetMVCVersion"] = PropertyData.Create(TargetMvcVersion.Unspecified.ToString());
            // The caller's list is stored as given and offered to the user when the version is
            // Unspecified.
            predata["SupportedMvcVersions"] = PropertyData.Create(supportedMvcVersions);
            predata["DefaultSkinName"] = PropertyData.Create("default");
            // This overload drives the full wizard; the one taking an explicit version and view
            // engine sets this to true.
            predata["ShouldShowSimplifiedWizard"] = PropertyData.Create(false.ToString());

            // Data-access template entries depend on the DTE and the context's target framework.
            // They are built for each call.
            IPropertyDataDictionary openAccessWizardData = new OpenAccessProjectTemplates(context.DTE, context.GetTargetFramework()).GetOAPreWizardData();
            
            // Data-access template entries are copied last, so a key they share with the ones
            // above replaces the earlier value.
            foreach (var key in openAccessWizardData)
            {
                predata[key.Key] = openAccessWizardData[key.Key];
            }

            // Written after the merge, so an entry of the same name from the template data is
            // replaced by this fixed link.
            predata["OpenAccessLinkUrl"] = PropertyData.Create("http://www.orm-vendor.example/products/orm.aspx?utm_source=VSX&utm_medium=project-wizard&utm_campaign=kendo-mvc");
            return predata;
        }

        /// <summary>
        /// Differs from the list overload in three ways: version and view engine come from the
        /// arguments, no SupportedMvcVersions entry is made, and the simplified-wizard flag is
        /// true.
        /// </summary>
        private IPropertyDataDictionary GetNewProjectPreWizardData(IScenarioDef template, TargetMvcVersion mvcVersion, ViewEngine viewEngine)
        {
            IPropertyDataDictionary predata = new PropertyDataDictionary();
            predata["TemplateFolder"] = PropertyData.Create(template.BaseFolderPath);
            predata["DteVersion"] = PropertyData.Create(context.DTE.Version);

            predata["MasterPageCreated"] = PropertyData.Create(true);
            predata["UseCdnSupport"] = PropertyData.Create(false);
            predata["RenderRtl"] = PropertyData.Create(false);
            predata["WebConfigTemplateFolder"] = PropertyData.Create(context.Configuration.ProjectManagementFolders.CommonProjectTemplateFilesPath);
            // Stored as the enum name, for example ViewEngine.Razor becomes "Razor".
            predata["SelectedViewEngine"] = PropertyData.Create(viewEngine.ToString());
            predata["TargetMVCVersion"] = PropertyData.Create(mvcVersion.ToString());
            predata["DefaultSkinName"] = PropertyData.Create("default");
            // Version and view engine are already chosen by the caller, so the simplified wizard
            // is shown.
            predata["ShouldShowSimplifiedWizard"] = PropertyData.Create(true.ToString());

            IPropertyDataDictionary openAccessWizardData = new OpenAccessProjectTemplates(context.DTE, context.GetTargetFramework()).GetOAPreWizardData();

            // Same merge as in the other overload: template entries replace earlier keys, then the
            // link is set last.
            foreach (var key in openAccessWizardData)
            {
                predata[key.Key] = openAccessWizardData[key.Key];
            }

            predata["OpenAccessLinkUrl"] = PropertyData.Create("http://www.orm-vendor.example/products/orm.aspx?utm_source=VSX&utm_medium=project-wizard&utm_campaign=kendo-mvc");
            return predata;
        }

        /// <summary>
        /// Returns whether the project already holds the cultures folder that matches the version
        /// of the main assembly found by the redirection helper.
        /// </summary>
        private bool CheckForGlobalResourcesFolder(string mainAssemblyLoadInfo)
        {
            // Loads the assembly from the given path, so a missing or unloadable file throws here
            // rather than returning false.
            var mainAssembly = System.Reflection.Assembly.LoadFrom(mainAssemblyLoadInfo);
            var version = mainAssembly.GetName().Version;
            // Only major.minor.build are kept, so 2014.1.318.0 maps to the folder
            // Scripts\kendo\2014.1.318\cultures.
            var versionStr = new Version(version.Major, version.Minor, version.Build).ToString();
            // The backslash is literal in the format string, so the folder name is always
            // Windows-style.
            var kendoFolder = string.Format("kendo\\{0}", versionStr);
            // Yields a path relative to the project, such as Scripts\kendo\2014.1.318\cultures.
            var path = Path.Combine("Scripts", Path.Combine(kendoFolder, "cultures"));

            // A new file manager, with a log service from the project's DTE, is created for each
            // check.
            var fileManager = new ProjectFileManager(context.Project, new Telerik.VSX.WizardEngine.Helpers.LogService(context.Project.DteProject.DTE));
            
            // The result is the file manager's answer about that relative directory; no files are
            // read or copied here.
            return fileManager.ProjectDirectoryExists(path);
        }

        private bool CheckShouldAddCompatibilityCss()
        {
            // Only the convert data uses this flag; the detector scans the current project's
            // stylesheets.
            return new BrakingStyleSheetDetector(context.Project).CheckForCompatibilityIssues();
        }

        /// <summary>
        /// Called three times per upgrade, once each for Mvc3, Mvc4 and Mvc5. Each call builds its
        /// own distribution searcher and queries the shared project searcher.
        /// </summary>
        private bool ShouldShowTargetMvcPage(TargetMvcVersion targetMvcVersion)
        {
            // Searches distributions only for the given MVC version, so each version is checked on
            // its own.
            var kendoUIMvcDistributionSearcher = new KendoUIMvcDistributionSearcher(targetMvcVersion);
            // A target page is shown only when both a matching distribution is installed and a
            // solution project targets that MVC version.
            bool refAssemblyExists = kendoUIMvcDistributionSearcher.GetDistributions().Count > 0;
            // Uses the searcher built at construction, so this checks the solution that was open
            // when the selector was created.
            bool mvcAssemblyExists = projectSearcher.CheckIfProjectsExist(targetMvcVersion);
            return mvcAssemblyExists && refAssemblyExists;
        }
    }
}
