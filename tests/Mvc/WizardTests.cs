/*
 * Checks the data collection of the project wizards without UI. A NewProjectConfigurator is built
 * on the session's package, and its answers come from the static WizardForm.UserChoices. Configure
 * and Convert are run as commands to show when their wizard stops. Choices are cleared in finally,
 * so a failed assertion does not carry them into other tests.
 */
using System;
using System.Collections.Generic;
using Telerik.KendoUI.Mvc.VSX.ProjectConfigurators;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.WizardEngine.UI;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The headless wizard over a scenario's page controls: the new-project data collection offers the MVC versions that the
    /// distribution and the template share, and the view engines of the chosen version.
    /// </summary>
    [Collection("MvcExtension")]
    public class WizardTests
    {
        [Fact]
        public void NewProject_OffersOnlyTheMvcVersionsOfTheDistributionAndRazorForMvc5()
        {
            using (var session = new HostSession())
            {
                // Version(4, 5) and the two MVC versions are what the template offers, and with no
                // choices set the wizard takes its defaults.
                var configurator = new NewProjectConfigurator(session.Package, new Version(4, 5), new List<TargetMvcVersion> { TargetMvcVersion.Mvc4, TargetMvcVersion.Mvc5 });

                Assert.True(configurator.TryCollectData());
                // With no answers, MVC 5, Razor and the default skin are chosen.
                Assert.Equal(TargetMvcVersion.Mvc5, configurator.GetTargetMvcVersion());
                Assert.Equal("Razor", configurator.GetPropertyData("SelectedViewEngine").Value);
                Assert.Equal("default", configurator.GetPropertyData("SkinName").Value);

                try
                {
                    WizardForm.UserChoices["TargetMVCVersion"] = "Mvc4";
                    // Asking for MVC 4 must throw ArgumentException, because it is not among the
                    // versions offered here.
                    Assert.Throws<ArgumentException>(() => new NewProjectConfigurator(session.Package, new Version(4, 5), new List<TargetMvcVersion> { TargetMvcVersion.Mvc4, TargetMvcVersion.Mvc5 }).TryCollectData());
                    WizardForm.UserChoices.Clear();
                    WizardForm.UserChoices["SelectedViewEngine"] = "Aspx";
                    // With only MVC 5 allowed, ASPX views must throw as well, since only Razor is
                    // offered for it.
                    Assert.Throws<ArgumentException>(() => new NewProjectConfigurator(session.Package, new Version(4, 5), new List<TargetMvcVersion> { TargetMvcVersion.Mvc5 }).TryCollectData());
                }
                finally
                {
                    WizardForm.UserChoices.Clear();
                }
            }
        }

        [Fact]
        public void Configure_DoesNotStartWhenTheReferencedDistributionIsNotInstalled()
        {
            using (var session = new HostSession())
            {
                session.Exec(Telerik.KendoUI.Mvc.VSPackage.CommandIds.CommandName.ConvertProject);
                // After converting, only the newer distribution is installed, so the version the
                // project references is missing.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution);
                WizardForm.UserChoices["SkinName"] = "silver";
                try
                {
                    session.Exec(Telerik.KendoUI.Mvc.VSPackage.CommandIds.CommandName.ConfigureProject);
                }
                finally
                {
                    WizardForm.UserChoices.Clear();
                }

                // The silver answer must not reach the layout, because Configure did not start.
                Assert.DoesNotContain("silver", session.ReadFile("Views/Shared/_Layout.cshtml"));
            }
        }

        [Fact]
        public void Convert_OfAProjectWithoutALayoutIsStoppedByTheLayoutPage()
        {
            using (var session = new HostSession())
            {
                // Deleting the layout removes the page that Convert updates.
                session.Project.ProjectItems.Item("Views").ProjectItems.Item("Shared").ProjectItems.Item("_Layout.cshtml").Delete();

                session.Exec(Telerik.KendoUI.Mvc.VSPackage.CommandIds.CommandName.ConvertProject);

                // Convert must stop before it adds the reference to the project file.
                Assert.DoesNotContain("Kendo.Mvc", session.ReadFile("MvcApp.csproj"));
            }
        }
    }
}
