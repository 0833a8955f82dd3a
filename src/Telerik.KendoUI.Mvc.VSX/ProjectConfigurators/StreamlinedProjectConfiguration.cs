using System;

using EnvDTE;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.WizardEngine.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.ProjectConfigurators
{
    /// <summary>
    /// Launches the project conversion, configuration and upgrade wizards.
    /// </summary>
    internal class StreamlinedProjectConfiguration : Telerik.VSX.ProjectConfiguration.StreamlinedProjectConfiguration
    {

        /// <summary>
        /// Represents the Visual Studio service provider.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamlinedProjectConfiguration" /> class.
        /// </summary>
        /// <param name="serviceProvider">The Visual Studio service provider.</param>
        public StreamlinedProjectConfiguration(IServiceProvider serviceProvider)                
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Starts the conversion wizard.
        /// </summary>
        public new void StartConvertWizard()
        {
            // Conversion only checks the target MVC prerequisites; the base configuration checks
            // run just for the configure wizard.
            var options = this.GetProjectConfigurationTypeSelector().ProjectConversion();
            
            this.LaunchWizardAndCheckPrerequisites(options);
        }

        /// <summary>
        /// Starts the configuration wizard.
        /// </summary>
        public new void StartConfigureWizard()
        {
            var options = this.GetProjectConfigurationTypeSelector().ProjectConfiguration();

            // This cast throws InvalidCastException if the selector's context is not a
            // KendoUIMvcWizardContext; the context is always built as one in
            // GetProjectConfigurationTypeSelector.
            var context = (KendoUIMvcWizardContext)options.WizardContext;

            // The target version is read once, before launch, so the deferred prerequisite check
            // below uses the value captured here.
            var targetMvc = context.GetTargetMvcVersion();

            // The check lambda short-circuits: the MVC prerequisites are evaluated only when the
            // base configuration checks pass.
            this.LaunchWizard(
                options,
                this.PrepareWizard,
                () => base.CheckConfigurationWizardPrerequisites((IAdvancedWizardContext)options.WizardContext) && this.CheckPrerequisitesMet(targetMvc));
        }

        /// <summary>
        /// Starts the upgrade wizard.
        /// </summary>
        public new void StartUpgradeWizard()
        {
            var options = this.GetProjectConfigurationTypeSelector().ProjectUpgrade();

            // No prerequisite check is passed, so the upgrade wizard launches without the MVC
            // prerequisite test.
            this.LaunchWizard(options, this.PrepareWizard);
        }

        /// <summary>
        /// Populates the necessary properties before launching the wizard.
        /// </summary>
        /// <param name="options">The project configuration options.</param>
        public void PrepareWizard(ProjectConfigurationType options)
        {
            // The control resolver is populated before the log is reset, so each wizard run starts
            // from a fresh resolver and an empty log.
            KendoUIMvcControlResolverPopulator.PopulateControlResolver();
            options.WizardContext.LogService.Reset();
        }

        /// <summary>
        /// Checks whether the distribution required by the configuration wizard is installed.
        /// </summary>
        /// <param name="context">The provided context.</param>
        /// <returns>Indicates if the configuration can be launched.</returns>
        protected override bool CheckConfigurationWizardSupported(IAdvancedWizardContext context)
        {
            var mvcContext = context as KendoUIMvcWizardContext;
            if (mvcContext == null)
            {
                // The distribution lookup needs the target MVC version, which only this context
                // type provides.
                throw new ArgumentException("The input context cannot be casted to KendoUIMvcWizardContext which is supported for this method.");
            }

            // The installed distribution is looked up per project and target MVC version, so the
            // same machine can pass for one project and fail for another.
            var distributionRedirectionHelper = new DistributionRedirectionHelper(context.Project, mvcContext.GetTargetMvcVersion());
            return distributionRedirectionHelper.IsDistributionInstalled;
        }      

        public override IProjectWrap GetSelectedProjectWrap()
        {
            return ProjectWrapFactory.Instance.GetForFirstSelectedProject(this.serviceProvider);
        }

        /// <summary>
        /// Gets the type selector for the current project.
        /// </summary>
        /// <returns>The type selector for the current project.</returns>
        protected ProjectConfigurationTypeSelector GetProjectConfigurationTypeSelector()
        {
            // A new context is built on every wizard start from the first selected project, so
            // later selection changes are picked up.
            var projectWrap = ProjectWrapFactory.Instance.GetForFirstSelectedProject(this.serviceProvider);
            var wizardContext = new KendoUIMvcWizardContext(projectWrap, this.serviceProvider);

            return new ProjectConfigurationTypeSelector(wizardContext);
        }

        /// <summary>
        /// Launches the wizard and checks the prerequisites.
        /// </summary>
        /// <param name="options">The configuration options.</param>
        private void LaunchWizardAndCheckPrerequisites(ProjectConfigurationType options)
        {
            var context = (KendoUIMvcWizardContext)options.WizardContext;

            var targetMvc = context.GetTargetMvcVersion();

            this.LaunchWizard(
                options,
                this.PrepareWizard,
                () => this.CheckPrerequisitesMet(targetMvc));
        }

        /// <summary>
        /// Checks that prerequisites for wizards launch are met.
        /// </summary>
        /// <param name="targetMvc">The target MVC version.</param>
        /// <returns>Indicates if the configuration can be launched.</returns>
        private bool CheckPrerequisitesMet(TargetMvcVersion targetMvc)
        {
            var dte = (DTE)this.serviceProvider.GetService(typeof(DTE));
            
            // The helper is created anew on each check.
            var prerequisitesHelper = new PrerequisitesHelper(true);

            return prerequisitesHelper.CheckPrerequisitesMet(dte, targetMvc);
        }
    }
}
