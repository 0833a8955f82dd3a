using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.KendoUI.Mvc.VSPackage;
using Telerik.VSX.Helpers;
using Telerik.VSX.WizardEngine.UI;
using UpdateService;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The rules behind the package's commands, seen through the host: which commands a selected project enables, the configuration
    /// files found and merged, the layout created on the user's choice, the upgrade notice and the update check on package load.
    /// </summary>
    [Collection("MvcExtension")]
    public class HostRuleTests
    {
        /// <summary>
        /// QueryStatus returns a set of flags, so callers mask with this bit before comparing.
        /// </summary>
        private const uint Enabled = 2; // OLECMDF_ENABLED
        /// <summary>
        /// The unchecked cast is needed because the HRESULT has its high bit set and does not fit a
        /// positive int.
        /// </summary>
        private const int Disabled = unchecked((int)0x80040101); // OLECMDERR_E_DISABLED

        [Fact]
        public void CommandState_FollowsTheProductsRuleForTheSelectedProject()
        {
            using (var session = new HostSession())
            {
                // A fresh MVC project can only be converted.
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);
                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.ConfigureProjectContext) & Enabled);
                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.UpgradeProject) & Enabled);
                // Exec applies the same rule as QueryStatus and returns the disabled HRESULT
                // instead of running the command.
                Assert.Equal(Disabled, session.Exec(CommandIds.CommandName.ConfigureProject));

                // After conversion the project counts as a Kendo project, which enables the
                // configure and upgrade commands.
                session.Exec(CommandIds.CommandName.ConvertProject);
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.ConfigureProjectContext) & Enabled);
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.UpgradeProject) & Enabled);
            }

            using (var session = new HostSession())
            {
                string projectFile = session.Project.FullName; // made a web forms site: a web application without MVC
                var project = XDocument.Load(projectFile);
                // The trailing comma matches the strong-name form of the System.Web.Mvc reference
                // only. The cast and ?? handle elements without an Include attribute.
                project.Descendants().Where(e => ((string)e.Attribute("Include") ?? string.Empty).StartsWith("System.Web.Mvc,")).Remove();
                project.Save(projectFile);

                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);
                Assert.Equal(Disabled, session.Exec(CommandIds.CommandName.ConvertProject));
                // The refused command left the project file without any Kendo reference.
                Assert.DoesNotContain("Kendo.Mvc", File.ReadAllText(projectFile));
            }
        }
        [Fact]
        public void Convert_MergesIntoTheUsuallyNamedConfigFiles()
        {
            using (var session = new HostSession())
            {
                session.Exec(CommandIds.CommandName.ConvertProject);

                // Both the root and the Views configuration receive the Kendo namespace.
                Assert.Contains("\"Kendo.Mvc.UI\"", session.ReadFile("Web.config"));
                Assert.Contains("\"Kendo.Mvc.UI\"", session.ReadFile("Views/Web.config"));
                // Directory.GetFiles is not recursive here, so this checks that no second config
                // file appeared beside Web.config.
                Assert.Equal(new[] { "Web.config" }, Directory.GetFiles(session.ProjectFolder, "*.config").Select(Path.GetFileName));
                Assert.DoesNotContain("\"web.config\"", session.ReadFile("MvcApp.csproj"));
            }
        }

        [Fact]
        public void Convert_OfAnAspxProjectMergesOnlyTheSectionsItsConfigHolds()
        {
            using (var session = new HostSession("MvcAspx", "12.0"))
            using (Mvc4Installed())
            {
                // This project targets Mvc4, and only the newer distribution offers Mvc4 binaries.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution);
                WizardForm.UserChoices["ShouldCreateMasterPage"] = true;
                try
                {
                    session.Exec(CommandIds.CommandName.ConvertProject);
                }
                finally
                {
                    // UserChoices is static, so it is cleared even when conversion throws;
                    // otherwise later tests would inherit the choice.
                    WizardForm.UserChoices.Clear();
                }

                // The reference comes from the Mvc4 binaries of the newer distribution.
                Assert.Equal("2015.2.805.440", KendoReference(session).Version);
                string views = session.ReadFile("Views/Web.config");
                Assert.DoesNotContain("system.web.webPages.razor", views);
                // Singleline lets . cross line breaks, so this checks that the namespace lands
                // inside system.web, because the ASPX config has no Razor section.
                Assert.Matches(new Regex("<system.web>.*<add namespace=\"Kendo.Mvc.UI\" />.*</system.web>", RegexOptions.Singleline), views);
            }
        }

        [Fact]
        public void Convert_CreatesTheLayoutOfTheEngineTheUserChooses()
        {
            using (var razor = new HostSession())
            using (var aspx = new HostSession("MvcAspx", "12.0"))
            using (Mvc4Installed())
            {
                // Without a layout and without a choice in UserChoices, conversion has nothing to
                // base its changes on.
                razor.Project.ProjectItems.Item("Views").ProjectItems.Item("Shared").ProjectItems.Item("_Layout.cshtml").Delete();
                razor.Exec(CommandIds.CommandName.ConvertProject);
                Assert.Null(KendoReference(razor)); // no layout and none chosen: the wizard is cancelled

                WizardForm.UserChoices["ShouldCreateMasterPage"] = "Razor";
                try
                {
                    razor.Exec(CommandIds.CommandName.ConvertProject);
                    // The aspx session was constructed after the razor one and reset the variable
                    // to the older distribution. The variable is switched here so Mvc4 binaries
                    // are found.
                    Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution);
                    WizardForm.UserChoices["ShouldCreateMasterPage"] = "Aspx";
                    aspx.Exec(CommandIds.CommandName.ConvertProject);
                }
                finally
                {
                    WizardForm.UserChoices.Clear();
                }

                Assert.Contains("kendo.default.min.css", razor.ReadFile("Views/Shared/_Layout.cshtml"));
                // The created layout is also added to the project file, using the backslash path
                // form.
                Assert.Contains(@"Views\Shared\_Layout.cshtml", razor.ReadFile("MvcApp.csproj"));
                Assert.Contains("kendo.default.min.css", aspx.ReadFile("Views/Shared/Site.Master"));
                Assert.Contains(@"Views\Shared\Site.Master", aspx.ReadFile("MvcAspx.csproj"));
            }
        }

        [Fact]
        public void PackageLoad_TellsOfANewerPublishedReleaseWhenTheCheckIsAllowedAndDue()
        {
            // This is the settings key for the last online check time. Resetting it to
            // DateTime.MinValue makes the check due.
            const string LastUpdateCheck = "KENDOUIMVCLastOnlineUpdateCheck";
            var settings = new Telerik.KendoUI.Mvc.VSX.UserSettings.UserSettings();
            using (var server = new UpdateServer(DeveloperTools.Tests.Analytics.AnalyticsTestUtil.FreePort()))
            using (var session = new HostSession())
            using (new Restore(() => Environment.SetEnvironmentVariable(UpdateChecker.ServiceAddressSetting, null)))
            {
                server.Publish("KENDOUIMVC", new Version(2015, 2, 805));
                // Two releases are published. The message names the highest one, 2015.2.805,
                // against the installed 2015.1.224.545.
                server.Publish("KENDOUIMVC", new Version(2015, 1, 224));
                Environment.SetEnvironmentVariable(UpdateChecker.ServiceAddressSetting, server.Uri.ToString());
                settings.SetValue(LastUpdateCheck, DateTime.MinValue);
                Assert.Contains("available: 2015.2.805 (installed: 2015.1.224.545)", MessagesOnPackageLoad(session));
                // The first load recorded the check time, so an immediate second load skips the
                // check.
                Assert.DoesNotContain("newer version", MessagesOnPackageLoad(session)); // checked a moment ago: the interval has not passed

                settings.SetValue(LastUpdateCheck, DateTime.MinValue);
                // The check is due again but switched off, which isolates the setting's effect.
                settings.ShouldCheckForOnlineUpdates = false;
                try
                {
                    Assert.DoesNotContain("newer version", MessagesOnPackageLoad(session));
                }
                finally
                {
                    // The setting is switched back on in finally, so a failed assertion cannot
                    // leave checks disabled.
                    settings.ShouldCheckForOnlineUpdates = true;
                }

                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution);
                // The newest published release now matches an installed distribution, so there is
                // nothing to report.
                Assert.DoesNotContain("newer version", MessagesOnPackageLoad(session)); // the published release is installed
            }
        }

        /// <summary>What the package tells the user (the message dialogs' text) while a new instance loads into the session's host.</summary>
        private static string MessagesOnPackageLoad(HostSession session)
        {
            // Console.Error is swapped for a StringWriter during SetSite and restored in finally,
            // even if loading throws.
            var standardError = Console.Error;
            var messages = new StringWriter();
            Console.SetError(messages);
            try
            {
                ((IVsPackage)new VsPackage()).SetSite(session.VisualStudio);
            }
            finally
            {
                Console.SetError(standardError);
            }

            return messages.ToString();
        }

        /// <summary>The ASP.NET MVC 4 runtime and its tools for the Visual Studio 2013 stand-in, until disposed.</summary>
        private static IDisposable Mvc4Installed()
        {
            var names = new[] { "TELERIK_VSX_REGISTRY_AspNetMVC4RuntimeFolder", "TELERIK_VSX_REGISTRY_AspNetMVC4Tools2013Folder" };
            foreach (string name in names)
            {
                Environment.SetEnvironmentVariable(name, "/opt/mvc4");
            }

            // Disposing clears both variables.
            return new Restore(() => Array.ForEach(names, name => Environment.SetEnvironmentVariable(name, null)));
        }

        /// <summary>
        /// Find returns null when there is no Kendo reference; the layout test relies on this after
        /// a cancelled conversion.
        /// </summary>
        private static VSLangProj.Reference KendoReference(HostSession session) =>
            ((VSLangProj.VSProject)session.Project.Object).References.Find("Kendo.Mvc");

        /// <summary>
        /// Runs the given action once on Dispose, so a using block can undo process-wide settings.
        /// </summary>
        private sealed class Restore : IDisposable
        {
            private readonly Action restore;

            public Restore(Action restore) => this.restore = restore;

            public void Dispose() => this.restore();
        }
    }
}
