/*
 * Tests how the distribution searcher, filterer and redirection helper resolve Kendo UI
 * distributions from the install folders variable, and how the prerequisites helper decides per
 * MVC version and host version. The search reads the install folders variable and the prerequisite
 * checks read TELERIK_VSX_REGISTRY_ variables. Each HostSession constructor resets the install
 * folders variable to the older distribution, so a test that overrides it only affects its own
 * session. The registry-style variables are cleared in finally blocks so that one case cannot
 * satisfy another's prerequisites.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.KendoUI.Mvc.VSX.Actions;
using Telerik.VSX.Web.Helpers;
using VisualStudioHost;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// Distribution discovery and redirection over the stand-in distributions, and the prerequisite decisions per host version.
    /// </summary>
    [Collection("MvcExtension")]
    public class DiscoveryAndPrerequisiteTests
    {
        [Fact]
        public void Discovery_ListsTheInstalledDistributionsNewestFirstForTheirMvcVersion()
        {
            using (new HostSession())
            {
                // Both folders are joined with the platform's path separator, so the searcher sees
                // two distributions. This overrides the single older folder the session set.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.OlderDistribution + Path.PathSeparator + HostSession.NewerDistribution);

                var all = new KendoUIMvcDistributionSearcher().GetDistributions();
                var mvc5 = new KendoUIMvcDistributionSearcher(TargetMvcVersion.Mvc5).GetDistributions();
                var mvc4 = new KendoUIMvcDistributionSearcher(TargetMvcVersion.Mvc4).GetDistributions();

                // Without an MVC version a distribution gives its first binaries folder (Mvc4 before Mvc5).
                Assert.Equal(new[] { "2015.2.805.440", "2015.1.224.545" }, all.Select(d => d.Version.ToString()));
                // The title shows three version parts and is marked installed.
                Assert.Equal("UI for ASP.NET MVC, v.2015.2.805 [Installed]", all[0].Title);
                // Both distributions hold Mvc5 binaries.
                Assert.Equal(2, mvc5.Count);
                // Only the newer distribution holds Mvc4 binaries, so the older one drops out of
                // this search.
                Assert.Equal("2015.2.805.440", Assert.Single(mvc4).Version.ToString());

                // The newer entry was listed by its Mvc4 binaries (2015.2.805.440), so filtering
                // for Mvc5 removes it and leaves the older entry.
                new KendoUIMvcAssemblyFilterer(TargetMvcVersion.Mvc5).ApplyTo(all);
                Assert.Equal("2015.1.224.545", Assert.Single(all).Version.ToString());
            }
        }

        [Fact]
        public void Redirection_PointsACopiedReferenceAtTheInstalledDistributionOfItsVersion()
        {
            using (var session = new HostSession())
            {
                var context = ActionTests.Context(session);
                string copy = Path.Combine(session.ProjectFolder, "lib", "Kendo.Mvc.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                // The copy sits in the project's lib folder, outside any distribution, so the
                // reference no longer points into an install folder.
                File.Copy(ActionTests.OlderAssembly, copy);
                new UpdateReferencesAction().Execute(context, ActionTests.Args("MainAssemblyLoadInformation", copy));

                // The copied assembly's version matches the older distribution the session
                // registered, so the helper treats the reference as redirected.
                var redirected = new DistributionRedirectionHelper(context.Project, TargetMvcVersion.Mvc5);
                Assert.True(redirected.IsDistributionRedirected);
                Assert.True(redirected.IsDistributionInstalled);
                // The load information points into the installed distribution, not at the project
                // copy.
                Assert.Equal(ActionTests.OlderAssembly, redirected.GetMainAssemblyLoadInfo());

                // With only the newer distribution searchable, no installed distribution matches
                // the copy's version.
                Environment.SetEnvironmentVariable(HostSession.InstallFoldersVariable, HostSession.NewerDistribution);
                var missing = new DistributionRedirectionHelper(context.Project, TargetMvcVersion.Mvc5);
                Assert.False(missing.IsDistributionInstalled);
                // When no matching distribution is installed, the helper falls back to the
                // reference's own path.
                Assert.Equal(copy, missing.GetMainAssemblyLoadInfo());
            }
        }

        /// <summary>
        /// Each case is the target, the host version, the tools variable suffix and the expected
        /// result. For example, Mvc5 on host 12.0 fails alone but passes once the 2013 Mvc5 tools
        /// folder is set. Mvc4 fails with only its tools or only its runtime.
        /// </summary>
        [Theory]
        [InlineData(TargetMvcVersion.Mvc5, "17.0", null, true)]
        [InlineData(TargetMvcVersion.Mvc5, "10.0", null, false)]
        [InlineData(TargetMvcVersion.Mvc5, "12.0", null, false)]
        [InlineData(TargetMvcVersion.Mvc5, "12.0", "AspNetMVC5Tools2013Folder", true)]
        [InlineData(TargetMvcVersion.Mvc4, "12.0", "AspNetMVC4Tools2013Folder", false)]
        [InlineData(TargetMvcVersion.Mvc4, "14.0", "AspNetMVC4RuntimeFolder", false)]
        [InlineData(TargetMvcVersion.Mvc3, "11.0", "AspNetMVC3RuntimeFolder", false)]
        [InlineData(TargetMvcVersion.None, "9.0", null, true)]
        public void Prerequisites_DependOnTheMvcVersionTheHostAndTheInstalledTools(TargetMvcVersion target, string hostVersion, string installed, bool met)
        {
            // When installed is null, concatenation yields just the prefix, but that name is never
            // set or cleared.
            string variable = "TELERIK_VSX_REGISTRY_" + installed;
            if (installed != null)
            {
                Environment.SetEnvironmentVariable(variable, "/opt/" + installed);
            }

            try
            {
                var host = new VisualStudio("/tmp/prerequisites.sln", hostVersion);
                Assert.Equal(met, new PrerequisitesHelper(false).CheckPrerequisitesMet(host, target));
            }
            finally
            {
                if (installed != null)
                {
                    // Setting the variable to null removes it, so later cases start without this
                    // tool.
                    Environment.SetEnvironmentVariable(variable, null);
                }
            }
        }

        [Fact]
        public void Prerequisites_OfMvc4OnVisualStudio2012NeedTheRuntimeAndTheTools()
        {
            // On host 11.0, Mvc4 needs two variables at once: the runtime folder and the 2012
            // tools folder.
            var host = new VisualStudio("/tmp/prerequisites.sln", "11.0");
            Environment.SetEnvironmentVariable("TELERIK_VSX_REGISTRY_AspNetMVC4RuntimeFolder", "/opt/mvc4");
            Environment.SetEnvironmentVariable("TELERIK_VSX_REGISTRY_AspNetMVC4Tools2012Folder", "/opt/mvc4tools");
            try
            {
                Assert.True(new PrerequisitesHelper(false).CheckPrerequisitesMet(host, TargetMvcVersion.Mvc4));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TELERIK_VSX_REGISTRY_AspNetMVC4RuntimeFolder", null);
                Environment.SetEnvironmentVariable("TELERIK_VSX_REGISTRY_AspNetMVC4Tools2012Folder", null);
            }
        }
    }
}
