/*
 * Drives the MVC extension's package through HostSession. Each test opens a session on the sample
 * project, runs commands by id through Exec or QueryStatus, then checks the project's Kendo.Mvc
 * reference, its files and its layout. Wizard answers come from the static WizardForm.UserChoices,
 * which tests fill and then clear in finally blocks. Distributions are chosen through a
 * process-wide environment variable. Both are shared state, so the class sits in the MvcExtension
 * collection, whose tests xUnit runs one at a time. KendoReference looks the reference up again
 * after each step.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.KendoUI.Mvc.VSPackage;
using Telerik.VSX.WizardEngine.UI;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The host-level jobs: the package loaded by the Visual Studio stand-in and its commands executed on the sample project.
    /// </summary>
    [Collection("MvcExtension")]
    public class HostTests
    {
        /// <summary>
        /// QueryStatus returns flag bits, so the checks mask with these: a status of 3 has both the
        /// Supported and the Enabled bit.
        /// </summary>
        private const uint Supported = 1; // OLECMDF_SUPPORTED
        private const uint Enabled = 2; // OLECMDF_ENABLED
        private const int NotSupported = unchecked((int)0x80040100); // OLECMDERR_E_NOTSUPPORTED

        [Fact]
        public void PackageLoad_RegistersTheCommandsEnabledOnlyForASupportedSelectedProject()
        {
            // The last-check time is set to the earliest date before the session loads the
            // package, so a later value proves that the load ran the online update check and
            // stored its time.
            const string LastUpdateCheck = "KENDOUIMVCLastOnlineUpdateCheck";
            var settings = new Telerik.KendoUI.Mvc.VSX.UserSettings.UserSettings();
            settings.SetValue(LastUpdateCheck, DateTime.MinValue);
            using (var session = new HostSession())
            {
                // Every value of the enum must report the Supported bit, whether or not the
                // command is enabled.
                foreach (CommandIds.CommandName id in Enum.GetValues(typeof(CommandIds.CommandName)))
                {
                    Assert.Equal(Supported, session.QueryStatus(id) & Supported);
                }

                // The options must be exactly these two setting ids, in this order.
                Assert.Equal(new[] { "KendoUIMvcShouldCheckForOnlineUpdates", "KendoUIMvcShouldUseInternalBuilds" }, session.Package.UserSettingOptions.Select(o => o.SettingId));
                Assert.NotEqual(DateTime.MinValue, settings.GetValue(LastUpdateCheck, DateTime.MinValue));
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);

                // With nothing passed to Select, Convert must not be enabled.
                session.VisualStudio.Select();
                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);

                // The project is selected again first, so the disabled state that follows comes
                // from the edited project file and not from the selection.
                session.VisualStudio.Select(session.Project);
                string projectFile = session.Project.FullName; // made a project that is no web application
                // Deleting the GUID together with its trailing semicolon rewrites the file on
                // disk, and Convert must then report disabled.
                File.WriteAllText(projectFile, File.ReadAllText(projectFile).Replace("{349c5851-65df-11da-9384-00065b846f21};", string.Empty));
                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);
            }
        }

        [Fact]
        public void PackageLoad_OffersTheNewerDistributionAndUpgradesWhenTheUserTakesIt()
        {
            using (var session = new HostSession())
            {
                // Convert first gives the project a Kendo.Mvc reference to the distribution's
                // assembly, which is then copied into the packages layout.
                session.Exec(CommandIds.CommandName.ConvertProject);
                string nuget = Path.Combine(session.ProjectFolder, "packages", "Kendo.Mvc.2015.1.224", "lib", "net45", "Kendo.Mvc.dll"); // from a NuGet folder
                Directory.CreateDirectory(Path.GetDirectoryName(nuget));
                // The copy reads the reference's Path before Remove, because afterwards Find
                // returns null for Kendo.Mvc.
                File.Copy(KendoReference(session).Path, nuget);
                KendoReference(session).Remove();
                ((VSLangProj.VSProject)session.Project.Object).References.Add(nuget);
                // Both distributions are installed, joined by the platform path separator, so a
                // newer one than the project's exists.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.OlderDistribution + Path.PathSeparator + HostSession.NewerDistribution);
                // A second package sited on the same VisualStudio object loads again, now with the
                // project referencing the copied assembly.
                var package = new VsPackage();
                ((IVsPackage)package).SetSite(session.VisualStudio);

                // The trailing space stops a longer version that only starts with these digits
                // from matching.
                Assert.Contains("2015.2.805.545 ", package.UpgradeMonitor.Notification); // the build of the project's MVC version
                package.UpgradeMonitor.RequestUpdate();
                Assert.Equal("2015.2.805.545", KendoReference(session).Version);
            }
        }

        [Fact]
        public void CreateProject_RequestsTheTemplateInTheNewProjectDialog()
        {
            using (var session = new HostSession())
            {
                // Exec returns 0 on success, and this command only asks the host to open the New
                // Project dialog.
                Assert.Equal(0, session.Exec(CommandIds.CommandName.CreateProject));

                // Exactly one host command must be recorded, keyed by its name, with its arguments
                // as the value.
                var request = Assert.Single(session.VisualStudio.ExecutedCommands);
                Assert.Equal("File.NewProject", request.Key);
                Assert.Contains("Telerik C# MVC Web Application", request.Value);
            }
        }

        [Fact]
        public void Convert_ReferencesTheDistributionAndAddsItsResourcesToTheLayout()
        {
            using (var session = new HostSession())
            {
                Assert.Equal(0, session.Exec(CommandIds.CommandName.ConvertProject));

                // The reference, the copied scripts, the project file entry and the layout all use
                // the version of the installed distribution.
                Assert.Equal("2015.1.224.545", KendoReference(session).Version);
                Assert.True(File.Exists(Path.Combine(session.ProjectFolder, "Scripts", "kendo", "2015.1.224", "kendo.all.min.js")));
                // The project file lists the script with backslashes, as project items are
                // written.
                Assert.Contains(@"Scripts\kendo\2015.1.224\kendo.all.min.js", session.ReadFile("MvcApp.csproj"));
                Assert.Contains("kendo.default.min.css", session.ReadFile("Views/Shared/_Layout.cshtml"));
            }
        }

        [Fact]
        public void Configure_SwitchesTheLayoutToTheChosenSkin()
        {
            using (var session = new HostSession())
            {
                session.Exec(CommandIds.CommandName.ConvertProject);
                // The skin answer is preset in the static choices and cleared in finally, so a
                // failing Exec cannot leak it into later tests.
                WizardForm.UserChoices["SkinName"] = "silver";
                try
                {
                    Assert.Equal(0, session.Exec(CommandIds.CommandName.ConfigureProject));
                }
                finally
                {
                    WizardForm.UserChoices.Clear();
                }

                string layout = session.ReadFile("Views/Shared/_Layout.cshtml");
                Assert.Contains("kendo.silver.min.css", layout);
                Assert.DoesNotContain("kendo.default.min.css", layout);
            }
        }

        [Fact]
        public void Upgrade_MovesTheProjectToTheNewerDistribution()
        {
            using (var session = new HostSession())
            {
                session.Exec(CommandIds.CommandName.ConvertProject);
                // After converting against the default install, both distributions are made
                // available so that Upgrade has a newer one to pick.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.OlderDistribution + Path.PathSeparator + HostSession.NewerDistribution);

                Assert.Equal(0, session.Exec(CommandIds.CommandName.UpgradeProject));

                Assert.Equal("2015.2.805.545", KendoReference(session).Version);
                Assert.True(Directory.Exists(Path.Combine(session.ProjectFolder, "Scripts", "kendo", "2015.2.805")));
                // Upgrade removes the old version's script folder instead of keeping both folders.
                Assert.False(Directory.Exists(Path.Combine(session.ProjectFolder, "Scripts", "kendo", "2015.1.224")));
                Assert.Contains("kendo/2015.2.805/", session.ReadFile("Views/Shared/_Layout.cshtml"));
            }
        }

        [Fact]
        public void ContextMenuCommands_RunTheWizardsOfTheirMainMenuTwins()
        {
            using (var session = new HostSession())
            {
                // Exec of this raw id must return NotSupported and leave the project without a
                // Kendo.Mvc reference.
                Assert.Equal(NotSupported, session.Exec(4369));
                Assert.Null(KendoReference(session));

                // Each context command must give the same result as its main-menu twin in the
                // tests above.
                session.Exec(CommandIds.CommandName.ConvertProjectContext);
                Assert.Equal("2015.1.224.545", KendoReference(session).Version);

                WizardForm.UserChoices["SkinName"] = "silver";
                try
                {
                    session.Exec(CommandIds.CommandName.ConfigureProjectContext);
                }
                finally
                {
                    WizardForm.UserChoices.Clear();
                }

                Assert.Contains("kendo.silver.min.css", session.ReadFile("Views/Shared/_Layout.cshtml"));

                // Only the newer distribution is installed now, and the context Upgrade must still
                // find it and move the reference.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution);
                session.Exec(CommandIds.CommandName.UpgradeProjectContext);
                Assert.Equal("2015.2.805.545", KendoReference(session).Version);
            }
        }

        /// <summary>
        /// Returns null when the project has no Kendo.Mvc reference, which the raw-id check relies
        /// on.
        /// </summary>
        private static VSLangProj.Reference KendoReference(HostSession session) =>
            ((VSLangProj.VSProject)session.Project.Object).References.Find("Kendo.Mvc");
    }
}
