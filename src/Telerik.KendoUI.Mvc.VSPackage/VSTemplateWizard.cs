/*
 * An inner template wizard that only stores the generated project in a static slot.
 * VSTemplateEntryPointWizard reads that slot for MVC 3 templates.
 */
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.VSPackage;
using System.Collections.Generic;
using EnvDTE;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    public class VSTemplateWizard : WizardBase
    {
        private static Project project;

        /// <summary>
        /// Read and clear: returns the stored project once, then null until another project is
        /// generated.
        /// </summary>
        public static Project GetProject()
        {
            var currentProject = project;
            project = null;

            return currentProject;
        }

        public override void ProjectFinishedGenerating(Project project)
        {
            VSTemplateWizard.project = project;
        }

        public override void RunFinished()
        {
        }

        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
        }
    }
}
