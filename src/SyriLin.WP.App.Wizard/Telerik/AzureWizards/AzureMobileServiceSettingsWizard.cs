/*
 * Shows a settings dialog when a template run starts, then adds a second project template to the
 * solution when the run finishes. The collected service key and URI are substituted into that
 * template. RunStarted must complete first, because RunFinished reads the DTE and the fields it
 * sets. Cancelling the dialog throws WizardCancelledException and ends the run.
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.Azure.WP.App.Wizard;

namespace Telerik.AzureWizards
{
    public class AzureMobileServiceSettingsWizard : IWizard
    {
        private DTE dte;
        private string destination;
        private string projectName;
        private string apiKey;
        private string serviceUri;

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public void ProjectFinishedGenerating(Project project)
        {
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        public void RunFinished()
        {
            Solution2 solution = (Solution2)this.dte.Solution;
            var templatePath = solution.GetProjectTemplate(@"Telerik.Cloud.Synchronization.Azure.App.zip", "CSharp");

            // Appends the key and URI to the template path as ||$Name$=value pairs. For example,
            // key abc and URI u give "path||$AzureServiceKey$=abc||$AzureServiceUri$=u". The final
            // false adds the project to the open solution instead of replacing it.
            solution.AddFromTemplate(string.Format("{0}||$AzureServiceKey$={1}||$AzureServiceUri$={2}", templatePath, this.apiKey, this.serviceUri), this.destination, this.projectName, false);
        }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var settingsForm = new AzureMobileServiceSettingsForm();
            var settingsResult = settingsForm.ShowDialog();

            if (settingsResult == null || settingsResult == false)
            {
                throw new WizardCancelledException();
            }

            this.dte = (DTE)automationObject;
            this.destination = replacementsDictionary["$destinationdirectory$"];
            this.projectName = replacementsDictionary["$safeprojectname$"];
            this.apiKey = settingsForm.ServiceKey;
            this.serviceUri = settingsForm.ServiceUri;
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }
    }
}
