/*
 * Decides which Kendo resources a project should get (scripts, style content, culture scripts and
 * editor templates) and then copies them into the project or removes them from it. Initialize
 * turns wizard arguments into flags; when the update-only arguments are present it queries
 * FileManager and the project, so both must already be set. ModifyResources finds the source
 * folders relative to the main assembly's directory and names the target folder after that
 * assembly's version. It then runs scripts, content and, if requested, editor templates in that
 * order. After each copy step, LogCopyResource reads the file manager's log counts and then resets
 * them.
 */
using System;
using System.Linq;
using Telerik.VSX.Actions;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.WizardEngine;
using System.IO;
using Telerik.VSX.Web.Helpers;
using System.Reflection;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine.Helpers;
using Telerik.KendoUI.Mvc.VSX.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    /// <summary>
    /// Supports copying of script files and content files containing style sheets
    /// </summary>
    partial class CopyResourcesAction : ProjectActionBase
    {
        /// <summary>
        /// Project-relative root for script copies; the versioned folder goes beneath it, e.g.
        /// Scripts\kendo\1.2.3.
        /// </summary>
        private static readonly string ScriptsFolderRelativePath = Path.Combine("Scripts", "kendo");
        private static readonly string ContentFolderRelativePath = Path.Combine("Content", "kendo");
        private const string EditorTemplatesResourceName = "Editor Templates";
        /// <summary>
        /// Name of the culture scripts folder in both the source js folder and the versioned
        /// target; the main script copy leaves it out and handles it in a separate step.
        /// </summary>
        private const string GlobalResourcesName = "cultures";

        private const string ResourceLogTitle = "Resource";
        /// <summary>
        /// {0} is the resource name passed to LogCopyResource, such as "Scripts" or "Content".
        /// </summary>
        private const string ResourceLogDetail = "Copy {0} files.";
        private const string ResourceLogCopyFailedWarningDetail = "Failed to copy some of the {0} files.";
        /// <summary>
        /// {0} is the resource name and {1} the directory that was looked for.
        /// </summary>
        private const string ResourceLogDirMissingWarningDetail = "Unable to copy {0}. Directory missing: {1}.";

        private bool shouldCopyEditorTemplates;
        private bool shouldOnlyUpdateEditorTemplates;
        /// <summary>
        /// Full file path of the main assembly. Its directory is the base for the relative source
        /// paths, and its version names the versioned target folder.
        /// </summary>
        private string mainAssemblyLoadInfo;

        private IProjectWrap project;
        private ILogService logService;
        private LogService fileManagerLogService;

        /// <summary>
        /// Gets a value indicating whether scripts should be copied
        /// </summary>
        protected bool ShouldCopyScripts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value signifying whether content files should be copied
        /// </summary>
        protected bool ShouldCopyContent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value signifying whether globalization resource scripts should be copied
        /// </summary>
        protected bool ShouldCopyGlobalResources
        {
            get;
            private set;
        }

        protected IProjectFileManager FileManager { get; set; }

        #region Overrides

        /// <summary>
        /// Any key that is absent leaves its flag at the default of false. A present key whose
        /// value is not of the cast type throws InvalidCastException.
        /// </summary>
        protected void Initialize(Telerik.WizardFramework.IPropertyDataDictionary arguments)
        {
            if (arguments.ContainsKey("MainAssemblyLoadInformation"))
            {
                this.mainAssemblyLoadInfo = (string)arguments["MainAssemblyLoadInformation"].Value;
            }
            
            if (arguments.ContainsKey("CopyEditorTemplates"))
            {
                this.shouldCopyEditorTemplates = (bool)arguments["CopyEditorTemplates"].Value;
            }

            if (arguments.ContainsKey("OnlyUpdateEditorTemplates"))
            {
                this.shouldOnlyUpdateEditorTemplates = (bool)arguments["OnlyUpdateEditorTemplates"].Value;
            }

            // The CDN choice limits the copying of culture scripts, and of scripts and content
            // when OnlyCopyScriptsAndContentIfUsingCdn is set.
            bool useCdnSupport = false;
            if (arguments.ContainsKey("UseCdnSupport"))
            {
                useCdnSupport = (bool)arguments["UseCdnSupport"].Value;
            }

            // Evaluate globalization resources flag
            if (arguments.ContainsKey("CopyGlobalResources"))
            {
                // Do not copy globalization resource scripts when using the CDN
                ShouldCopyGlobalResources = !useCdnSupport && ((bool)arguments["CopyGlobalResources"].Value);
            }


            // In update mode, culture scripts are re-copied when the project already has them,
            // even if the wizard did not ask for them.
            bool onlyUpdateGlobalResources = false;
            if (arguments.ContainsKey("OnlyUpdateGlobalResources"))
            {
                onlyUpdateGlobalResources = (bool)arguments["OnlyUpdateGlobalResources"].Value;
            }

            // In update mode, cultures are copied again only when the project already has them
            // under the referenced version's folder, unless Globalization is checked.
            if (onlyUpdateGlobalResources && !ShouldCopyGlobalResources)
            {
                // The version comes from the project's Kendo.Mvc reference, not the main assembly,
                // so this path needs the project to be set.
                string globalResourcesRelativePath = GetGlobalResourcesRelativePath();

                // Do not override the value from the "CopyGlobalResources" flag when Globalization is checked
                // as it already has a better notion whether to copy the files as it uses a different AssemblyReference  
                ShouldCopyGlobalResources = this.FileManager.ProjectItemExists(globalResourcesRelativePath);
            }

            bool onlyCopyScriptsAndContentIfUsingCdn = false;
            if (arguments.ContainsKey("OnlyCopyScriptsAndContentIfUsingCdn"))
            {
                onlyCopyScriptsAndContentIfUsingCdn = (bool)arguments["OnlyCopyScriptsAndContentIfUsingCdn"].Value;
            }

            bool onlyUpdateScriptsAndContent = false;
            if (arguments.ContainsKey("OnlyUpdateScriptsAndContent"))
            {
                onlyUpdateScriptsAndContent = (bool)arguments["OnlyUpdateScriptsAndContent"].Value;
            }

            // Update mode takes precedence over the CDN rule: each flag simply reflects whether
            // its Scripts\kendo or Content\kendo folder already exists in the project.
            if (onlyUpdateScriptsAndContent)
            {
                ShouldCopyScripts = this.FileManager.ProjectItemExists(ScriptsFolderRelativePath);
                ShouldCopyContent = this.FileManager.ProjectItemExists(ContentFolderRelativePath);
            }
            else
            {
                // Both flags are false only when the CDN is used and the wizard also asks to skip
                // copying for the CDN; otherwise both are true.
                if (onlyCopyScriptsAndContentIfUsingCdn && useCdnSupport)
                {
                    ShouldCopyScripts = false;
                    ShouldCopyContent = false;
                }
                else
                {
                    // Don't need to worry about using CDN when copying Content, as it is not served from content
                    ShouldCopyScripts = true;
                    ShouldCopyContent = true;
                }
            }
        }

        private void ModifyResources()
        {
            //Assumption: All references are found in the same folder
            string mainAssemblyFolder = Path.GetDirectoryName(this.mainAssemblyLoadInfo);
            // Loads the main assembly file from disk to read its version.
            string versionedFolder = GetKendoVersionedFolder(this.mainAssemblyLoadInfo);

            // Scripts come before content, and editor templates come last.
            ModifyScripts(mainAssemblyFolder, versionedFolder);
            ModifyContent(mainAssemblyFolder, versionedFolder);

            if (this.shouldCopyEditorTemplates)
            {
                CopyEditorTemplates(mainAssemblyFolder);
            }
        }

        private void ModifyScripts(string mainAssemblyFolder, string versionedFolder)
        {
            if (ShouldCopyScripts)
            {
                // The source folders sit four levels above the assembly folder, e.g. C:\a\b\c\d\e
                // gives C:\a\js and C:\a\vsdoc.
                string scriptsFolder = Path.Combine(mainAssemblyFolder, @"..\..\..\..\js");
                string target = Path.Combine(ScriptsFolderRelativePath, versionedFolder);
                string vsDocsFolder = Path.Combine(mainAssemblyFolder, @"..\..\..\..\vsdoc");

                string originalGlobalResources = Path.Combine(scriptsFolder, GlobalResourcesName);
                string targetGlobalResources = Path.Combine(target, GlobalResourcesName);

                // A versioned folder that already exists is left as it is. The cultures are
                // handled below either way.
                if (!this.FileManager.ProjectItemExists(target))
                {
                    // Copy all items in the target folder, excluding the cultures folder
                    this.FileManager.CopyDirectoryContents(scriptsFolder, target, false, GlobalResourcesName);

                    // Copy the content in the vsdoc folder as well
                    this.FileManager.CopyDirectoryContents(vsDocsFolder, target);

                    LogCopyResource("Scripts");
                }

                // Cultures are copied on every run while the flag is set; otherwise the versioned
                // cultures folder is removed so the project does not keep them.
                if (ShouldCopyGlobalResources)
                {
                    this.FileManager.CopyDirectoryContents(originalGlobalResources, targetGlobalResources);
                    LogCopyResource("Globalization");
                }
                else
                {
                    this.FileManager.EnsureProjectItemDeleted(targetGlobalResources);
                }

                // This runs whether or not the copy above happened, and it is given the kendo root
                // together with the current versioned target.
                this.FileManager.DeleteContents(ScriptsFolderRelativePath, target);
            }
            else
            {
                // When scripts are not wanted, the whole Scripts\kendo item is removed, including
                // any versioned folders and cultures inside it.
                this.FileManager.EnsureProjectItemDeleted(ScriptsFolderRelativePath);
            }
        }

        private void ModifyContent(string mainAssemblyFolder, string versionedFolder)
        {
            // Style sheets are read from the styles folder four levels above the assembly folder,
            // just as the scripts are.
            string contentFolder = Path.Combine(mainAssemblyFolder, @"..\..\..\..\styles");
            string target = Path.Combine(ContentFolderRelativePath, versionedFolder);

            if (ShouldCopyContent)
            {
                if (!this.FileManager.ProjectItemExists(target))
                {
                    this.FileManager.CopyDirectoryContents(contentFolder, target);
                    LogCopyResource("Content");
                }

                // This runs even when the versioned content folder already existed.
                this.FileManager.DeleteContents(ContentFolderRelativePath, target);
            }
            else
            {
                // The whole Content\kendo item is removed when content is not wanted.
                this.FileManager.EnsureProjectItemDeleted(ContentFolderRelativePath);
            }
        }

        private void CopyEditorTemplates(string mainAssemblyFolder)
        {
            string editorTemplateFilesPath;
            // When no template folder is found, only a warning is logged and nothing is copied.
            if (!this.TryGetEditorTemplatesFullPath(mainAssemblyFolder, this.project, out editorTemplateFilesPath))
            {
                logService.Warning(this.project.ProjectName, ResourceLogTitle, string.Format(ResourceLogDirMissingWarningDetail, EditorTemplatesResourceName, editorTemplateFilesPath));
                return;
            }

            // The update path and the copy path both target Views\Shared\EditorTemplates with the
            // same final argument.
            if (shouldOnlyUpdateEditorTemplates)
            {
                this.FileManager.UpdateDirectoryContents(editorTemplateFilesPath, "Views\\Shared\\EditorTemplates", true);
            }
            else
            {
                this.FileManager.CopyDirectoryContents(editorTemplateFilesPath, "Views\\Shared\\EditorTemplates", true);
            }

            LogCopyResource(EditorTemplatesResourceName);
        }

        /// <summary>
        /// Razor templates are used only when the project's default engine is Razor and that folder
        /// exists. Otherwise it falls back to ascx, even for Razor projects. When neither folder
        /// exists, the result is null and it returns false. The project must be a
        /// Helpers.ProjectWrap, or the cast throws.
        /// </summary>
        private bool TryGetEditorTemplatesFullPath(string mainAssemblyFolder, IProjectWrap projectWrap, out string result)
        {
            ViewEngine defaultEditorTemplatesViewEngine = Helpers.ViewEngineHelper.GetDefaultEditorTemplatesViewEngine((Helpers.ProjectWrap)projectWrap);
            // The EditorTemplates folders sit two levels above the assembly folder, not four.
            if (defaultEditorTemplatesViewEngine == ViewEngine.Razor && Directory.Exists(Path.Combine(mainAssemblyFolder, @"..\..\EditorTemplates\razor")))
            {
                result = Path.Combine(mainAssemblyFolder, @"..\..\EditorTemplates\razor");
                return true;
            }
            else if (Directory.Exists(Path.Combine(mainAssemblyFolder, @"..\..\EditorTemplates\ascx")))
            {
                result = Path.Combine(mainAssemblyFolder, @"..\..\EditorTemplates\ascx");
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Success is logged only when there are no warnings and at least one success. Warnings are
        /// replayed one by one and followed by a summary. With zero warnings and zero successes
        /// nothing is logged. The reset makes the next resource start from zero counts.
        /// </summary>
        private void LogCopyResource(string resourceName)
        {
            LogService.MainLogData resourceLogState = this.fileManagerLogService.GetMainLogData();
            if (resourceLogState.Warnings == 0 && resourceLogState.Succeeded > 0)
            {
                logService.Success(project.ProjectName, ResourceLogTitle, string.Format(ResourceLogDetail, resourceName));
            }
            else if (resourceLogState.Warnings > 0)
            {
                var specWarnings = from li in this.fileManagerLogService.LogItems where li.LogItemType == LogItemType.Warning select li;
                foreach (var warning in specWarnings)
                {
                    logService.Warning(project.ProjectName, warning.Title, warning.Details);
                }
                logService.Warning(project.ProjectName, ResourceLogTitle, string.Format(ResourceLogCopyFailedWarningDetail, resourceName));
            }
            this.fileManagerLogService.Reset();
        }

        private string GetKendoVersionedFolder(string mainAssemblyLoadInfo)
        {
            var assembly = Assembly.LoadFrom(mainAssemblyLoadInfo);

            var assemblyVersion = assembly.GetName().Version;
            return new Version(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build).ToString();
        }

        /// <summary>
        /// Gets the Globalization-related scripts relative path.
        /// </summary>
        /// <remarks>
        /// This method should return the same result as ModifyScripts() does, hence the DRY issue
        /// </remarks>
        /// <returns>A relative path of the versioned 'js/cultures' folder</returns>
        private string GetGlobalResourcesRelativePath()
        {
            //Assumption: All references are found in the same folder
            string kendoMvcVersion = this.project.GetAssemblyReference("Kendo.Mvc").Version;

            // This should produce the same folder name as GetKendoVersionedFolder, so the path
            // matches what ModifyScripts creates.
            string kendoVersionFolderName = GetKendoVersionedFolderName(kendoMvcVersion);
            return Path.Combine("Scripts", "kendo", kendoVersionFolderName, GlobalResourcesName);
        }

        private string GetKendoVersionedFolderName(string version)
        {
            int lastDotIndex = version.LastIndexOf('.');
            return version.Substring(0, lastDotIndex);
        }

        #endregion
    }
}
