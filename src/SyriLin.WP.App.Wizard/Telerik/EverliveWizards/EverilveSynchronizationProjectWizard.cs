/*
 * Creates a synchronization app project in two phases. RunStarted shows the login dialog and,
 * unless a manual key was entered, builds an account from EverliveTfisToken and lets the user add
 * an app in a second dialog, keeping its API key. RunFinished then adds a separate template to the
 * solution with that key substituted. If either dialog returns anything other than true,
 * WizardCancelledException is thrown before the remaining fields are set.
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;
using SyriLin.Sdk.Core;
using SyriLin.WP.App.Wizard;

namespace Telerik.EverliveWizards
{
    public class EverilveSynchronizationProjectWizard : IWizard
    {
        private DTE dte;
        private string selectedTemplate;
        private string destination;
        private string projectName;
        private string apiKey;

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
            var templatePath = solution.GetProjectTemplate(@"Telerik.Cloud.Synchronization.Everlive.App.zip", "CSharp");

            // Uses the same ||$Name$=value argument shape with one parameter. For example, key k
            // gives "path||$EverliveApplicationKey$=k".
            solution.AddFromTemplate(string.Format("{0}||$EverliveApplicationKey$={1}", templatePath, this.apiKey), this.destination, this.projectName, false);
        }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var loginForm = new LoginForm();
            var loginResult = loginForm.ShowDialog();

            // Assigned before the cancellation check, so dte is set even on a cancelled run.
            this.dte = (DTE)automationObject;

            if (loginResult == null || loginResult == false)
            {
                throw new WizardCancelledException();
            }

            // An empty key means the user logged in with credentials. In that case LoginForm has
            // set the token, account id and workspace id used below.
            if (string.IsNullOrEmpty(loginForm.ManualApiKey))
            {
                // The token is sent as header authorization, together with the service URL and
                // HTTPS flag constants.
                var everliveSettings = new EverliveAccountSettings
                                           {
                                               AuthorizationStrategy = AuthorizationStrategy.Header,
                                               AuthorizationData = loginForm.EverliveTfisToken,
                                               ServiceUrl = EverliveAuthenticationManager.EVERLIVE_SERVICE_URL,
                                               UseHttps = EverliveAuthenticationManager.EVERLIVE_USE_HTTPS
                                           };

                var everliveAccount = new EverliveAccount(everliveSettings);


                var addAppForm = new AddSynchronizationAppForm(everliveAccount, loginForm.EverliveTfisToken, loginForm.TapAccountId, loginForm.WorkspaceId);
                var dialogResult = addAppForm.ShowDialog();

                if (dialogResult == null || dialogResult == false)
                {
                    throw new WizardCancelledException();
                }

                this.apiKey = addAppForm.ApiKey;
            }
            else
            {
                this.apiKey = loginForm.ManualApiKey;
            }

            // These keys are read only after both dialogs succeed, so a cancellation throws before
            // the dictionary is touched.
            this.destination = replacementsDictionary["$destinationdirectory$"];
            this.projectName = replacementsDictionary["$safeprojectname$"];
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }
    }
}
