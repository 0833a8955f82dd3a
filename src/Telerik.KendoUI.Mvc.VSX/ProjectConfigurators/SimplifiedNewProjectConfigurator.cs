/*
 * Configures a newly created project for Kendo UI MVC from a fixed target framework, MVC version
 * and view engine. The constructor populates the control resolver right away. GetProjectWrap
 * returns wraps from the shared ProjectWrapFactory. GetProjectConfigurator builds a wizard context
 * from the service provider and framework, asks a type selector for the new-project configuration
 * matching the MVC version and view engine, and wraps it in a ProjectConfigurator.
 */
using System;
using EnvDTE;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.ProjectConfigurators
{
	public class SimplifiedNewProjectConfigurator : DiscontinuousProjectConfiguration
	{
		private readonly Version targetFramework;
		private readonly IServiceProvider serviceProvider;
		private readonly TargetMvcVersion mvcVersion;
		private readonly ViewEngine viewEngine;

		public SimplifiedNewProjectConfigurator(IServiceProvider serviceProvider, Version targetFramework, TargetMvcVersion mvcVersion, ViewEngine viewEngine)
		{
			this.serviceProvider = serviceProvider;
			this.targetFramework = targetFramework;
			this.mvcVersion = mvcVersion;
			this.viewEngine = viewEngine;

			Helpers.KendoUIMvcControlResolverPopulator.PopulateControlResolver();
		}

		protected override IProjectWrap GetProjectWrap(Project project)
		{
			return Helpers.ProjectWrapFactory.Instance.GetForProject(project);
		}

		protected override Telerik.VSX.ProjectConfiguration.ProjectConfigurator GetProjectConfigurator()
		{
			KendoUIMvcWizardContext wizardContext = new KendoUIMvcWizardContext(null, this.serviceProvider, this.targetFramework);
			ProjectConfigurationTypeSelector selector = new ProjectConfigurationTypeSelector(wizardContext);
			ProjectConfigurationType configurationType = selector.NewProject(this.mvcVersion, this.viewEngine);
			return new Telerik.VSX.ProjectConfiguration.ProjectConfigurator(configurationType);
		}
	}
}
