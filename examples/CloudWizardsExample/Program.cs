// Plays the user of the cloud project wizards (010) against the backend stand-in: the sign-in dialog's calls
// (LoginForm.PerformTfisLogin), the app list and new-app dialogs (ProjectsForm, AddAppForm) and the new synchronization
// app dialog (AddSynchronizationAppForm), each as the dialog makes them; the dialogs themselves are WPF and can't run here.
// Then each wizard's RunFinished unfolds its inner template through the Visual Studio stand-in with the key it got.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CloudBackend;
using Microsoft.VisualStudio.TemplateWizard;
using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Linq.Translators;
using SyriLin.Sdk.Core.Model.System.Metadata;
using SyriLin.Sdk.Core.Query.Definition.Sorting;
using Telerik.AzureWizards;
using Telerik.EverliveWizards;
using VisualStudioHost;

namespace CloudWizardsExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The default port is 8767.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8767;
            using (var backend = new BackendServer(port))
            {
                backend.Start();

                // The settings that point the wizards at this machine.
                TfisHttpClient.identityUrl = EverliveAuthenticationManager.TAP_URL = "http://127.0.0.1:" + port;
                EverliveAuthenticationManager.EVERLIVE_SERVICE_URL = "127.0.0.1:" + port;
                EverliveAuthenticationManager.EVERLIVE_USE_HTTPS = false;

                Console.WriteLine("1. Sign-in");
                var ana = SignIn("ana", "ana-secret");
                var ben = SignIn("ben", "ben-secret");
                var again = SignIn("ana", "ana-secret");
                Console.WriteLine("   ana signed in again: same account {0}, same workspace {1}", again.AccountId == ana.AccountId, again.WorkspaceId == ana.WorkspaceId);
                try
                {
                    // A rejected password surfaces from SignIn's calls as the
                    // InvalidOperationException caught below.
                    SignIn("ben", "wrong");
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine("   ben with a wrong password: " + e.Message);
                }

                Console.WriteLine("2. Choose or create an app (ana)");
                foreach (var name in new[] { "Notes", "Photos", "Shop" })
                {
                    var created = EverliveAuthenticationManager.CreateEverliveApplication(new Application { Name = name, Description = name + " app" }, ana.EverliveToken, ana.AccountId, ana.WorkspaceId);
                    Console.WriteLine("   created {0}: id {1}", created.Name, created.Id);
                }

                // An app owned by the second user, so the listing below shows whether another
                // account's apps are left out.
                EverliveAuthenticationManager.CreateEverliveApplication(new Application { Name = "Ben's app", Description = "not ana's" }, ben.EverliveToken, ben.AccountId, ben.WorkspaceId);
                var account = new EverliveAccount(new EverliveAccountSettings { AuthorizationStrategy = AuthorizationStrategy.Tfis, AuthorizationData = ana.EverliveToken, ServiceUrl = EverliveAuthenticationManager.EVERLIVE_SERVICE_URL, UseHttps = EverliveAuthenticationManager.EVERLIVE_USE_HTTPS });
                // Sorted by CreatedAt descending: Notes, Photos and Shop were created in that
                // order, so the list reads Shop, Photos, Notes. First() is then Shop and Last() is
                // Notes, which ShopApp and NotesApp use below. Result blocks until the query
                // completes.
                var apps = account.WorkWith().Applications().GetAll().SetSorting(new SortingDefinition("CreatedAt", OrderByDirection.Descending)).TryExecuteAsync().Result;
                Console.WriteLine("   ana's list, newest first: " + string.Join(", ", apps.Value.Select(a => a.Name)));
                Console.WriteLine("   chosen (first) {0}, key {1}", apps.Value.First().Name, apps.Value.First().APIKey);

                Console.WriteLine("3. New synchronization app (ben)");
                var syncApp = EverliveAuthenticationManager.CreateEverliveApplication(new Application { Name = "Tasks", Description = "to-do list" }, ben.EverliveToken, ben.AccountId, ben.WorkspaceId);
                var syncAccount = new EverliveAccount(new EverliveAccountSettings { AuthorizationStrategy = AuthorizationStrategy.Header, AuthorizationData = ben.EverliveToken, ServiceUrl = EverliveAuthenticationManager.EVERLIVE_SERVICE_URL, UseHttps = EverliveAuthenticationManager.EVERLIVE_USE_HTTPS });
                // The connection starts with the user's token under the Header strategy; swapping
                // in the new app's master key makes the type creation below run with that app's
                // key.
                syncAccount.AccountConnectionSettings.AuthorizationData = syncApp.APIMasterKey;
                var type = syncAccount.WorkWith().Application(syncApp.Id).Types().Create(new ContentType { Title = "Tasks", Name = "Tasks", Kind = ObjectKind.Data }).TryExecuteAsync().Result;
                Console.WriteLine("   type Tasks created: {0}; API key {1}", type.Success, syncApp.APIKey);

                Console.WriteLine("4. Each wizard's RunFinished unfolds its inner template through the host");
                // A new folder on each run. It is deleted recursively at the end, but only if
                // every step before it succeeds.
                var folder = Path.Combine(Path.GetTempPath(), "cloud-wizards-" + Guid.NewGuid().ToString("N"));
                var vs = new VisualStudio(Path.Combine(folder, "CloudApps.sln"));
                vs.ProjectTemplateFolders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"));
                // Each trailing pair is a wizard field name followed by its value, so these calls
                // need an even number of extra strings.
                RunFinished(new EverliveProjectWizard(), vs, folder, "ShopApp", "apiKey", apps.Value.First().APIKey, "selectedTemplate", "CloudBaseTemplate");
                RunFinished(new EverliveProjectWizard(), vs, folder, "NotesApp", "apiKey", apps.Value.Last().APIKey, "selectedTemplate", "Telerik Cloud App");
                RunFinished(new EverilveSynchronizationProjectWizard(), vs, folder, "TasksApp", "apiKey", syncApp.APIKey);
                RunFinished(new AzureMobileServiceSettingsWizard(), vs, folder, "AzureTasks", "apiKey", "my-service-key", "serviceUri", backend.BaseAddress);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Gives the wizard what its RunStarted keeps after its dialogs (the host, the destination and project name from the
        /// replacements, the key from the dialog; field, value pairs), then calls its RunFinished and prints the generated key lines.
        /// </summary>
        private static void RunFinished(IWizard wizard, VisualStudio vs, string folder, string name, params string[] fields)
        {
            // Builds alternating name and value entries. For TasksApp these are dte, vs;
            // destination, folder/TasksApp; projectName, TasksApp; apiKey, the key. The loop below
            // reads them two at a time, so an odd count would index past the end.
            var values = new object[] { "dte", vs, "destination", Path.Combine(folder, name), "projectName", name }.Concat(fields).ToArray();
            for (int i = 0; i < values.Length; i += 2)
            {
                // Fills the wizard's private instance fields by name. GetField returns null for a
                // name the wizard lacks, and SetValue then throws. Each value must also fit its
                // field's type.
                wizard.GetType().GetField((string)values[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wizard, values[i + 1]);
            }

            wizard.RunFinished();
            // The last project in the host solution's list is taken as the one RunFinished just
            // added.
            var project = ((HostSolution)vs.Solution).ProjectList.Last();
            Console.WriteLine("   {0} -> {1} ({2} files)", wizard.GetType().Name, Path.GetFileName(project.FullName), Directory.GetFiles(Path.GetDirectoryName(project.FullName), "*", SearchOption.AllDirectories).Length);
            // Reads App.xaml.cs under the destination and prints each line mentioning ApiKey,
            // showing which key went into the generated code.
            foreach (var line in File.ReadAllLines(Path.Combine(folder, name, "App.xaml.cs")).Where(l => l.Contains("ApiKey")))
            {
                Console.WriteLine("     " + line.Trim());
            }
        }

        /// <summary>What LoginForm.PerformTfisLogin does with the user's name and password.</summary>
        private static SignedIn SignIn(string user, string password)
        {
            // Two tokens for two different scopes: the first is used to look up the account and
            // workspace ids, the second is kept as the token for app calls.
            var result = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(user, password), "uri:windows-phone-extension");
            var result2 = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(user, password), "http://www.everlive.com");
            var signedIn = new SignedIn { EverliveToken = result2.AccessToken, AccountId = EverliveAuthenticationManager.GetTapAccountId(result.AccessToken) };
            signedIn.WorkspaceId = EverliveAuthenticationManager.GetWorkspaceId(result.AccessToken, signedIn.AccountId);
            // Prints only the first 8 characters of each token; a token shorter than 8 would make
            // Substring throw.
            Console.WriteLine("   {0}: tokens {1}/{2}, account {3}, workspace {4}", user, result.AccessToken.Substring(0, 8), result2.AccessToken.Substring(0, 8), signedIn.AccountId, signedIn.WorkspaceId);
            return signedIn;
        }

        /// <summary>
        /// Holds what SignIn returns: the app-call token and the account and workspace ids that
        /// CreateEverliveApplication needs.
        /// </summary>
        private class SignedIn
        {
            public string EverliveToken;
            public string AccountId;
            public string WorkspaceId;
        }
    }
}
