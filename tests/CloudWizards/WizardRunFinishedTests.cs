/*
 * Runs the project wizards' RunFinished step without their dialogs. Each test uses reflection to
 * set the private fields the dialogs would fill, lets the wizard unfold its template into a new
 * project, and reads the generated App.xaml.cs for provider settings carrying those values. xUnit
 * creates a new instance per test, so each test gets its own temporary folder and solution, which
 * Dispose deletes with everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.AzureWizards;
using Telerik.EverliveWizards;
using VisualStudioHost;
using Xunit;

namespace DeveloperTools.Tests.CloudWizards
{
    /// <summary>
    /// Each wizard's RunFinished unfolds its inner template through the Visual Studio stand-in's Solution2,
    /// and the generated project initialises the cloud provider with the key (and address) the wizard got.
    /// </summary>
    public class WizardRunFinishedTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cloud-wizards-" + Guid.NewGuid().ToString("N"));
        private readonly VisualStudio vs;

        public WizardRunFinishedTests()
        {
            this.vs = new VisualStudio(Path.Combine(this.folder, "Apps.sln"));
            // The inner templates are looked up in the Templates folder next to the test assembly.
            this.vs.ProjectTemplateFolders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"));
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void EverliveWizardUnfoldsTheTemplateItsOuterTemplateAsksFor()
        {
            // Only the CloudBaseTemplate choice adds a UserType to the settings; the other
            // template writes just the key.
            var baseApp = this.RunFinished(new EverliveProjectWizard(), "BaseApp", "apiKey", "key-1", "selectedTemplate", "CloudBaseTemplate");
            var otherApp = this.RunFinished(new EverliveProjectWizard(), "OtherApp", "apiKey", "key-2", "selectedTemplate", "Telerik Cloud App");

            Assert.Contains("new EverliveProviderSettings { ApiKey = \"key-1\", UserType = typeof(CloudUser) }", baseApp);
            Assert.Contains("new EverliveProviderSettings { ApiKey = \"key-2\" }", otherApp);
            // Both projects land in the one solution, in the order the wizards ran.
            Assert.Equal(new[] { "BaseApp", "OtherApp" }, ((HostSolution)this.vs.Solution).ProjectList.Select(p => p.Name));
            Assert.Contains("<RootNamespace>OtherApp</RootNamespace>", File.ReadAllText(Path.Combine(this.folder, "OtherApp", "OtherApp.csproj")));
        }

        [Fact]
        public void SynchronizationWizardsCarryTheirKeysIntoTheApp()
        {
            var everlive = this.RunFinished(new EverilveSynchronizationProjectWizard(), "TasksApp", "apiKey", "sync-key");
            var azure = this.RunFinished(new AzureMobileServiceSettingsWizard(), "AzureApp", "apiKey", "azure-key", "serviceUri", "http://127.0.0.1:1/");

            Assert.Contains("new EverliveProviderSettings { ApiKey = \"sync-key\"", everlive);
            Assert.Contains("public class Tasks : SynchronizableDataItem", File.ReadAllText(Path.Combine(this.folder, "TasksApp", "Tasks.cs")));
            Assert.Contains("new AzureProviderSettings { ApiKey = \"azure-key\", ServiceUri = \"http://127.0.0.1:1/\" }", azure);
        }

        /// <summary>
        /// Gives the wizard what its RunStarted keeps after its dialogs (WPF, not run here), calls RunFinished and returns the
        /// generated App.xaml.cs.
        /// </summary>
        private string RunFinished(IWizard wizard, string name, params string[] fields)
        {
            // Names and values alternate. The three fixed pairs come first, then the caller's
            // pairs, so fields must have an even count.
            var values = new object[] { "dte", this.vs, "destination", Path.Combine(this.folder, name), "projectName", name }.Concat(fields).ToArray();
            for (int i = 0; i < values.Length; i += 2)
            {
                // With these flags GetField finds no private field declared in a base class. A
                // missing name gives null and a NullReferenceException, so each name must match a
                // field of the wizard exactly.
                wizard.GetType().GetField((string)values[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wizard, values[i + 1]);
            }

            wizard.RunFinished();
            return File.ReadAllText(Path.Combine(this.folder, name, "App.xaml.cs"));
        }
    }
}
