/*
 * Runs each Kendo MVC wizard action once or twice on a fresh project session and checks the files
 * it leaves. These are the project file's references and entries, the script and content folders,
 * both Web.config files and the layout view. Each action takes a KendoUIMvcWizardContext built
 * from the session and a dictionary of named arguments from Args. The older or newer
 * distribution's main assembly path selects the version applied. Reusing one context for a second
 * run checks that later runs replace what earlier ones wrote. Tests in the MvcExtension collection
 * do not run in parallel with each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.KendoUI.Mvc.VSX.Actions;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.WizardFramework;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The actions the scenarios run, each on a copy of the sample project opened in the Visual Studio stand-in.
    /// </summary>
    [Collection("MvcExtension")]
    public class ActionTests
    {
        /// <summary>
        /// These are paths to the MVC 5 build of the main assembly in each distribution, passed as
        /// MainAssemblyLoadInformation.
        /// </summary>
        internal static readonly string OlderAssembly = MainAssembly(HostSession.OlderDistribution);
        internal static readonly string NewerAssembly = MainAssembly(HostSession.NewerDistribution);

        [Fact]
        public void UpdateReferences_ReplacesTheReferenceOfAnOlderVersion()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                new UpdateReferencesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly));
                // The first run adds the reference at the older assembly's version.
                Assert.Equal("2015.1.224.545", context.Project.GetAssemblyReference("Kendo.Mvc").Version);

                new UpdateReferencesAction().Execute(context, Args("MainAssemblyLoadInformation", NewerAssembly));

                Assert.Equal("2015.2.805.545", context.Project.GetAssemblyReference("Kendo.Mvc").Version);
                // The newer run replaces the reference rather than adding one beside it, so the
                // project file has a single Kendo.Mvc include.
                Assert.Single(Regex.Matches(session.ReadFile("MvcApp.csproj"), "Include=\"Kendo.Mvc,").Cast<Match>());
            }
        }

        [Fact]
        public void AdvancedUpdateReferences_LeavesAProjectWithoutTheReferenceAlone()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                new AdvancedUpdateReferencesAction().Execute(context, Args("MainAssemblyLoadInformation", NewerAssembly));

                // The project has no Kendo.Mvc reference beforehand, and this action must not add
                // one.
                Assert.Null(context.Project.GetAssemblyReference("Kendo.Mvc"));
            }
        }

        [Fact]
        public void CopyResources_CopiesTheVersionFoldersAndRemovesTheOlderOnes()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                // Without CopyGlobalResources the culture files are not copied, while
                // CopyEditorTemplates brings the editor templates into Views/Shared.
                new CopyResourcesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly, "CopyEditorTemplates", true));
                Assert.True(File.Exists(Path.Combine(session.ProjectFolder, "Scripts/kendo/2015.1.224/kendo.all.min.js")));
                Assert.False(Directory.Exists(Path.Combine(session.ProjectFolder, "Scripts/kendo/2015.1.224/cultures")));
                Assert.True(File.Exists(Path.Combine(session.ProjectFolder, "Views/Shared/EditorTemplates/Date.cshtml")));

                // The newer run copies cultures and styles under the newer version folders and
                // deletes the older version's script and content folders. It also drops every
                // older-version path from the project file, whose entries use backslashes.
                new CopyResourcesAction().Execute(context, Args("MainAssemblyLoadInformation", NewerAssembly, "CopyGlobalResources", true));

                Assert.True(File.Exists(Path.Combine(session.ProjectFolder, "Scripts/kendo/2015.2.805/cultures/kendo.culture.de-DE.min.js")));
                Assert.True(File.Exists(Path.Combine(session.ProjectFolder, "Content/kendo/2015.2.805/kendo.silver.min.css")));
                Assert.False(Directory.Exists(Path.Combine(session.ProjectFolder, "Scripts/kendo/2015.1.224")));
                Assert.False(Directory.Exists(Path.Combine(session.ProjectFolder, "Content/kendo/2015.1.224")));
                string project = session.ReadFile("MvcApp.csproj");
                Assert.Contains(@"Scripts\kendo\2015.2.805\cultures\kendo.culture.de-DE.min.js", project);
                Assert.DoesNotContain("2015.1.224", project);
            }
        }

        [Fact]
        public void CopyResources_WithTheCdnOnlyOptionRemovesTheLocalFolders()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                new CopyResourcesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly));

                // A local copy is made first. Rerunning with CDN support and the CDN-only option
                // removes both local kendo folders and their project entries.
                new CopyResourcesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly, "UseCdnSupport", true, "OnlyCopyScriptsAndContentIfUsingCdn", true));

                Assert.False(Directory.Exists(Path.Combine(session.ProjectFolder, "Scripts/kendo")));
                Assert.False(Directory.Exists(Path.Combine(session.ProjectFolder, "Content/kendo")));
                Assert.DoesNotContain(@"Scripts\kendo", session.ReadFile("MvcApp.csproj"));
            }
        }

        [Fact]
        public void CopyResources_InUpdateModeCopiesTheCulturesWhenGlobalizationIsChecked()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                new UpdateReferencesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly));

                // In update mode after UpdateReferences, checking globalization still brings the
                // cultures into the referenced version's script folder.
                new CopyResourcesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly, "CopyGlobalResources", true, "OnlyUpdateGlobalResources", true));

                Assert.True(File.Exists(Path.Combine(session.ProjectFolder, "Scripts/kendo/2015.1.224/cultures/kendo.culture.de-DE.min.js")));
            }
        }

        [Fact]
        public void WebConfigActions_MergeTheNamespacesOnceFromTheTemplates()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                string templates = context.Configuration.ProjectManagementFolders.CommonProjectTemplateFilesPath;
                // Two rounds show that both actions merge rather than append, so the namespace
                // appears once in each file.
                for (int run = 0; run < 2; run++)
                {
                    new UpdateWebConfigAction().Execute(context, Args("WebConfigTemplateFolder", templates));
                    new UpdateViewsWebConfigAction().Execute(context, Args("TemplateFolder", templates));
                }

                Assert.Single(Regex.Matches(session.ReadFile("Web.config"), "\"Kendo.Mvc.UI\"").Cast<Match>());
                string views = session.ReadFile("Views/Web.config");
                // Singleline lets .* span lines. This requires the namespace to sit inside the
                // webPages.razor section of the views' Web.config.
                Assert.Matches(new Regex("webPages.razor>.*<add namespace=\"Kendo.Mvc.UI\" />.*</system.web.webPages.razor>", RegexOptions.Singleline), views);
                Assert.Single(Regex.Matches(views, "\"Kendo.Mvc.UI\"").Cast<Match>());
                Assert.DoesNotContain("<system.web>", views); // a section the file lacks is not added
            }
        }

        [Fact]
        public void UpdateViewsWebConfig_DoesNotCreateAMissingFile()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                // With the views' Web.config gone, the action must not write a new one.
                File.Delete(Path.Combine(session.ProjectFolder, "Views/Web.config"));

                new UpdateViewsWebConfigAction().Execute(context, Args("TemplateFolder", context.Configuration.ProjectManagementFolders.CommonProjectTemplateFilesPath));

                Assert.False(File.Exists(Path.Combine(session.ProjectFolder, "Views/Web.config")));
            }
        }

        [Fact]
        public void UpdateMasterPage_WritesLocalOrCdnEntriesAndTheRtlClassToTheLayout()
        {
            using (var session = new HostSession())
            {
                var context = Context(session);
                new UpdateReferencesAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly));

                // Local mode writes Url.Content paths into the versioned script and content
                // folders, adds the RTL stylesheet and puts the k-rtl class on body.
                new UpdateMasterPageAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly, "SkinName", "silver", "UseCdnSupport", false, "RenderRtl", true));
                string local = session.ReadFile("Views/Shared/_Layout.cshtml");
                Assert.Contains("@Url.Content(\"~/Content/kendo/2015.1.224/kendo.silver.min.css\")", local);
                Assert.Contains("@Url.Content(\"~/Scripts/kendo/2015.1.224/kendo.all.min.js\")", local);
                Assert.Contains("kendo.rtl.min.css", local);
                Assert.Contains("<body class=\"k-rtl\">", local);

                // A second run with CDN on and RTL off rewrites the same layout. CDN script and
                // style entries replace the local paths, and the RTL class and stylesheet are
                // removed.
                new UpdateMasterPageAction().Execute(context, Args("MainAssemblyLoadInformation", OlderAssembly, "SkinName", "silver", "UseCdnSupport", true, "RenderRtl", false));
                string cdn = session.ReadFile("Views/Shared/_Layout.cshtml");
                Assert.Contains("<script src=\"http://cdn.kendostatic.com/2015.1.224/js/kendo.all.min.js\"></script>", cdn);
                Assert.Contains("http://cdn.kendostatic.com/2015.1.224/styles/kendo.silver.min.css", cdn);
                Assert.DoesNotContain("~/Scripts/kendo/", cdn);
                Assert.DoesNotContain("k-rtl", cdn);
                Assert.DoesNotContain("kendo.rtl.min.css", cdn);
            }
        }

        [Fact]
        public void DisableTelerikMvcJQuery_CallsTheLegacyPackageOfAProjectThatReferencesIt()
        {
            using (var session = new HostSession())
            {
                var legacy = new LegacyPackage();
                // The shell hands out this package instance for that GUID, so the test can see
                // whether DisableJQuery was called.
                session.VisualStudio.Shell.RegisterPackage(new Guid("0c0a0dfe-3485-470c-8830-1b6064e10d0f"), () => legacy);
                var context = Context(session);
                // With no legacy reference in the project, the action leaves the package alone.
                new DisableTelerikMvcJQueryAction().Execute(context, Args());
                Assert.False(legacy.JQueryDisabled);

                string projectFile = Path.Combine(session.ProjectFolder, "MvcApp.csproj");
                // The legacy reference is inserted after the System reference directly in the
                // project file on disk. Because the same context is reused, the second run must
                // pick up the change from the file.
                File.WriteAllText(projectFile, File.ReadAllText(projectFile).Replace("<Reference Include=\"System\" />", "<Reference Include=\"System\" /><Reference Include=\"Telerik.Web.Mvc, Version=2012.3.1018.340\" />"));
                new DisableTelerikMvcJQueryAction().Execute(context, Args());

                Assert.True(legacy.JQueryDisabled);
            }
        }

        /// <summary>
        /// Wraps the session's project through ProjectWrapFactory and pairs it with the session's
        /// package.
        /// </summary>
        internal static KendoUIMvcWizardContext Context(HostSession session) =>
            new KendoUIMvcWizardContext(ProjectWrapFactory.Instance.GetForProject(session.Project), session.Package);

        /// <summary>
        /// Builds the argument dictionary from alternating names and values, wrapping each value
        /// with PropertyData.Create. A repeated name keeps its last value, an odd count throws on
        /// the missing value, and no arguments give an empty dictionary.
        /// </summary>
        internal static IPropertyDataDictionary Args(params object[] namesAndValues)
        {
            var arguments = new PropertyDataDictionary();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                arguments[(string)namesAndValues[i]] = PropertyData.Create(namesAndValues[i + 1]);
            }

            return arguments;
        }

        private static string MainAssembly(string distribution) =>
            Path.Combine(distribution, "wrappers", "aspnetmvc", "Binaries", "Mvc5", "Kendo.Mvc.dll");

        /// <summary>The package of the legacy MVC product, whose DisableJQuery the action finds by name.</summary>
        public class LegacyPackage : IVsPackage
        {
            public bool JQueryDisabled { get; private set; }

            public void DisableJQuery() => this.JQueryDisabled = true;

            /// <summary>
            /// The remaining IVsPackage members do nothing and return 0, the success code;
            /// QueryClose always allows the close.
            /// </summary>
            public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) => 0;

            public int QueryClose(out int pfCanClose)
            {
                pfCanClose = 1;
                return 0;
            }

            public int Close() => 0;

            public int GetAutomationObject(string pszPropName, out object ppDisp)
            {
                ppDisp = null;
                return 0;
            }

            public int CreateTool(ref Guid rguidPersistenceSlot) => 0;

            public int ResetDefaults(uint grfFlags) => 0;

            public int GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage) => 0;
        }
    }
}
