/*
 * Runs the phone package's commands on copies of sample projects opened through PhoneSession, then
 * checks what each command leaves in the project files, the references and the host's list of
 * executed commands. Each test opens its own session, which installs the older 7.1 and 8.0
 * distributions and sites the package. A test then replaces the installed set through
 * PhoneData.Install before the step it checks. Where a result depends on what the package finds
 * when it is sited, the test sites a new VsPackage after changing the distributions. The
 * collection attribute keeps these tests from running in parallel with the other phone test
 * classes, which change the same static PhoneData state.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.WindowsPhone.VSPackage;
using Xunit;
using PhoneData = PhoneExtensionData.PhoneData;

namespace DeveloperTools.Tests.Phone
{
    /// <summary>
    /// The phone package loaded by the Visual Studio stand-in and its commands executed on copies of the sample phone projects.
    /// </summary>
    [Collection("PhoneExtension")]
    public class PhoneHostTests
    {
        /// <summary>
        /// Loading the package must list exactly two user options in this order and stamp a new
        /// update-check time. The upgrade notice must name a newer distribution only when it has
        /// the same phone version as the project's reference.
        /// </summary>
        [Fact]
        public void PackageLoad_OffersThePhoneOptionsChecksForUpdatesAndUpgradesWhenTheUserTakesTheNotice()
        {
            // The check time is reset to DateTime.MinValue first, so the later NotEqual passes
            // only if siting the package wrote a new time.
            const string LastUpdateCheck = "RCWP8LastOnlineUpdateCheck";
            // This settings object is separate from the package's, so the assertion reads back
            // what the package stored under the same key.
            var settings = new Telerik.WindowsPhone.VSX.UserSettings.UserSettings();
            settings.SetValue(LastUpdateCheck, DateTime.MinValue);
            using (var session = new PhoneSession("PhoneApp71"))
            {
                Assert.Equal(new[] { "WindowsPhoneShouldCheckForOnlineUpdates", "WindowsPhoneShouldUseInternalBuilds" }, session.Package.UserSettingOptions.Select(o => o.SettingId));
                Assert.NotEqual(DateTime.MinValue, settings.GetValue(LastUpdateCheck, DateTime.MinValue));
                // The project is not converted yet, so it references no distribution an upgrade
                // could replace.
                Assert.Null(session.Package.UpgradeMonitor.Notification);

                // Converting makes the project reference Older71, which later notices are compared
                // against.
                session.Exec(CommandIds.CommandName.ConvertProject);
                PhoneData.Install(PhoneSession.Older71, PhoneSession.Newer80);
                // The session's package was sited before this install, so a fresh package is sited
                // to make the upgrade monitor see the distributions installed now.
                var package = new VsPackage();
                ((Microsoft.VisualStudio.Shell.Interop.IVsPackage)package).SetSite(session.VisualStudio);
                Assert.Null(package.UpgradeMonitor.Notification); // a newer build of another phone version only

                PhoneData.Install(PhoneSession.Older71, PhoneSession.Newer71, PhoneSession.Newer80);
                package = new VsPackage();
                ((Microsoft.VisualStudio.Shell.Interop.IVsPackage)package).SetSite(session.VisualStudio);

                // Newer71 is later than the referenced Older71 and has the same phone version, so
                // this time a notice names it.
                Assert.Contains(PhoneSession.Newer71 + " is available for PhoneApp71", package.UpgradeMonitor.Notification);
                package.UpgradeMonitor.RequestUpdate();
                // Accepting the notice moves the project's core reference to Newer71.
                Assert.Equal(PhoneSession.Newer71, PhoneSession.Reference(session.Projects[0]).Version);
            }
        }

        /// <summary>
        /// Each Exec and Edit below changes the project, and the following IsEnabled queries must
        /// already reflect that change.
        /// </summary>
        [Fact]
        public void CommandState_FollowsThePhoneProductsRule()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                var project = session.Projects[0];
                // Before conversion, only Convert is offered; Configure and the context Upgrade
                // stay disabled.
                Assert.True(session.IsEnabled(CommandIds.CommandName.ConvertProject));
                Assert.False(session.IsEnabled(CommandIds.CommandName.ConfigureProject));
                Assert.False(session.IsEnabled(CommandIds.CommandName.UpgradeProjectContext));

                // After conversion, both Configure and Upgrade become enabled.
                session.Exec(CommandIds.CommandName.ConvertProject);
                Assert.True(session.IsEnabled(CommandIds.CommandName.ConfigureProjectContext));
                Assert.True(session.IsEnabled(CommandIds.CommandName.UpgradeProject));

                // Edit rewrites the file on disk rather than going through the host, and the next
                // query already sees the change.
                Edit(project, "<XapOutputs>true</XapOutputs>", "<XapOutputs>false</XapOutputs>"); // a phone class library
                Assert.False(session.IsEnabled(CommandIds.CommandName.ConfigureProject));
                // XapOutputs is restored so that the following check differs from a converted
                // application only in its project type.
                Edit(project, "<XapOutputs>false</XapOutputs>", "<XapOutputs>true</XapOutputs>");
                Edit(project, "{C089C8C0-30E0-4E22-80C0-CE093F111A43}", "{349c5851-65df-11da-9384-00065b846f21}"); // a web application
                Assert.False(session.IsEnabled(CommandIds.CommandName.ConvertProject));
                Assert.True(session.IsEnabled(CommandIds.CommandName.CreateProject));
            }
        }

        /// <summary>
        /// Each project must get the newest installed distribution of its own phone version, not
        /// the newest overall.
        /// </summary>
        [Fact]
        public void Convert_ReferencesTheNewestDistributionOfTheProjectsPhoneVersion()
        {
            using (var session = new PhoneSession("PhoneApp71", "PhoneApp80"))
            {
                PhoneData.Install(PhoneSession.Older71, PhoneSession.Newer71, PhoneSession.Older80, PhoneSession.Newer80);
                // Exec returns the command's HRESULT, and 0 is S_OK; the plain command acts on the
                // first project, which the session selected.
                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConvertProject));
                Assert.Equal(PhoneSession.Newer71, PhoneSession.Reference(session.Projects[0]).Version);

                // The context variant is run after selecting the second project, so it converts
                // that project.
                session.VisualStudio.Select(session.Projects[1]);
                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConvertProjectContext));
                // Newer80 is chosen although Newer71 is also installed, which shows the choice is
                // made per phone version.
                Assert.Equal(PhoneSession.Newer80, PhoneSession.Reference(session.Projects[1]).Version);
            }
        }

        /// <summary>
        /// A project whose references point at its own copies of installed assemblies must be
        /// repointed to a copy kept under the solution folder.
        /// </summary>
        [Fact]
        public void Configure_RedirectsAProjectsOwnCopyToTheSolutionsCopyOfTheInstalledDistribution()
        {
            using (var session = new PhoneSession("PhoneApp80"))
            {
                var project = session.Projects[0];
                string installed = Path.Combine(PhoneData.Distribution(PhoneSession.Older80), "Binaries", "WindowsPhone");
                string own = Path.Combine(Path.GetDirectoryName(project.FullName), "Lib");
                Directory.CreateDirectory(own);
                // Both assemblies are copied from the installed Older80 distribution into the
                // project's Lib folder and referenced from there, so no reference points into the
                // installed distribution.
                foreach (string name in new[] { "Telerik.Windows.Core.dll", "Telerik.Windows.Controls.Primitives.dll" })
                {
                    File.Copy(Path.Combine(installed, name), Path.Combine(own, name));
                    ((VSLangProj.VSProject)project.Object).References.Add(Path.Combine(own, name));
                }

                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConfigureProject));

                // The solution's copy is expected in RCWP under the solution folder, in a
                // subfolder named after the distribution version.
                string copy = Path.Combine(session.SolutionFolder, "RCWP", PhoneSession.Older80);
                Assert.Equal(Path.Combine(copy, "Telerik.Windows.Core.dll"), PhoneSession.Reference(project).Path);
                Assert.Equal(Path.Combine(copy, "Telerik.Windows.Controls.Primitives.dll"), PhoneSession.Reference(project, "Telerik.Windows.Controls.Primitives").Path);
                // Configure also copies the design-time assembly into a Design subfolder next to
                // the referenced ones.
                Assert.True(File.Exists(Path.Combine(copy, "Design", "Telerik.Windows.Controls.Primitives.Design.dll")));
            }
        }

        /// <summary>
        /// Configuring a project whose referenced distribution is no longer installed must still
        /// succeed while leaving everything as it was.
        /// </summary>
        [Fact]
        public void Configure_WithTheProjectsDistributionUninstalled_ChangesNothing()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                session.Exec(CommandIds.CommandName.ConvertProject);
                string before = File.ReadAllText(session.Projects[0].FullName);
                // Installing only Newer71 removes Older71, the distribution the conversion
                // referenced.
                PhoneData.Install(PhoneSession.Newer71);

                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConfigureProject));

                // The project file must match byte for byte, and no RCWP folder may be created.
                Assert.Equal(before, File.ReadAllText(session.Projects[0].FullName));
                Assert.False(Directory.Exists(Path.Combine(session.SolutionFolder, "RCWP")));
            }
        }

        /// <summary>
        /// A single Upgrade command must move every converted project, each to the newest
        /// distribution of its own phone version.
        /// </summary>
        [Fact]
        public void Upgrade_MovesEachProjectToTheNewestDistributionOfItsPhoneVersion()
        {
            using (var session = new PhoneSession("PhoneApp71", "PhoneApp80"))
            {
                session.Exec(CommandIds.CommandName.ConvertProject);
                // A second reference from Older71 is added, so the test also checks that
                // references other than the core one are moved.
                string older71 = Path.Combine(PhoneData.Distribution(PhoneSession.Older71), "Binaries", "WindowsPhone");
                ((VSLangProj.VSProject)session.Projects[0].Object).References.Add(Path.Combine(older71, "Telerik.Windows.Controls.Primitives.dll"));
                // The second project stays selected when Upgrade runs, yet both projects are
                // checked afterwards.
                session.VisualStudio.Select(session.Projects[1]);
                session.Exec(CommandIds.CommandName.ConvertProject);
                PhoneData.Install(PhoneSession.Older71, PhoneSession.Newer71, PhoneSession.Older80, PhoneSession.Newer80);

                Assert.Equal(0, session.Exec(CommandIds.CommandName.UpgradeProject));

                Assert.Equal(PhoneSession.Newer71, PhoneSession.Reference(session.Projects[0]).Version);
                Assert.Equal(PhoneSession.Newer71, PhoneSession.Reference(session.Projects[0], "Telerik.Windows.Controls.Primitives").Version);
                Assert.Equal(PhoneSession.Newer80, PhoneSession.Reference(session.Projects[1]).Version);
            }
        }

        /// <summary>
        /// Both commands must open the host's dialogs through named host commands, and the host's
        /// command record must show them in this order.
        /// </summary>
        [Fact]
        public void CreateProjectAndAddScenario_OpenTheHostsNewProjectAndAddNewItemDialogs()
        {
            using (var session = new PhoneSession("PhoneApp71"))
            {
                Assert.Equal(0, session.Exec(CommandIds.CommandName.CreateProject));
                // The project is converted before the scenario command is run on it.
                session.Exec(CommandIds.CommandName.ConvertProject);
                Assert.Equal(0, session.Exec(CommandIds.CommandName.AddRadControlsScenarioContext));

                Assert.Equal(new[] { "File.NewProject", "Project.AddNewItem" }, session.VisualStudio.ExecutedCommands.Select(x => x.Key));
                Assert.Contains("\"Telerik C# Windows Phone Application\"", session.VisualStudio.ExecutedCommands[0].Value);
                // The scenario command passes the Pages category and the About template as the
                // dialog's arguments.
                Assert.Equal("/category:\"Pages\" /template:\"About\"", session.VisualStudio.ExecutedCommands[1].Value);
            }
        }

        /// <summary>
        /// Every occurrence of oldText is replaced in the file on disk. If the text is absent, the
        /// file is written back unchanged.
        /// </summary>
        private static void Edit(VisualStudioHost.HostProject project, string oldText, string newText) =>
            File.WriteAllText(project.FullName, File.ReadAllText(project.FullName).Replace(oldText, newText));
    }
}
