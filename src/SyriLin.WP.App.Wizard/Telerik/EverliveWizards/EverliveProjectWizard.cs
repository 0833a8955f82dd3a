/*
 * Creates a cloud app project in two phases. RunStarted runs the login dialog and either takes its
 * manual key or lets the user choose an app from a project list, keeping that app's CloudAppKey.
 * RunFinished adds one of two templates, chosen by the name of the running template, with the key
 * substituted. If either dialog returns anything other than true, WizardCancelledException is
 * thrown.
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;
using SyriLin.WP.App.Wizard;

namespace Telerik.EverliveWizards
{
    using System.Diagnostics.CodeAnalysis;

    using SyriLin.Sdk.Core;

    public class EverliveProjectWizard : IWizard
    {
        #region EverliveVariables
        private DTE dte;
        private string selectedTemplate;
        private string destination;
        private string projectName;
        private string apiKey;
        private bool isSampleApp;
        #endregion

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
            string templatePath;

            // Only the exact name CloudBaseTemplate selects the first package. Any other template
            // name falls back to the second.
            if (this.selectedTemplate == "CloudBaseTemplate")
            {
                templatePath = solution.GetProjectTemplate(@"Telerik.Cloud.Everlive.App.zip", "CSharp");
            }
            else
            {
                templatePath = solution.GetProjectTemplate(@"Telerik.Cloud.DevCenterApp.zip", "CSharp");
            }

            solution.AddFromTemplate(string.Format("{0}||$EverliveApplicationKey$={1}", templatePath, this.apiKey), this.destination, this.projectName, false);
        }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var loginForm = new LoginForm();
            var loginResult = loginForm.ShowDialog();

            this.dte = (DTE)automationObject;

            if (loginResult == null || loginResult == false)
            {
                throw new WizardCancelledException();
            }

            if (string.IsNullOrEmpty(loginForm.ManualApiKey))
            {
                // These three values come from LoginForm's credential path, which sets all of them
                // before the dialog returns true.
                var projectsForm = new ProjectsForm(loginForm.EverliveTfisToken, loginForm.TapAccountId, loginForm.WorkspaceId);
                var dialogResult = projectsForm.ShowDialog();

                if (dialogResult == null || dialogResult == false)
                {
                    throw new WizardCancelledException();
                }

                this.apiKey = projectsForm.CloudAppKey;
                this.isSampleApp = false;
            }
            else
            {
                this.apiKey = loginForm.ManualApiKey;
                isSampleApp = false;
            }

            this.destination = replacementsDictionary["$destinationdirectory$"];
            this.projectName = replacementsDictionary["$safeprojectname$"];
            // Stored for RunFinished, which branches on it. If the dictionary has no such key, the
            // indexer throws KeyNotFoundException here.
            this.selectedTemplate = replacementsDictionary["$templatename$"];
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }
    }
}
