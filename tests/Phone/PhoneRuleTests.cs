/*
 * Checks the rules behind the phone commands by calling the package's helper classes directly,
 * using commands only to convert projects first. Supported phone versions come from filters built
 * from the registry values PhoneData writes. Distribution filters are fed hand-built
 * DistributionToken lists. Project wraps and redirection helpers are built on PhoneSession
 * projects, and the Upgrade wizard's page flags come from a selector over the first selected
 * project. Registry and distribution changes made here are shared with the other phone tests in
 * the same collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.WindowsPhone.VSPackage;
using Telerik.WindowsPhone.VSX.AssemblyDiscovery;
using Telerik.WindowsPhone.VSX.Helpers;
using Telerik.WindowsPhone.VSX.ProjectConfigurators;
using Telerik.WindowsPhone.VSX.TargetFrameworkDetection;
using Xunit;
using PhoneData = PhoneExtensionData.PhoneData;

namespace DeveloperTools.Tests.Phone
{
    /// <summary>
    /// The rules the phone commands rest on: supported phone versions per host and tools, distribution filtering and redirection,
    /// the project's phone version, and the Upgrade wizard's pages.
    /// </summary>
    [Collection("PhoneExtension")]
    public class PhoneRuleTests
    {
        /// <summary>
        /// These are the phone versions compared with what the filters and project wraps return.
        /// </summary>
        private static readonly Version WP70 = new Version(7, 0), WP71 = new Version(7, 1), WP80 = new Version(8, 0);

        [Fact]
        public void SupportedPhoneVersions_DependOnTheHostVersionAndItsRegisteredTools()
        {
            // Tools are registered under four host roots before any filter is built, so each
            // result below depends only on the host version.
            foreach (string host in new[] { "10.0", "11.0", "12.0", "14.0" })
            {
                PhoneData.InstallPhoneTools(@"Software\Microsoft\VisualStudio\" + host);
            }

            // Host 10.0 supports only 7.1, host 11.0 supports both versions and host 14.0 supports
            // only 8.0. Host 12.0 is registered but not checked.
            Assert.Equal(new[] { WP71 }, Supported("10.0"));
            Assert.Equal(new[] { WP71, WP80 }, Supported("11.0"));
            Assert.Equal(new[] { WP80 }, Supported("14.0"));
            // An unknown host version throws instead of giving an empty filter.
            Assert.Throws<InvalidOperationException>(() => SupportedTargetFrameworksFilterFactory.Create("9.0", @"Software\Microsoft\VisualStudio\9.0"));

            var filter = SupportedTargetFrameworksFilterFactory.Create("10.0", @"Software\Microsoft\VisualStudio\10.0");
            Assert.False(filter.IsTargetFrameworkSupported(WP70));
            Assert.Equal("Windows Phone 7.0 Tools installation(s) could not be detected. Please install Windows Phone 7.0 Tools.", filter.GetNotSupportedTargetFrameworkMessage(WP70));
            // On host 10.0, 8.0 gets an empty message even though the supported list for that host
            // holds only 7.1.
            Assert.Equal(string.Empty, filter.GetNotSupportedTargetFrameworkMessage(WP80));

            // The Silverlight version value is cleared and InstallDir is pointed at another
            // folder, so host 11.0 loses both prerequisites the message below names.
            PhoneData.SetRegistryValue(@"SOFTWARE\Microsoft\Microsoft SDKs\Silverlight\v4.0", "Version", null);
            PhoneData.SetRegistryValue(@"Software\Microsoft\VisualStudio\11.0", "InstallDir", Path.Combine(PhoneData.Folder, "NoIDE"));
            filter = SupportedTargetFrameworksFilterFactory.Create("11.0", @"Software\Microsoft\VisualStudio\11.0");
            // With both prerequisites missing, no phone version is supported, and the 7.1 message
            // names both of them.
            Assert.Empty(filter.GetSupportedTargetFrameworks());
            Assert.Equal("Silverlight 4 Tools and WindowsPhone Template Wizard Assembly installation(s) could not be detected. Please install Silverlight 4 Tools and WindowsPhone Template Wizard Assembly.", filter.GetNotSupportedTargetFrameworkMessage(WP71));
            // The tools are registered again, so later tests in the collection find host 11.0
            // complete.
            PhoneData.InstallPhoneTools(@"Software\Microsoft\VisualStudio\11.0");
        }

        [Fact]
        public void DistributionFilters_KeepOneCopyOfEachOfThePhoneVersionAndConvertTakesTheNewest()
        {
            // There are four tokens: one for 8.0 and three for 7.1, two of which are identical in
            // both version and folder.
            var distributions = new List<DistributionToken>
            {
                Token("2015.3.1020.80", "wp8/new"), Token("2015.2.610.71", "wp7/new"), Token("2015.2.610.71", "wp7/new"), Token("2015.1.225.71", "wp7/old")
            };

            // The wrap filter for 7.1 drops the 8.0 token and the duplicate, keeping one token per
            // 7.1 folder.
            Assert.Equal(new[] { "wp7/new", "wp7/old" }, new WPAssemblyWrapFilter(WP71).GetFilteredDistributions(distributions).Select(d => d.FolderPath));
            // The convert filter keeps only the newest distribution of the requested version, here
            // 2015.2.610.71.
            Assert.Equal(new[] { "wp7/new" }, new WPConvertDistributionFilter(WP71).GetFilteredDistributions(distributions).Select(d => d.FolderPath));
            Assert.Equal(new[] { "wp8/new" }, new WPConvertDistributionFilter(WP80).GetFilteredDistributions(distributions).Select(d => d.FolderPath));
            // No token has version 7.0, so the result is empty rather than falling back to another
            // version.
            Assert.Empty(new WPConvertDistributionFilter(WP70).GetFilteredDistributions(distributions));
        }

        [Fact]
        public void ProjectsAndRedirection_PhoneVersionFromTheMonikerDistributionFromTheReferencedFile()
        {
            using (var session = new PhoneSession("PhoneApp71", "PhoneApp80"))
            {
                var wp71 = ProjectWrapFactory.Instance.GetForProject(session.Projects[0]);
                var wp80 = ProjectWrapFactory.Instance.GetForProject(session.Projects[1]);
                Assert.Equal(WP71, wp71.TargetFramework);
                Assert.Equal(WP80, wp80.TargetFramework);

                // Converting gives the 7.1 project a reference into the installed Older71
                // distribution, which the helper then finds.
                session.Exec(CommandIds.CommandName.ConvertProject);
                var redirection = new DistributionRedirectionHelper(wp71);
                Assert.Equal(WP71, wp71.DistributionTargetFramework);
                Assert.True(redirection.IsDistributionInstalled);
                Assert.False(redirection.IsDistributionRedirected);

                // The reference is replaced by one to a copy in the solution folder, so the
                // project no longer points into the installed distribution.
                string installed = Path.Combine(PhoneData.Distribution(PhoneSession.Older71), "Binaries", "WindowsPhone", "Telerik.Windows.Core.dll");
                string own = Path.Combine(session.SolutionFolder, "Telerik.Windows.Core.dll");
                File.Copy(installed, own);
                PhoneSession.Reference(session.Projects[0]).Remove();
                ((VSLangProj.VSProject)session.Projects[0].Object).References.Add(own);
                // A new helper is built after the change, and it reports redirection.
                redirection = new DistributionRedirectionHelper(wp71);
                Assert.True(redirection.IsDistributionRedirected);
                // The load path is the installed assembly the copy matches, not the copy itself.
                Assert.Equal(installed, redirection.GetMainAssemblyLoadInfo());

                // Once only Newer71 is installed, the Older71 distribution that the copy matches
                // counts as not installed.
                PhoneData.Install(PhoneSession.Newer71);
                Assert.False(new DistributionRedirectionHelper(wp71).IsDistributionInstalled);
            }
        }

        [Fact]
        public void UpgradePages_OnePerPhoneVersionInUseAndTheValidationPageForAMixedSolution()
        {
            using (var session = new PhoneSession("PhoneApp71", "PhoneApp80"))
            {
                // Only the selected 7.1 project is converted, so only the 7.1 page is shown.
                session.Exec(CommandIds.CommandName.ConvertProject);
                var upgrade = Selector(session).ProjectUpgrade().PreWizardData;
                // PreWizardData holds its flags as the strings "True" and "False".
                Assert.Equal(new[] { "False", "True", "False", "False" }, new[] { "ShouldShowWP7Page", "ShouldShowWP71Page", "ShouldShowWP8Page", "UseValidationPage" }.Select(k => upgrade[k].Value));

                session.VisualStudio.Select(session.Projects[1]);
                session.Exec(CommandIds.CommandName.ConvertProject);
                upgrade = Selector(session).ProjectUpgrade().PreWizardData;
                // With both phone versions converted, both pages are shown, and the mixed solution
                // also gets the validation page.
                Assert.Equal(new[] { "False", "True", "True", "True" }, new[] { "ShouldShowWP7Page", "ShouldShowWP71Page", "ShouldShowWP8Page", "UseValidationPage" }.Select(k => upgrade[k].Value));
            }
        }

        /// <summary>
        /// A new selector is built on each call, over whatever project is selected at that moment,
        /// so it sees the conversions made so far.
        /// </summary>
        private static ProjectConfigurationTypeSelector Selector(PhoneSession session) =>
            new ProjectConfigurationTypeSelector(new WPWizardContext(ProjectWrapFactory.Instance.GetForFirstSelectedProject(session.VisualStudio), session.VisualStudio));

        /// <summary>
        /// The registry root is derived from the same host version that is passed in.
        /// </summary>
        private static Version[] Supported(string host) =>
            SupportedTargetFrameworksFilterFactory.Create(host, @"Software\Microsoft\VisualStudio\" + host).GetSupportedTargetFrameworks().ToArray();

        /// <summary>
        /// The main assembly path is built from the folder, so tokens with equal folders also have
        /// equal paths.
        /// </summary>
        private static DistributionToken Token(string version, string folder) =>
            new DistributionToken { Version = new Version(version), FolderPath = folder, MainAssemblyPath = folder + "/Telerik.Windows.Core.dll" };
    }
}
