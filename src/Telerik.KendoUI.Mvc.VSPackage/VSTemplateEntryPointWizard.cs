/*
 * A two-stage project wizard. RunStarted checks that NuGet is installed and that an MVC version
 * can be offered, then lets NewProjectConfigurator collect the user's choices. It then picks which
 * inner template to unfold for the chosen MVC version and IDE version. RunFinished unfolds that
 * template and reads the generated project back from the static slot of NuGetTemplateWizard or
 * VSTemplateWizard, so the two methods share state through instance fields. Solution-opened
 * handling is turned off at the start of RunStarted and turned back on in RunFinished.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.KendoUI.Mvc.VSX;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.KendoUI.Mvc.VSX.ProjectConfigurators;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.VSPackage;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    public class VSTemplateEntryPointWizard : TemplateWizardBase
    {
        private const string MissingNuGetMessage = "Telerik UI for ASP.NET MVC requires NuGet Package Manager {0} or later.";
        
        protected override string ProductCode
        {
            get { return "KENDOUIMVC"; }
        }

        private string projectTemplateName;
        private DTE dte;
        private ProjectLanguage language;
        /// <summary>
        /// Created in RunStarted and used again in ChooseTemplate for the MVC version and in
        /// RunFinished to configure the project.
        /// </summary>
        private NewProjectConfigurator projectConfigurator;
        private ServiceProvider serviceProvider;
        private Version targetFramework;
        private string destination;
        private string projectName;
        /// <summary>
        /// True for MVC 4 and MVC 5 and false for MVC 3. It decides which wizard's static slot
        /// GetProject reads.
        /// </summary>
        private bool isNuGetWizardTemplateSelected;

        public override void ProjectFinishedGenerating(Project project)
        {
        }

        /// <summary>
        /// Unfolds the chosen inner template into the destination, for the template's framework; the inner template's wizard keeps
        /// the generated project, which then gets the collected data. Solution-opened handling is turned back on in any case.
        /// </summary>
        public override void RunFinished()
        {
            try
            {
                var solution = (Solution2)this.dte.Solution;
                string templatePath = solution.GetProjectTemplate(this.projectTemplateName, this.language.ToString());
                // The framework is appended to the template path as a parameter. For example, path
                // P with framework 4.5 gives "P||$targetframeworkversion$=4.5".
                solution.AddFromTemplate(string.Format("{0}||$targetframeworkversion$={1}", templatePath, this.targetFramework), this.destination, this.projectName, false);

                // Null if the unfolded template's wizard did not store a project; in that case
                // configuration is skipped.
                Project project = this.GetProject();
                if (project != null)
                {
                    this.projectConfigurator.ConfigureProject(project);
                }
            }
            finally
            {
                // Runs even when unfolding or configuring throws, so the flag cleared in
                // RunStarted is restored.
                SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
            }
        }

        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var prerequisitesHelper = new PrerequisitesHelper(false);
            // Runs before the solution-opened flag is cleared, so cancelling here leaves that flag
            // unchanged.
            if (!prerequisitesHelper.CheckNuGetMinimalRequiredVersionInstalled())
            {
                MessageBox.Show(string.Format(MissingNuGetMessage, prerequisitesHelper.NuGetMinimalRequiredVersion));
                throw new WizardCancelledException();
            }

            // From here on, RunFinished's finally block is what sets this back to true.
            SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = false;

            dte = (DTE)automationObject;
            var targetFramework = GetTargetFramework(replacementsDictionary);
            // An empty list means no MVC version can be offered, and the wizard is cancelled
            // below.
            var supportedMvcVersions = this.GetMvcChoices(targetFramework);

            if (supportedMvcVersions.Count == 0)
            {
                // Picks the message. For example, IDE version "14.0" with framework 4.0 shows the
                // framework message, while IDE version "12.0" always gets the MVC message.
                if (new Version(dte.Version) >= new Version("14.0") && targetFramework <= TargetFrameworkConstants.Net40Version)
                {
                    MessageBox.Show("Telerik UI for ASP.NET MVC requires .NET Framework 4.5 or higher.");
                }
                else
                {
                    MessageBox.Show("Telerik UI for ASP.NET MVC requires MVC 3 or MVC 4 installed.");
                }

                throw new WizardCancelledException();
            }

            serviceProvider = new ServiceProvider(dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            // Takes the framework and MVC choices computed above, so the user can only pick from
            // supportedMvcVersions.
            projectConfigurator = new NewProjectConfigurator(serviceProvider, targetFramework, supportedMvcVersions);
            
            // False cancels the wizard before any template is chosen.
            if (!projectConfigurator.TryCollectData())
            {
                throw new WizardCancelledException();
            }

            // Must come after TryCollectData, because ChooseTemplate asks the configurator for the
            // MVC version the user picked.
            this.ChooseTemplate(automationObject, replacementsDictionary);
        }

        private void ChooseTemplate(object automationObject, Dictionary<string, string> replacementsDictionary)
        {
            dte = (DTE)automationObject;

            // The dictionary indexer throws KeyNotFoundException if a key is missing, and this
            // applies to every lookup below.
            this.destination = replacementsDictionary["$destinationdirectory$"];
            this.projectName = replacementsDictionary["$safeprojectname$"];
            this.SetProjectLanguage(replacementsDictionary);
            // Overwrites the framework with the value parsed from the template's own
            // $targetframeworkversion$ entry, which RunFinished then passes on.
            this.SetTargetFramework(replacementsDictionary);

            TargetMvcVersion mvcVersion = this.projectConfigurator.GetTargetMvcVersion();
            if (mvcVersion == TargetMvcVersion.Mvc3)
            {
                this.isNuGetWizardTemplateSelected = false;
                this.projectTemplateName = replacementsDictionary["$TemplateToUnfoldMvc3$"];
            }
            else if (mvcVersion == TargetMvcVersion.Mvc4)
            {
                this.isNuGetWizardTemplateSelected = true;
                // MVC 4 has a separate template per IDE version. For example, "11.0" reads
                // $TemplateToUnfoldMvc4VS11$, and any other IDE version throws.
                switch (dte.Version)
                {
                    case "10.0":
                        this.projectTemplateName = replacementsDictionary["$TemplateToUnfoldMvc4$"];
                        break;
                    case "11.0":
                        this.projectTemplateName = replacementsDictionary["$TemplateToUnfoldMvc4VS11$"];
                        break;
                    case "12.0":
                        this.projectTemplateName = replacementsDictionary["$TemplateToUnfoldMvc4VS12$"];
                        break;
                    default:
                        throw new InvalidOperationException("Unsupported Visual Studio version chosen.");
                }
            }
            else if (mvcVersion == TargetMvcVersion.Mvc5)
            {
                this.isNuGetWizardTemplateSelected = true;
                this.projectTemplateName = replacementsDictionary["$TemplateToUnfoldMvc5$"];
            }
            else
            {
                throw new InvalidOperationException("Unsupported Mvc version chosen.");
            }
        }

        private void SetProjectLanguage(Dictionary<string, string> replacementsDictionary)
        {
            string projectTypeInput = replacementsDictionary["$Language$"];

            // Any value other than these two leaves the language field as it was.
            switch (projectTypeInput)
            {
                case "CSharp":
                    this.language = ProjectLanguage.CSharp;
                    break;
                case "VisualBasic":
                    this.language = ProjectLanguage.VisualBasic;
                    break;
            }
        }

        private void SetTargetFramework(Dictionary<string, string> replacementsDictionary)
        {
            string targetFrameworkInput = replacementsDictionary["$targetframeworkversion$"];
            // new Version throws if the string is not a version such as "4.5".
            this.targetFramework = new Version(targetFrameworkInput);
        }

        private Project GetProject()
        {
            Project project;
            // Has to match the template chosen in ChooseTemplate: MVC 3 templates report through
            // VSTemplateWizard, and MVC 4 and MVC 5 templates through NuGetTemplateWizard.
            if (this.isNuGetWizardTemplateSelected)
            {
                project = NuGetTemplateWizard.GetProject();
            }
            else
            {
                project = VSTemplateWizard.GetProject();
            }

            return project;
        }
    }
}
