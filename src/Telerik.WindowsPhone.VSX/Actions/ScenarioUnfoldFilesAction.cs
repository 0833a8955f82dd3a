/*
 * Unfolds template files only when ShouldExecute allows it. Before unfolding, it adds three values
 * to the action data that the templates can use: the selected folder's path relative to the
 * project (forward slashes, with a trailing slash), the project name, and the version of the
 * project's "Microsoft.Phone.Controls" reference. A value is added only when its key is not
 * already present, so anything the base class or the caller supplied wins. The folder comes from
 * the first selected item in the IDE, or from the project folder when nothing in the project is
 * selected.
 */
using System;
using System.IO;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.TextTemplating.Actions;
using Telerik.VSX.WizardEngine;
using Telerik.WizardFramework;
using VSLangProj;

namespace Telerik.WindowsPhone.VSX.Actions
{
    class ScenarioUnfoldFilesAction : Telerik.VSX.TextTemplating.Actions.UnfoldFilesAction
    {
        const string MicrosoftPhoneControlsAssemblyName = "Microsoft.Phone.Controls";
        /// <summary>
        /// This key stays absent from the action data when the project has no reference by this
        /// name.
        /// </summary>
        const string PropertyKeyMicrosoftPhoneControlsVersion = "MicrosoftPhoneControlsVersion";

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            // When ShouldExecute returns false, nothing is unfolded and PopulateActionData is not
            // reached through this call.
            if (ShouldExecute(arguments))
            {
                base.Execute(wizardContext, arguments);
            }
        }

        protected override void PopulateActionData(IPropertyDataDictionary actionData, WizardContext wizardContext)
        {
            base.PopulateActionData(actionData, wizardContext);

            // The base class fills actionData first, so the ContainsKey checks here keep any value
            // it already set.
            if (!actionData.ContainsKey(GlobalConstants.PropertyKeySelectedFolderRelativePath))
            {
                var selectedFolderRelativePath = GetSelectedFolderRelativePath(wizardContext);
                actionData[GlobalConstants.PropertyKeySelectedFolderRelativePath] = PropertyData.Create(selectedFolderRelativePath);
            }

            if (!actionData.ContainsKey(GlobalConstants.PropertyKeyProjectName))
            {
                var projectName = wizardContext.Project.ProjectName;
                actionData[GlobalConstants.PropertyKeyProjectName] = PropertyData.Create(projectName);
            }

            // The DTE project's Object is read through dynamic and assigned to the VSLangProj
            // view, which exposes the References collection.
            VSProject projectAsVsProject = ((dynamic)wizardContext.Project.DteProject).Object;
            string assemblyVersion;
            // Because of short-circuit evaluation, the reference lookup only runs when the key is
            // still missing.
            if (!actionData.ContainsKey(PropertyKeyMicrosoftPhoneControlsVersion) &&
                TryGetProjectReferenceVersion(MicrosoftPhoneControlsAssemblyName, projectAsVsProject, out assemblyVersion))
            {
                actionData[PropertyKeyMicrosoftPhoneControlsVersion] = PropertyData.Create(assemblyVersion);
            }
        }

        /// <summary>
        /// Works out the selected folder, makes it relative to the project folder, switches to
        /// forward slashes and appends "/" unless the result is empty, so the project root yields
        /// "".
        /// </summary>
        string GetSelectedFolderRelativePath(WizardContext wizardContext)
        {
            IProjectWrap project = wizardContext.Project;
            string projectFolderPath = project.ProjectFolderPath;
            string selectedFolderPath = GetSelectedFolder(wizardContext);

            string selectedFolderRelativePath = GetSelectedFolderRelativePath(projectFolderPath, selectedFolderPath);
            selectedFolderRelativePath = selectedFolderRelativePath.Replace('\\', '/');

            selectedFolderRelativePath = AddTrailingSlashIfNotEmpty(selectedFolderRelativePath);
            return selectedFolderRelativePath;
        }

        /// <summary>
        /// A selected file stands for its containing folder; with no selected project item the
        /// project folder is used.
        /// </summary>
        string GetSelectedFolder(WizardContext wizardContext)
        {
            // EnvDTE collections are one-based, so Item(1) is the first selected item and
            // FileNames[1] is its first file name.
            var selectedItems = wizardContext.DTE.SelectedItems;
            var selectedItem = selectedItems.Count > 0 ? selectedItems.Item(1) : null;
            if (selectedItem != null && selectedItem.ProjectItem != null)
            {
                var selectedFolderPath = selectedItem.ProjectItem.FileNames[1];
                // A path that is an existing file is replaced by its directory. Any other path is
                // taken to be a folder as it stands.
                if (File.Exists(selectedFolderPath))
                {
                    selectedFolderPath = Path.GetDirectoryName(selectedFolderPath);
                }

                return selectedFolderPath;
            }

            return wizardContext.Project.ProjectFolderPath;
        }

        /// <summary>
        /// Both paths are trimmed of separators at both ends, and the project path's length is cut
        /// off the front of the selected path. Example: project "C:\P\" and selection "C:\P\Views"
        /// become "C:\P" and "C:\P\Views"; Substring(4) gives "\Views", which trims to "Views".
        /// This relies on the selected path starting with the project path.
        /// </summary>
        string GetSelectedFolderRelativePath(string projectFolderPath, string selectedFolderPath)
        {
            char[] trimChars = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string trimmedProjectFolderPath = projectFolderPath.Trim(trimChars);
            string trimmedSelectedFolderPath = selectedFolderPath.Trim(trimChars);

            string selectedFolderRelativePath = trimmedSelectedFolderPath.Substring(trimmedProjectFolderPath.Length, trimmedSelectedFolderPath.Length - trimmedProjectFolderPath.Length);
            return selectedFolderRelativePath.Trim(trimChars);
        }

        /// <summary>
        /// Empty or null input is returned unchanged, so the project root never becomes "/".
        /// </summary>
        string AddTrailingSlashIfNotEmpty(string selectedFolderRelativePath)
        {
            if (!string.IsNullOrEmpty(selectedFolderRelativePath))
            {
                return selectedFolderRelativePath + "/";
            }

            return selectedFolderRelativePath;
        }

        /// <summary>
        /// Returns false with an empty version when the project has no References collection or the
        /// named lookup returns null. Otherwise it returns true and the reference's Version string.
        /// </summary>
        private bool TryGetProjectReferenceVersion(string referenceName, VSProject project, out string referenceVersion)
        {
            referenceVersion = string.Empty;

            if (project.References == null)
            {
                return false;
            }

            var reference = project.References.Item(referenceName);
            if (reference == null)
            {
                return false;
            }

            referenceVersion = reference.Version;
            return true;
        }
    }
}
