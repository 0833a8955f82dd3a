using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using VisualStudioHost;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The host's project template rules: the replacements (standard, custom parameters, pairs appended to the file name), the
    /// wizard calls in Visual Studio's order, and a cancel that leaves nothing behind.
    /// </summary>
    [Collection("MvcExtension")]
    public class HostTemplateTests : IDisposable
    {
        /// <summary>
        /// The project and Program.cs have parameters replaced. The Code folder maps to Source,
        /// Program.cs is renamed to the safe project name, Skipped.txt is offered to the wizard,
        /// and two custom parameters are defined.
        /// </summary>
        private const string Template = @"<VSTemplate Version=""3.0.0"" Type=""Project"" xmlns=""http://schemas.microsoft.com/developer/vstemplate/2005"">
  <TemplateData><Name>Sample App</Name><ProjectType>CSharp</ProjectType></TemplateData>
  <TemplateContent>
    <Project File=""App.csproj"" ReplaceParameters=""true"">
      <Folder Name=""Code"" TargetFolderName=""Source""><ProjectItem ReplaceParameters=""true"" TargetFileName=""$safeprojectname$.cs"">Program.cs</ProjectItem></Folder>
      <ProjectItem>Skipped.txt</ProjectItem>
    </Project>
    <CustomParameters><CustomParameter Name=""$Key$"" Value=""custom"" /><CustomParameter Name=""$Other$"" Value=""template"" /></CustomParameters>
  </TemplateContent>
  <WizardExtension><Assembly>DeveloperTools.Tests</Assembly><FullClassName>DeveloperTools.Tests.Mvc.RecordingWizard</FullClassName></WizardExtension>
</VSTemplate>";

        private readonly string work = Path.Combine(Path.GetTempPath(), "HostTemplateTest-" + Guid.NewGuid().ToString("N"));
        private readonly VisualStudio visualStudio;

        public HostTemplateTests()
        {
            // The CSharp folder in the path is what lets lookup by language succeed for CSharp and
            // fail for VisualBasic.
            string folder = Path.Combine(this.work, "Templates", "CSharp", "Samples", "Sample");
            Directory.CreateDirectory(Path.Combine(folder, "Code"));
            File.WriteAllText(Path.Combine(folder, "Sample.vstemplate"), Template);
            File.WriteAllText(Path.Combine(folder, "App.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Compile Include=\"Source\\$safeprojectname$.cs\" /></ItemGroup></Project>");
            // Every placeholder kind appears here: standard, custom, appended and unknown to the
            // template.
            File.WriteAllText(Path.Combine(folder, "Code", "Program.cs"), "namespace $safeprojectname$ { } // $projectname$ $Key$ $Other$ $Extra$ $targetframeworkversion$");
            File.WriteAllText(Path.Combine(folder, "Skipped.txt"), "skipped");
            this.visualStudio = new VisualStudio(Path.Combine(this.work, "Work.sln"));
            this.visualStudio.ProjectTemplateFolders.Add(Path.Combine(this.work, "Templates"));
            // xUnit creates a new class instance per test, so this static state is reset before
            // each test.
            RecordingWizard.Calls.Clear();
            RecordingWizard.CancelIn = null;
        }

        [Fact]
        public void AddFromTemplate_MakesTheReplacementsAndCallsTheWizardInVisualStudiosOrder()
        {
            var solution = (EnvDTE80.Solution2)this.visualStudio.Solution;
            string template = solution.GetProjectTemplate("Sample.zip", "CSharp");
            // The template is found both by its zip name and by its Name element.
            Assert.Equal(template, solution.GetProjectTemplate("Sample App", "CSharp"));
            Assert.Throws<FileNotFoundException>(() => solution.GetProjectTemplate("Sample.zip", "VisualBasic"));

            string destination = Path.Combine(this.work, "My App");
            // Pairs after || override custom parameters ($Other$ becomes appended). Each pair
            // splits at its first =, so $Extra$ gets a=b. AddFromTemplate returns null.
            Assert.Null(solution.AddFromTemplate(template + "||$Other$=appended||$Extra$=a=b", destination, "My App", false));

            // Tracing the output: My App becomes the safe name My_App in the namespace and file
            // name, $projectname$ keeps the space, and $targetframeworkversion$ becomes 4.5.
            Assert.Equal("namespace My_App { } // My App custom appended a=b 4.5", File.ReadAllText(Path.Combine(destination, "Source", "My_App.cs")));
            Assert.False(File.Exists(Path.Combine(destination, "Skipped.txt")));
            var project = Assert.Single(this.visualStudio.Solution.Projects.Cast<Project>());
            // The project file is renamed from App.csproj to the project name.
            Assert.Equal(Path.Combine(destination, "My App.csproj"), project.FullName);
            // ShouldAddProjectItem receives the template-relative path, while
            // ProjectItemFinishedGenerating receives the generated name. BeforeOpeningFile is
            // never called.
            Assert.Equal(
                new[] { "RunStarted My_App", "ShouldAddProjectItem Code\\Program.cs", "ProjectItemFinishedGenerating My_App.cs", "ShouldAddProjectItem Skipped.txt", "ProjectFinishedGenerating My App", "RunFinished" },
                RecordingWizard.Calls);
        }

        [Fact]
        public void AddFromTemplate_CancelledByTheWizardLeavesNothingBehind()
        {
            var solution = (EnvDTE80.Solution2)this.visualStudio.Solution;
            string destination = Path.Combine(this.work, "App");
            // Record throws at the first call whose text starts with this prefix.
            RecordingWizard.CancelIn = "ProjectFinishedGenerating";

            Assert.Throws<WizardCancelledException>(() => solution.AddFromTemplate(solution.GetProjectTemplate("Sample", "CSharp"), destination, "App", false));

            // The cancel removes the created folder and the project.
            Assert.False(Directory.Exists(destination));
            Assert.Empty(this.visualStudio.Solution.Projects.Cast<Project>());
            Assert.DoesNotContain("RunFinished", RecordingWizard.Calls);
        }

        public void Dispose()
        {
            Directory.Delete(this.work, true);
        }
    }

    /// <summary>
    /// A template's wizard that records the host's calls, refuses Skipped.txt, and cancels in the step named by CancelIn.
    /// </summary>
    public class RecordingWizard : IWizard
    {
        /// <summary>
        /// The host creates the wizard itself, so the calls are collected in a static list that the
        /// tests can read.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Null disables cancelling, because Record then checks for the prefix -, which no recorded
        /// call starts with.
        /// </summary>
        public static string CancelIn { get; set; }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams) =>
            this.Record("RunStarted " + replacementsDictionary["$safeprojectname$"]);

        public bool ShouldAddProjectItem(string filePath)
        {
            this.Record("ShouldAddProjectItem " + filePath);
            // An ordinal match on the template-relative path refuses only the top-level
            // Skipped.txt.
            return filePath != "Skipped.txt";
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem) => this.Record("ProjectItemFinishedGenerating " + projectItem.Name);

        public void ProjectFinishedGenerating(Project project) => this.Record("ProjectFinishedGenerating " + project.Name);

        public void BeforeOpeningFile(ProjectItem projectItem) => this.Record("BeforeOpeningFile " + projectItem.Name);

        public void RunFinished() => this.Record("RunFinished");

        private void Record(string call)
        {
            // The check runs before recording, so the cancelled step never appears in Calls.
            if (call.StartsWith(CancelIn ?? "-", StringComparison.Ordinal))
            {
                throw new WizardCancelledException();
            }

            Calls.Add(call);
        }
    }
}
