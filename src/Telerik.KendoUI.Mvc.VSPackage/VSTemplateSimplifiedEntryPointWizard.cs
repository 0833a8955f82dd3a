/*
 * A two-stage wizard that takes the MVC version and view engine from template parameters instead
 * of computing MVC choices. RunStarted checks NuGet, clears solution-opened handling, and has
 * SimplifiedNewProjectConfigurator collect data. It then stores the destination, name, language
 * and framework, and picks an MVC 4 template by IDE version. RunFinished unfolds that template and
 * always reads the project from NuGetTemplateWizard's static slot before configuring it.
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
using Telerik.VSX.ProjectManagement;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.VSPackage;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    public class VSTemplateSimplifiedEntryPointWizard : TemplateWizardBase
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
        /// Holds a SimplifiedNewProjectConfigurator created in RunStarted; RunFinished uses it to
        /// configure the project.
        /// </summary>
        private DiscontinuousProjectConfiguration projectConfigurator;
        private ServiceProvider serviceProvider;
        private Version targetFramework;
        private string destination;
        private string projectName;

        public override void ProjectFinishedGenerating(Project project)
        {
        }

        /// <summary>
        /// Unfolds the MVC 4 template chosen for the IDE version into the destination, for the template's framework; its NuGet
        /// template wizard keeps the generated project, which then gets the collected data. Solution-opened handling is turned back
        /// on in any case.
        /// </summary>
        public override void RunFinished()
        {
            try
            {
                var solution = (Solution2)this.dte.Solution;
                string templatePath = solution.GetProjectTemplate(this.projectTemplateName, this.language.ToString());
                // For example, template path P with framework 4.5 becomes
                // "P||$targetframeworkversion$=4.5".
                solution.AddFromTemplate(string.Format("{0}||$targetframeworkversion$={1}", templatePath, this.targetFramework), this.destination, this.projectName, false);

                // Read and clear from the static slot; null skips configuration.
                Project project = NuGetTemplateWizard.GetProject();
                if (project != null)
                {
                    this.projectConfigurator.ConfigureProject(project);
                }
            }
            finally
            {
                // Runs whether or not unfolding succeeds, undoing the change made in RunStarted.
                SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
            }
        }

        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var prerequisitesHelper = new PrerequisitesHelper(false);
            // Checked before the flag is cleared, so cancelling here leaves solution-opened
            // handling on.
            if (!prerequisitesHelper.CheckNuGetMinimalRequiredVersionInstalled())
            {
                MessageBox.Show(string.Format(MissingNuGetMessage, prerequisitesHelper.NuGetMinimalRequiredVersion));
                throw new WizardCancelledException();
            }

            SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = false;

            this.dte = (DTE)automationObject;
            // Calls the static helper below, which throws if $targetframeworkversion$ is missing.
            var targetFramework = GetTargetFramework(replacementsDictionary);

            var targetMvcVersion = GetTargetMvcVersion(replacementsDictionary);
            var viewEngine = GetTargetViewEngine(replacementsDictionary);

            this.serviceProvider = new ServiceProvider(this.dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            this.projectConfigurator = new SimplifiedNewProjectConfigurator(serviceProvider, targetFramework, targetMvcVersion, viewEngine);
            
            // False cancels the wizard; the fields below are filled only when data was collected.
            if (!this.projectConfigurator.TryCollectData())
            {
                throw new WizardCancelledException();
            }

            this.destination = replacementsDictionary["$destinationdirectory$"];
            this.projectName = replacementsDictionary["$safeprojectname$"];
            this.language = GetProjectLanguage(replacementsDictionary);
            this.targetFramework = targetFramework;

            // The template always comes from the MVC 4 keys, whatever targetMvcVersion holds. For
            // example, "12.0" reads $TemplateToUnfoldMvc4VS12$, and any other IDE version throws.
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

        private static ProjectLanguage GetProjectLanguage(Dictionary<string, string> replacementsDictionary)
        {
            var projectTypeInput = replacementsDictionary["$Language$"];

            switch (projectTypeInput)
            {
                case "CSharp":
                    return ProjectLanguage.CSharp;
                case "VisualBasic":
                    return ProjectLanguage.VisualBasic;
                // Unknown values fall back to C#.
                default:
                    return ProjectLanguage.CSharp;
            }
        }

        private static Version GetTargetFramework(Dictionary<string, string> replacementsDictionary)
        {
            var targetFrameworkInput = replacementsDictionary["$targetframeworkversion$"];
            return new Version(targetFrameworkInput);
        }

        /// <summary>
        /// A missing key or an unrecognized value both give Mvc3; only "MVC4" gives Mvc4.
        /// </summary>
        private static TargetMvcVersion GetTargetMvcVersion(Dictionary<string, string> replacementsDictionary)
        {
            if (!replacementsDictionary.ContainsKey("$MVCVersion$"))
            {
                return TargetMvcVersion.Mvc3;
            }

            switch (replacementsDictionary["$MVCVersion$"])
            {
                case "MVC3":
                    return TargetMvcVersion.Mvc3;
                case "MVC4":
                    return TargetMvcVersion.Mvc4;
                default:
                    return TargetMvcVersion.Mvc3;
            }
        }

        /// <summary>
        /// A missing key gives Aspx, but a present key with an unrecognized value gives Both.
        /// </summary>
        private static ViewEngine GetTargetViewEngine(Dictionary<string, string> replacementsDictionary)
        {
            if (!replacementsDictionary.ContainsKey("$ViewEngine$"))
            {
                return ViewEngine.Aspx;
            }

            switch (replacementsDictionary["$ViewEngine$"])
            {
                case "Aspx":
                    return ViewEngine.Aspx;
                case "Razor":
                    return ViewEngine.Razor;
                default:
                    return ViewEngine.Both;
            }
        }
    }
}
