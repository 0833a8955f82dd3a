/*
 * Outer project-template wizard that collects settings and then unfolds an inner template for the
 * chosen Windows Phone version. RunStarted turns off solution-opened handling and finds the
 * supported target frameworks. It then lets NewProjectConfigurator collect the user's choices and
 * picks the inner template name from the target version, cancelling when either step fails.
 * RunFinished passes the configurator to VSTemplateWizard through a static setter, unfolds the
 * inner template, takes back the project it generated and configures it. The handoff depends on
 * order: the setter must run before AddFromTemplate, because the inner wizard reads the
 * configurator while it unfolds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal;
using Telerik.VSX.Shell.Helpers;
using Telerik.VSX.VSPackage;
using Telerik.WindowsPhone.VSX.ProjectConfigurators;
using Telerik.WindowsPhone.VSX.TargetFrameworkDetection;

namespace Telerik.WindowsPhone.VSTemplateWizards
{
    public class VSTemplateEntryPointWizard : TemplateWizardBase
    {
        private string destination;
        private DTE dte;
        private NewProjectConfigurator newProjectConfigurator;
        private string projectName;
        private string projectTemplateName;
        private IList<Version> supportedWPVersions;
        private RadControlsAssemblyResolver radControlsAssemblyResolver;

        protected override string ProductCode
        {
            get
            {
                return "RCWP8";
            }
        }

        /// <summary>
        /// The project this wizard configures comes from VSTemplateWizard.GetProject in
        /// RunFinished, not from this callback.
        /// </summary>
        public override void ProjectFinishedGenerating(Project project)
        {
        }

        /// <summary>
        /// Unfolds the chosen inner template into the destination (its wizard gets the configurator
        /// first), applies the collected data to the project it generated, then turns solution-opened
        /// handling back on and releases the assembly resolver where RunStarted subscribed it.
        /// </summary>
        public override void RunFinished()
        {
            try
            {
                VSTemplateWizard.SetProjectConfigurator(this.newProjectConfigurator);
                var solution = (EnvDTE80.Solution2)this.dte.Solution;
                // The template name is resolved for the Language read from $Language$ in
                // RunStarted.
                string templatePath = solution.GetProjectTemplate(this.projectTemplateName, this.Language);
                // Exclusive is false, so the generated project is added to the open solution
                // instead of replacing it.
                solution.AddFromTemplate(templatePath, this.destination, this.projectName, false);

                // The inner wizard's ProjectFinishedGenerating stored this project, and GetProject
                // clears it. A null result skips configuration.
                Project project = VSTemplateWizard.GetProject();
                if (project != null)
                {
                    this.newProjectConfigurator.ConfigureProject(project);
                }
            }
            finally
            {
                SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
                if (this.radControlsAssemblyResolver != null)
                {
                    this.radControlsAssemblyResolver.Unsubscribe();
                }
            }
        }

        /// <summary>
        /// Handling of the solution-opened event is off while the wizard runs. The catch turns it
        /// back on and releases the assembly resolver for any failure, including cancellation, and rethrows.
        /// </summary>
        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            try
            {
                SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = false;
                this.dte = (DTE)automationObject;
                this.DteVersion = this.dte.Version.ToString();
                this.Language = replacementsDictionary["$Language$"];

                if (this.dte.Edition == "PD Express")
                {
                    PromptHelper.MarkPromptAsShown();
                    var folderPath = Path.GetDirectoryName(typeof(VSTemplateEntryPointWizard).Assembly.Location);
                    this.radControlsAssemblyResolver = new RadControlsAssemblyResolver(folderPath);
                    this.radControlsAssemblyResolver.Subscribe();
                }

                // Which frameworks count as supported comes from the host version and registry
                // root.
                SupportedTargetFrameworksFilter supportedTargetFrameworksFilter = SupportedTargetFrameworksFilterFactory.Create(this.dte.Version, this.dte.RegistryRoot);
                this.supportedWPVersions = supportedTargetFrameworksFilter.GetSupportedTargetFrameworks();

                // An empty list cancels, and the catch below turns solution-opened handling back
                // on.
                if (this.supportedWPVersions.Count == 0)
                {
                    MessageBox.Show("No Windows Phone version supported.");
                    throw new WizardCancelledException();
                }

                var serviceProvider = new ServiceProvider(this.dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
                // The first supported version is passed as the default, alongside the full list.
                this.newProjectConfigurator = new NewProjectConfigurator(serviceProvider, this.supportedWPVersions[0], this.supportedWPVersions);

                // False means the user did not complete the data collection, so the wizard
                // cancels.
                if (!this.newProjectConfigurator.TryCollectData())
                {
                    throw new WizardCancelledException();
                }

                this.TrackProjectTemplate();

                var targetFrameworkVersion = this.newProjectConfigurator.GetTargetWPVersion();
                this.InitializeProjectTemplate(targetFrameworkVersion, replacementsDictionary);
            }
            catch
            {
                SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
                if (this.radControlsAssemblyResolver != null)
                {
                    this.radControlsAssemblyResolver.Unsubscribe();
                }

                throw;
            }
        }

        /// <summary>
        /// Version's == compares values. 7.0 and 7.1 both use $TemplateToUnfold$, 8.0 uses
        /// $TemplateToUnfoldWP8$, and any other version cancels.
        /// </summary>
        private void InitializeProjectTemplate(Version version, Dictionary<string, string> replacementsDictionary)
        {
            if (version == TargetFrameworkConstants.SilverlightForWindowsPhone70)
            {
                this.projectTemplateName = replacementsDictionary["$TemplateToUnfold$"];
            }
            else if (version == TargetFrameworkConstants.SilverlightForWindowsPhone71)
            {
                this.projectTemplateName = replacementsDictionary["$TemplateToUnfold$"];
            }
            else if (version == TargetFrameworkConstants.SilverlightForWindowsPhone80)
            {
                this.projectTemplateName = replacementsDictionary["$TemplateToUnfoldWP8$"];
            }
            else
            {
                throw new WizardCancelledException();
            }

            // These are kept for the AddFromTemplate call in RunFinished.
            this.destination = replacementsDictionary["$destinationdirectory$"];
            this.projectName = replacementsDictionary["$safeprojectname$"];
        }
    }
}
