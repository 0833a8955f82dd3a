/*
 * Unfolds the phone project and item templates through the host's New Project and Add New Item
 * dialogs, through ProjectItems.AddFromTemplate and through the template wizard called directly.
 * It then checks the files written into the session's folder. Before each step, the tests set the
 * dialog's location and names, the host's edition or version, and the installed distributions the
 * unfolding reads. Some tests also read or set static state shared with the wizard code, such as
 * tracked templates, the flags set on project creation, the wizard's user choices and the
 * configurator handed to VSTemplateWizard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.VSPackage;
using Telerik.VSX.WizardEngine.ScenarioManagement;
using Telerik.VSX.WizardEngine.UI;
using Telerik.WindowsPhone.VSPackage;
using Telerik.WindowsPhone.VSTemplateWizards;
using Telerik.WindowsPhone.VSX.ProjectConfigurators;
using Xunit;
using PhoneData = PhoneExtensionData.PhoneData;

namespace DeveloperTools.Tests.Phone
{
    /// <summary>
    /// The phone templates (014) through the host's New Project and Add New Item dialogs and its template support.
    /// </summary>
    [Collection("PhoneExtension")]
    public class PhoneTemplateTests
    {
        /// <summary>
        /// Two projects are created in turn, each with only one distribution installed, and both
        /// must reference that distribution with the matching profile.
        /// </summary>
        [Fact]
        public void CreateProject_UnfoldsTheInnerTemplateOfTheChosenPhoneVersionAndReferencesItsDistribution()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                // New projects go into the session folder, so Dispose removes them as well.
                session.VisualStudio.NewProjectDialog.Location = session.SolutionFolder;
                // Each run holds the project name, the only distribution to install and the
                // expected TargetFrameworkProfile.
                foreach (var run in new[] { new[] { "Phone71", PhoneSession.Newer71, "WindowsPhone71" }, new[] { "Phone80", PhoneSession.Older80, "WindowsPhone8" } })
                {
                    PhoneData.Install(run[1]);
                    session.VisualStudio.Edition = run[0] == "Phone80" ? "PD Express" : "Professional"; // an edition whose wizards resolve assemblies
                    session.VisualStudio.NewProjectDialog.ProjectName = run[0];
                    Assert.Equal(0, session.Exec(CommandIds.CommandName.CreateProject));

                    // The project just created is taken to be the last one in the solution's list.
                    var project = ((VisualStudioHost.HostSolution)session.VisualStudio.Solution).ProjectList.Last();
                    Assert.Equal(Path.Combine(session.SolutionFolder, run[0], run[0] + ".csproj"), project.FullName);
                    Assert.Equal(run[1], PhoneSession.Reference(project).Version);
                    string projectFile = session.ReadFile(run[0] + "/" + run[0] + ".csproj");
                    Assert.Contains("<TargetFrameworkProfile>" + run[2] + "</TargetFrameworkProfile>", projectFile);
                    Assert.Contains("<Reference Include=\"mscorlib.extensions\" />", projectFile);
                    Assert.Contains("namespace " + run[0], session.ReadFile(run[0] + "/MainPage.xaml.cs"));
                }

                // Only the 7.1 manifest gets the camera capability; the 8.0 manifest gets platform
                // version 8.0 instead.
                Assert.Contains("ID_CAP_ISV_CAMERA", session.ReadFile("Phone71/Properties/WMAppManifest.xml"));
                Assert.Contains("AppPlatformVersion=\"8.0\"", session.ReadFile("Phone80/Properties/WMAppManifest.xml"));
                Assert.DoesNotContain("ID_CAP_ISV_CAMERA", session.ReadFile("Phone80/Properties/WMAppManifest.xml"));
                // Creating the project adds a tracking entry for host 11.0 and sets the static
                // prompt and solution-opened flags.
                Assert.Contains("RCWP8, CSharp, 11.0", TemplateWizardBase.TrackedProjectTemplates);
                Assert.True(SolutionEventsSynchtonizer.Instance.ShouldHandleSoulutionOpenedEvent);
                Assert.True(Telerik.VSX.Shell.Helpers.PromptHelper.IsPromptShown);
            }
        }

        [Fact]
        public void CreateProject_WithNoDistributionOfASupportedVersion_IsCancelledLeavingNothing()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                // With no arguments, Install leaves no distribution installed.
                PhoneData.Install();
                session.VisualStudio.NewProjectDialog.Location = session.SolutionFolder;
                session.VisualStudio.NewProjectDialog.ProjectName = "Phone";

                // The command still returns S_OK; the cancellation appears only in the dialog's
                // state.
                Assert.Equal(0, session.Exec(CommandIds.CommandName.CreateProject));

                Assert.True(session.VisualStudio.NewProjectDialog.Cancelled);
                Assert.False(Directory.Exists(Path.Combine(session.SolutionFolder, "Phone")));
                // The solution still holds only the sample project opened by the session.
                Assert.Single(((VisualStudioHost.HostSolution)session.VisualStudio.Solution).ProjectList);
            }
        }

        [Fact]
        public void InnerProjectWizard_AddsTheReplacementsOfThePhoneVersion()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                // The configurator below is given 7.0 as its starting version and all three
                // versions as allowed.
                var all = new List<Version> { new Version(7, 0), new Version(7, 1), new Version(8, 0) };
                // For each distribution version, the expected values are the profile, the platform
                // version, the mscorlib.extensions reference and a text the capabilities must
                // contain.
                var expected = new Dictionary<string, string[]>
                {
                    ["2015.1.225.70"] = new[] { "WindowsPhone", "7.0", string.Empty, string.Empty },
                    [PhoneSession.Older71] = new[] { "WindowsPhone71", "7.1", "<Reference Include=\"mscorlib.extensions\" />", "ID_CAP_ISV_CAMERA" },
                    [PhoneSession.Older80] = new[] { "WindowsPhone8", "8.0", "<Reference Include=\"mscorlib.extensions\" />", string.Empty },
                };
                foreach (var version in expected)
                {
                    // Only that one distribution is installed for each pass, so the replacements
                    // must follow its phone version.
                    PhoneData.Install(version.Key);
                    var configurator = new NewProjectConfigurator(session.VisualStudio, all[0], all);
                    // Collecting data must succeed before the configurator is handed to the wizard
                    // through the static setter.
                    Assert.True(configurator.TryCollectData());
                    VSTemplateWizard.SetProjectConfigurator(configurator);
                    var replacements = new Dictionary<string, string>();

                    // RunStarted fills the dictionary it is given with the template replacements.
                    new VSTemplateWizard().RunStarted(session.VisualStudio, replacements, WizardRunKind.AsNewProject, new object[0]);

                    Assert.Equal(version.Value.Take(3), new[] { "$targetframeworkprofile$", "$app_platformversion$", "$mscorlibExtensionReference$" }.Select(k => replacements[k]));
                    // The capabilities text must be empty exactly when an empty string is
                    // expected. This carries the 7.0 and 8.0 cases, because Contains with an empty
                    // string always passes.
                    Assert.Equal(version.Value[3].Length == 0, replacements["$wp7dot1capabilities$"].Length == 0);
                    Assert.Contains(version.Value[3], replacements["$wp7dot1capabilities$"]);
                }
            }
        }

        [Fact]
        public void AddScenario_TheAddNewItemDialogUnfoldsTheScenarioIntoTheSelectedFolderWithItsNamespace()
        {
            using (var session = new PhoneSession("PhoneApp71", "PhoneApp80"))
            {
                var project = session.Projects[0];
                session.Exec(CommandIds.CommandName.ConvertProject);
                // The Pages folder is selected, so the scenario unfolds there and its namespace
                // gets .Pages added.
                session.VisualStudio.Select(project.ProjectItems.Item("Pages"));
                session.VisualStudio.AddNewItemDialog.ItemName = "AboutPage.xaml";

                Assert.Equal(0, session.Exec(CommandIds.CommandName.AddRadControlsScenarioContext));

                Assert.Contains("namespace PhoneApp71.Pages", session.ReadFile("PhoneApp71/Pages/AboutPage.xaml.cs"));
                string page = session.ReadFile("PhoneApp71/Pages/AboutPage.xaml");
                Assert.Contains("x:Class=\"PhoneApp71.Pages.AboutPage\"", page);
                // The page refers to the phone controls assembly at version 7.0.0.0.
                Assert.Contains("Microsoft.Phone.Controls 7.0.0.0", page);
                Assert.Contains("<Compile Include=\"Pages\\AboutPage.xaml.cs\" />", session.ReadFile("PhoneApp71/PhoneApp71.csproj"));
                Assert.Contains("<Page Include=\"Pages\\AboutPage.xaml\" />", session.ReadFile("PhoneApp71/PhoneApp71.csproj"));
                Assert.False(File.Exists(Path.Combine(session.SolutionFolder, "PhoneApp71", "Pages", "ReadMe.txt"))); // not for host 11.0

                session.VisualStudio.Select(project);
                var about = Path.Combine(PhoneSession.ItemTemplates, "CSharp", "Pages", "About", "About.vstemplate");
                // With the project root selected, the text after || sets $SelectedListViewItem$ to
                // Settings, and the item unfolds at the root with the root namespace.
                project.ProjectItems.AddFromTemplate(about + "||$SelectedListViewItem$=Settings", "SettingsPage.xaml");
                // Carriage returns are removed, so the line-end check also works on files with
                // CRLF endings.
                Assert.Contains("namespace PhoneApp71\n", session.ReadFile("PhoneApp71/SettingsPage.xaml.cs").Replace("\r", string.Empty));

                // An 8.0 project as the 8.0 SDK writes it, with no Microsoft.Phone.Controls reference; the user picks Settings in the preview.
                session.VisualStudio.Select(session.Projects[1]);
                session.Exec(CommandIds.CommandName.ConvertProject);
                session.VisualStudio.Select(session.Projects[1].ProjectItems.Item("Pages"));
                // The Settings choice is preset in the static user choices; finally clears them,
                // so a failing assert does not leak the choice into later tests.
                WizardForm.UserChoices[PreviewScenarioWizardDataCollector.SelectedScenarioKey] = "Settings";
                try
                {
                    // The plain command runs with the second project's Pages folder selected.
                    Assert.Equal(0, session.Exec(CommandIds.CommandName.AddRadControlsScenario));
                }
                finally
                {
                    WizardForm.UserChoices.Clear();
                }

                Assert.Contains("namespace PhoneApp80.Pages", session.ReadFile("PhoneApp80/Pages/SettingsPage.xaml.cs"));
                Assert.Contains("<Page Include=\"Pages\\SettingsPage.xaml\" />", session.ReadFile("PhoneApp80/PhoneApp80.csproj"));
            }
        }

        [Fact]
        public void SimplifiedEntryPoint_UnfoldsTheNamedScenarioWithoutThePreview()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                var project = session.Projects[0];
                var simplified = Path.Combine(PhoneSession.ItemTemplates, "CSharp", "Pages", "AboutSimplified", "AboutSimplified.vstemplate");
                // Added without a parameter at the project root, the simplified template unfolds
                // with the root namespace.
                project.ProjectItems.AddFromTemplate(simplified, "AboutPage.xaml");
                session.VisualStudio.Select(project.ProjectItems.Item("Pages"));
                // Added through the Pages folder with $ScenarioName$ set to Settings, the page
                // gets the folder's namespace.
                project.ProjectItems.Item("Pages").ProjectItems.AddFromTemplate(simplified + "||$ScenarioName$=Settings", "SettingsPage.xaml");

                Assert.Contains("namespace PhoneApp71\n", session.ReadFile("PhoneApp71/AboutPage.xaml.cs").Replace("\r", string.Empty));
                Assert.Contains("namespace PhoneApp71.Pages", session.ReadFile("PhoneApp71/Pages/SettingsPage.xaml.cs"));
            }
        }

        [Fact]
        public void ItemWizard_KeepsAFileThatExistsAndAddsTheReadMeOnlyForOtherHosts()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                var project = session.Projects[0];
                // The host version is switched to 12.0, so the ReadMe that is skipped for 11.0 is
                // written here.
                session.VisualStudio.Version = "12.0";
                // The scenario template is taken from the build output's ControlScenarios folder
                // rather than from the item templates.
                string scenario = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Telerik.WindowsPhone.VSX", "ControlScenarios", "Pages", "About", "AboutPage.vstemplate");
                string own = Path.Combine(session.SolutionFolder, "PhoneApp71", "AboutPage.xaml.cs");
                // A code-behind file already exists with the user's text before the template is
                // added.
                File.WriteAllText(own, "// the user's own");

                project.ProjectItems.AddFromTemplate(scenario, "AboutPage.xaml");

                // The existing file keeps its text while the page itself is still written, and the
                // ReadMe names the page.
                Assert.Equal("// the user's own", File.ReadAllText(own));
                Assert.True(File.Exists(Path.Combine(session.SolutionFolder, "PhoneApp71", "AboutPage.xaml")));
                Assert.Contains("is AboutPage.xaml", session.ReadFile("PhoneApp71/ReadMe.txt"));
            }
        }
    }
}
