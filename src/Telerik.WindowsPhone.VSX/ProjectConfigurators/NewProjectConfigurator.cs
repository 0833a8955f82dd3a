/*
 * Configures a newly created phone project through the shared discontinuous configuration flow. It
 * wraps EnvDTE projects via the shared factory. It builds a configurator whose configuration type
 * is chosen for a new project from the supported phone versions. The control resolver is filled in
 * the constructor, so later steps of this object run with it populated.
 */
namespace Telerik.WindowsPhone.VSX.ProjectConfigurators
{
    using System;
    using System.Collections.Generic;
    using Telerik.VSX.ProjectConfiguration;
    using Telerik.WindowsPhone.VSX.Helpers;

    internal class NewProjectConfigurator : DiscontinuousProjectConfiguration
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Version targetFramework;
        private readonly IList<Version> supportedWPVersions;

        public NewProjectConfigurator(IServiceProvider serviceProvider, Version targetFramework, IList<Version> supportedWPVersions)
        {
            this.serviceProvider = serviceProvider;
            this.targetFramework = targetFramework;
            this.supportedWPVersions = supportedWPVersions;
            WPControlResolverPopulator.PopulateControlResolver();
        }

        public Version GetTargetWPVersion()
        {
            // Reads the TargetWPVersion property as text such as "8.0". A value that is not a
            // string fails the cast. A null value, or text that Version cannot parse, throws in
            // the Version constructor.
            return new Version((string)this.GetPropertyData("TargetWPVersion").Value);
        }

        protected override Telerik.VSX.Internal.ProjectManagement.IProjectWrap GetProjectWrap(EnvDTE.Project project)
        {
            return ProjectWrapFactory.Instance.GetForProject(project);
        }

        protected override ProjectConfigurator GetProjectConfigurator()
        {
            // No project wrap is given to the context, so null is passed. The stored service
            // provider and target framework go with it.
            WPWizardContext wizardContext = new WPWizardContext(null, this.serviceProvider, this.targetFramework);
            ProjectConfigurationTypeSelector configurationTypeSelector = new ProjectConfigurationTypeSelector(wizardContext);
            ProjectConfigurationType configurationType = configurationTypeSelector.NewProject(this.supportedWPVersions);
            return new ProjectConfigurator(configurationType);
        }
    }
}
