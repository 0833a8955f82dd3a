/*
 * Passes a generated project from a NuGet-based template to whichever entry-point wizard called
 * AddFromTemplate, through a static slot.
 */
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.VSPackage;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    public class NuGetTemplateWizard : NuGetTemplateWizardBase
    {
        private static Project project;

        /// <summary>
        /// Read and clear: the slot is emptied, so a second call returns null until
        /// ProjectFinishedGenerating stores another project.
        /// </summary>
        public static Project GetProject()
        {
            var currentProject = project;
            project = null;

            return currentProject;
        }

        public override void ProjectFinishedGenerating(Project project)
        {
            NuGetTemplateWizard.project = project;
        }

        public override void RunFinished()
        {
        }
    }


}
