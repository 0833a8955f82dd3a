// Stand-in for Visual Studio's Microsoft.VisualStudio.TemplateWizard.IWizard (assembly Microsoft.VisualStudio.TemplateWizardInterface),
// which no registry serves: the contract a project or item template's custom wizard implements. The host calls these members.
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public interface IWizard
    {
        void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);

        void ProjectFinishedGenerating(Project project);

        void ProjectItemFinishedGenerating(ProjectItem projectItem);

        bool ShouldAddProjectItem(string filePath);

        void BeforeOpeningFile(ProjectItem projectItem);

        void RunFinished();
    }
}
