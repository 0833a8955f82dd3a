/*
 * Starts the conversion, configuration and upgrade wizards for the project selected in the host.
 * Each start builds a new wizard context and selector from the first selected project and gets the
 * wizard options from it. It then passes those options to LaunchWizard, along with PrepareWizard
 * and a prerequisite check. The check walks the solution's enabled projects and shows a message
 * box for each one whose target framework the running IDE does not support.
 */
using System;
using Telerik.VSX.ProjectConfiguration;
using Telerik.WindowsPhone.VSX.Helpers;
using Telerik.WindowsPhone.VSX.TargetFrameworkDetection;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine.Helpers;
using System.Windows.Forms;
using Telerik.VSX;
using DTE = EnvDTE.DTE;
using Telerik.VSX.WizardEngine;

namespace Telerik.WindowsPhone.VSX.ProjectConfigurators
{
    class StreamlinedProjectConfiguration : Telerik.VSX.ProjectConfiguration.StreamlinedProjectConfiguration
    {
        /// <summary>
        /// The host's service provider, used to find the selected project and the DTE object.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        public StreamlinedProjectConfiguration(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public void StartConvertWizard()
        {
            var options = this.GetProjectConfigurationTypeSelector().ProjectConversion();
            this.LaunchWizard(options, this.PrepareWizard, this.CheckSolutionTargetFrameworksPrerequisitesAndNotifyIfNotMet);
        }

        public void StartConfigureWizard()
        {
            var options = this.GetProjectConfigurationTypeSelector().ProjectConfiguration();
            // Because of &&, the target framework check and its message boxes run only after
            // CheckConfigurationWizardPrerequisites succeeds for the wizard's context.
            this.LaunchWizard(options, this.PrepareWizard, () => this.CheckConfigurationWizardPrerequisites(options.WizardContext) && this.CheckSolutionTargetFrameworksPrerequisitesAndNotifyIfNotMet());
        }

        public void StartUpgradeWizard()
        {
            var options = this.GetProjectConfigurationTypeSelector().ProjectUpgrade();
            this.LaunchWizard(options, this.PrepareWizard, this.CheckSolutionTargetFrameworksPrerequisitesAndNotifyIfNotMet);
        }

        /// <summary>
        /// Refills the control resolver through WPControlResolverPopulator and resets the context's
        /// log service before the wizard runs.
        /// </summary>
        public void PrepareWizard(ProjectConfigurationType options)
        {
            WPControlResolverPopulator.PopulateControlResolver();
            options.WizardContext.LogService.Reset();
        }

        public override IProjectWrap GetSelectedProjectWrap()
        {
            return ProjectWrapFactory.Instance.GetForFirstSelectedProject(this.serviceProvider);
        }

        /// <summary>
        /// The configuration wizard is supported only when the redirection helper for the project
        /// reports an installed distribution.
        /// </summary>
        protected override bool CheckConfigurationWizardSupported(IAdvancedWizardContext context)
        {
            var distributionRedirectionHelper = new DistributionRedirectionHelper(context.Project);
            return distributionRedirectionHelper.IsDistributionInstalled;
        }

        /// <summary>
        /// The selection is read anew on each call, so each wizard start uses whichever project is
        /// selected at that moment.
        /// </summary>
        private ProjectConfigurationTypeSelector GetProjectConfigurationTypeSelector()
        {
            var selectedProject = ProjectWrapFactory.Instance.GetForFirstSelectedProject(this.serviceProvider);
            var context = new WPWizardContext(selectedProject, this.serviceProvider);
            return new ProjectConfigurationTypeSelector(context);
        }

        private bool CheckSolutionTargetFrameworksPrerequisitesAndNotifyIfNotMet()
        {
            var dte = this.serviceProvider.GetService(typeof(DTE)) as DTE;
            var projectSearcher = new ProjectSearcher(dte.Solution);

            var projectsWithValidTF = projectSearcher.GetTelerikEnabledProjects();
            bool shouldStartWizard = true;

            // The loop does not stop at the first failure, so every unsupported project gets its
            // own message box before false is returned.
            foreach (var project in projectsWithValidTF)
            {
                if (!this.CheckProjectTargetFrameworkPrerequisitesAndNotifyIfNotMet(dte.Version, dte.RegistryRoot, project))
                {
                    shouldStartWizard = false;
                }

            }

            return shouldStartWizard;
        }

        private bool CheckProjectTargetFrameworkPrerequisitesAndNotifyIfNotMet(string dteVersion, string dteRegistryRoot, IProjectWrap project)
        {
            // A new filter is built for each project from the IDE's version and registry root, and
            // it is asked about that project's target framework.
            var supportedTargetFrameworksFilter = SupportedTargetFrameworksFilterFactory.Create(dteVersion, dteRegistryRoot);
            if (!supportedTargetFrameworksFilter.IsTargetFrameworkSupported(project.TargetFramework))
            {
                // A version with no checker for this host gives an empty message, so the version is named instead.
                string message = supportedTargetFrameworksFilter.GetNotSupportedTargetFrameworkMessage(project.TargetFramework);
                MessageBox.Show(message.Length > 0 ? message : string.Format("{0}: target framework {1} is not supported in this version of the IDE.", project.ProjectName, project.TargetFramework));
                return false;
            }

            return true;
        }
    }
}
