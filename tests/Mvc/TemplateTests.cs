/*
 * Creates projects from the extension's templates through the session's host object, then checks
 * the new project's files and Kendo.Mvc reference. xUnit builds a new class instance for each
 * test, so each test gets its own HostSession. Dispose clears the static wizard choices, the
 * cancel page and the MVC 4 runtime variable before disposing the session. Tests first set the
 * host version, the installed distribution and the wizard answers. They then either run the
 * CreateProject command or call AddFromTemplate, and find the result by project name.
 */
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using Telerik.KendoUI.Mvc.VSPackage;
using Telerik.VSX.VSPackage;
using Telerik.VSX.WizardEngine.UI;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The extension's project templates run by the Visual Studio stand-in: Create project through the New Project dialog, the
    /// full and simplified templates, the simplified wizard as a template's own wizard, and the user's cancel.
    /// </summary>
    [Collection("MvcExtension")]
    public class TemplateTests : IDisposable
    {
        /// <summary>
        /// Holds the MVC 4 runtime folder for the full-template test, and is cleared in Dispose.
        /// </summary>
        private const string Mvc4RuntimeVariable = "TELERIK_VSX_REGISTRY_AspNetMVC4RuntimeFolder";
        private readonly HostSession session = new HostSession();

        [Fact]
        public void CreateProject_TheNewProjectDialogCreatesAConfiguredMvc5RazorProject()
        {
            // The dialog's name and location decide where the new project's folder is created.
            this.session.VisualStudio.NewProjectDialog.ProjectName = "ShopSite";
            this.session.VisualStudio.NewProjectDialog.Location = this.session.Work;
            WizardForm.UserChoices["SkinName"] = "silver";
            Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution); // holds MVC 4 and 5 builds

            // Exec returns 0 once the dialog and the wizard have run and the project exists.
            Assert.Equal(0, this.session.Exec(CommandIds.CommandName.CreateProject));

            Assert.Equal(2, this.session.VisualStudio.Solution.Projects.Cast<Project>().Count()); // the outer template only runs its wizard
            // Single fails if no project, or more than one, has this name.
            Project project = this.NewProject("ShopSite");
            Assert.Equal("2015.2.805.545", Kendo(project).Version); // the build of the chosen MVC version
            // The project file must carry the MVC 5 assembly version.
            Assert.Contains("Version=5.2.3.0", this.Read("ShopSite", "ShopSite.csproj"));
            Assert.Contains("namespace ShopSite.Controllers", this.Read("ShopSite", "Controllers", "HomeController.cs"));
            Assert.True(File.Exists(Path.Combine(this.session.Work, "ShopSite", "Scripts", "kendo", "2015.2.805", "kendo.all.min.js")));
            Assert.True(File.Exists(Path.Combine(this.session.Work, "ShopSite", "Views", "Shared", "EditorTemplates", "Date.cshtml")));
            Assert.Contains("kendo.silver.min.css", this.Read("ShopSite", "Views", "Shared", "_Layout.cshtml"));
            // The extension must have flagged that it should handle the next solution-opened
            // event.
            Assert.True(SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent);
        }

        [Fact]
        public void FullTemplate_UnfoldsTheMvc4TemplateOfTheHostVersionAndConfiguresItsMasterPage()
        {
            // The host version is written into the project file's VisualStudioVersion.
            this.session.VisualStudio.Version = "12.0";
            Environment.SetEnvironmentVariable(Mvc4RuntimeVariable, "/mvc4");
            Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.Mvc4Distribution);
            // Preset wizard answers: MVC 4 with ASPX views, so the master page is Site.Master
            // rather than a Razor layout.
            WizardForm.UserChoices["TargetMVCVersion"] = "Mvc4";
            WizardForm.UserChoices["SelectedViewEngine"] = "Aspx";

            this.AddFromTemplate("Telerik C# MVC Web Application", "Mvc4Site");

            Project project = this.NewProject("Mvc4Site");
            Assert.Equal("2014.3.1119.440", Kendo(project).Version);
            string projectFile = this.Read("Mvc4Site", "Mvc4Site.csproj");
            Assert.Contains("Version=4.0.0.0", projectFile);
            Assert.Contains(">12.0</VisualStudioVersion>", projectFile);
            Assert.Contains("kendo.default.min.css", this.Read("Mvc4Site", "Views", "Shared", "Site.Master"));
        }

        [Fact]
        public void SimplifiedTemplate_UnfoldsTheMvc4TemplateOfTheHostVersion()
        {
            this.session.VisualStudio.Version = "11.0";
            Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.Mvc4Distribution);

            this.AddFromTemplate("KendoUIMvcSimplifiedWebApplication.zip", "Mvc4Simple");

            Project project = this.NewProject("Mvc4Simple");
            Assert.Equal("2014.3.1119.440", Kendo(project).Version);
            Assert.Contains(">11.0</VisualStudioVersion>", this.Read("Mvc4Simple", "Mvc4Simple.csproj"));
            Assert.Contains("kendo.default.min.css", this.Read("Mvc4Simple", "Views", "Shared", "_Layout.cshtml"));
        }

        [Fact]
        public void SimplifiedWizard_ConfiguresTheProjectOfItsOwnTemplateWhenTheRunFinishes()
        {
            Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.Mvc4Distribution);

            this.AddFromTemplate("Telerik C# MVC 4 Web Application (ASPX)", "AspxSite");

            Project project = this.NewProject("AspxSite");
            Assert.Equal("2014.3.1119.440", Kendo(project).Version);
            Assert.Contains("Version=4.0.0.0", this.Read("AspxSite", "AspxSite.csproj"));
            Assert.Contains("kendo.default.min.css", this.Read("AspxSite", "Views", "Shared", "Site.Master"));
        }

        [Fact]
        public void CreateProject_CancelledByTheUserCreatesNothing()
        {
            this.session.VisualStudio.NewProjectDialog.ProjectName = "ShopSite";
            this.session.VisualStudio.NewProjectDialog.Location = this.session.Work;
            // The wizard cancels when it reaches the Settings page.
            WizardForm.CancelOnPage = "Settings";

            // Cancelling still returns 0, so the effects are checked instead.
            Assert.Equal(0, this.session.Exec(CommandIds.CommandName.CreateProject));

            Assert.True(this.session.VisualStudio.NewProjectDialog.Cancelled);
            Assert.False(Directory.Exists(Path.Combine(this.session.Work, "ShopSite")));
            // Only one project, the one that was there before, remains in the solution.
            Assert.Single(this.session.VisualStudio.Solution.Projects.Cast<Project>());
        }

        /// <summary>
        /// Resets the process-wide state the tests set, then disposes the session.
        /// </summary>
        public void Dispose()
        {
            WizardForm.UserChoices.Clear();
            WizardForm.CancelOnPage = null;
            Environment.SetEnvironmentVariable(Mvc4RuntimeVariable, null);
            this.session.Dispose();
        }

        private static VSLangProj.Reference Kendo(Project project) => ((VSLangProj.VSProject)project.Object).References.Find("Kendo.Mvc");

        /// <summary>
        /// Creates a project from the installed template as Visual Studio's automation model does.
        /// </summary>
        private void AddFromTemplate(string template, string projectName)
        {
            // The template is looked up by its name for the CSharp language, and false for
            // Exclusive adds the project to the open solution instead of closing it.
            var solution = (EnvDTE80.Solution2)this.session.VisualStudio.Solution;
            solution.AddFromTemplate(solution.GetProjectTemplate(template, "CSharp"), Path.Combine(this.session.Work, projectName), projectName, false);
        }

        private Project NewProject(string name) => this.session.VisualStudio.Solution.Projects.Cast<Project>().Single(x => x.Name == name);

        /// <summary>
        /// Joins the session's work folder with the given path parts and reads that file as text.
        /// </summary>
        private string Read(params string[] path) => File.ReadAllText(Path.Combine(new[] { this.session.Work }.Concat(path).ToArray()));
    }
}
