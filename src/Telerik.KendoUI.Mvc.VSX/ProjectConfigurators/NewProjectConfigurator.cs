/*
 * Configures new Kendo UI MVC projects from wizard data. The constructor stores the service
 * provider, target framework and supported MVC versions, and fills the control resolver. The
 * overrides build on those values: GetProjectWrap wraps the EnvDTE project through the shared
 * factory, and GetProjectConfigurator derives the configuration type from them.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.TextTemplating;
using Telerik.VSX.Web.Helpers;
using Telerik.WizardFramework;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.KendoUI.Mvc.VSX.ProjectConfigurators;

namespace Telerik.KendoUI.Mvc.VSX.ProjectConfigurators
{
    class NewProjectConfigurator : DiscontinuousProjectConfiguration
    {
        private readonly Version targetFramework;
        private readonly IServiceProvider serviceProvider;
        private readonly List<TargetMvcVersion> supportedMvcVersions;

        public NewProjectConfigurator(IServiceProvider serviceProvider, Version targetFramework, List<TargetMvcVersion> supportedMvcVersions)

        {
            this.serviceProvider = serviceProvider;
            this.targetFramework = targetFramework;
            this.supportedMvcVersions = supportedMvcVersions;
            KendoUIMvcControlResolverPopulator.PopulateControlResolver();
        }

        public TargetMvcVersion GetTargetMvcVersion()
        {
            // The wizard property value must be a string, or the cast throws.
            string targetMvcValue = (string)GetPropertyData("TargetMVCVersion").Value;
            // Parsing is by enum member name; an unknown or null name throws.
            return (TargetMvcVersion)Enum.Parse(typeof(TargetMvcVersion), targetMvcValue);
        }

        protected override IProjectWrap GetProjectWrap(Project project)
        {
            return Telerik.KendoUI.Mvc.VSX.Helpers.ProjectWrapFactory.Instance.GetForProject(project);
        }

        protected override ProjectConfigurator GetProjectConfigurator()
        {
            KendoUIMvcWizardContext configurationContext = new KendoUIMvcWizardContext(null, serviceProvider, targetFramework);
            ProjectConfigurationTypeSelector selector = new ProjectConfigurationTypeSelector(configurationContext);
           
            // The chosen new-project configuration type is limited to the MVC versions given at
            // construction.
            ProjectConfigurationType projectConfigurationType = selector.NewProject(supportedMvcVersions);
            return new ProjectConfigurator(projectConfigurationType);
        }
    }
}
