/*
 * A single-stage wizard. RunStarted reads the MVC version, framework and view engine from template
 * parameters and has SimplifiedNewProjectConfigurator collect data. ProjectFinishedGenerating
 * keeps the generated project on the instance, and RunFinished configures that project.
 * Solution-opened handling is off between RunStarted and the end of RunFinished.
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.KendoUI.Mvc.VSX.ProjectConfigurators;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.VSPackage;
using System;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    public class VSTemplateSimplifiedWizard : WizardBase
    {
        private DTE dte;
        /// <summary>
        /// Kept per instance rather than in a static slot, because this wizard itself receives the
        /// generated project.
        /// </summary>
        private Project project;
        private SimplifiedNewProjectConfigurator projectConfigurator;
        private ServiceProvider serviceProvider;

        public override void ProjectFinishedGenerating(Project project)
        {
            this.project = project;
        }

        /// <summary>
        /// The generated project gets the data collected in RunStarted, and solution-opened handling is turned back on.
        /// </summary>
        public override void RunFinished()
        {
            try
            {
                // Null if ProjectFinishedGenerating was not called, in which case configuration is
                // skipped.
                if (this.project != null)
                {
                    this.projectConfigurator.ConfigureProject(this.project);
                }
            }
            finally
            {
                SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
            }
        }

        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            // No NuGet check runs here, unlike in the entry-point wizards.
            SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent = false;

            this.dte = (DTE)automationObject;
            var targetMvcVersion = GetTargetMvcVersion(replacementsDictionary);
            var targetFramework = GetTargetFramework(replacementsDictionary);
            var viewEngine = GetTargetViewEngine(replacementsDictionary);

            serviceProvider = new ServiceProvider(dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            projectConfigurator = new SimplifiedNewProjectConfigurator(serviceProvider, targetFramework, targetMvcVersion, viewEngine);

            if (!projectConfigurator.TryCollectData())
            {
                throw new WizardCancelledException();
            }
        }

        private Version GetTargetFramework(Dictionary<string, string> replacementsDictionary)
        {
            if (!replacementsDictionary.ContainsKey("$targetframeworkversion$"))
            {
                // A missing key falls back to Net20Version instead of throwing; a malformed value
                // still throws in new Version.
                return TargetFrameworkConstants.Net20Version;
            }

            var targetFrameworkString = replacementsDictionary["$targetframeworkversion$"];
            return new Version(targetFrameworkString);
        }

        /// <summary>
        /// A missing key or an unrecognized value gives Mvc3; only "MVC4" gives Mvc4.
        /// </summary>
        private TargetMvcVersion GetTargetMvcVersion(Dictionary<string, string> replacementsDictionary)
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
        /// A missing key gives Aspx, while an unrecognized value gives Both.
        /// </summary>
        private ViewEngine GetTargetViewEngine(Dictionary<string, string> replacementsDictionary)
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
