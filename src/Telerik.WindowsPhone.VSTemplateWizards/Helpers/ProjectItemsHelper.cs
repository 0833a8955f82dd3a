/*
 * Works out where the folder selected in Solution Explorer sits inside the project, as a
 * forward-slash relative path, and reads the version of a named reference of a project.
 * GetSelectedFolderRelativePath takes the first selected item from the host, replaces a file with
 * its directory, and falls back to the project folder when no project item is selected. It then
 * cuts the project folder's length off the front of the path, switches separators to '/', and ends
 * a non-empty result with '/'.
 */
using System.IO;
using EnvDTE;
using Telerik.VSX.Internal.ProjectManagement;
using VSLangProj;

namespace Telerik.WindowsPhone.VSTemplateWizards.Helpers
{
    internal class ProjectItemsHelper
    {
        /// <summary>
        /// Example: project folder C:\P\App\ and selected file C:\P\App\Views\Main.xaml give the
        /// directory C:\P\App\Views, then "Views", then "Views/". Selecting the project node itself
        /// gives "".
        /// </summary>
        public string GetSelectedFolderRelativePath(DTE dte, IProjectWrap projectWrap)
        {
            var projectFolderPath = projectWrap.ProjectFolderPath;
            var pathToSelectedFolder = this.GetSelectedFolder(dte, projectWrap);
            var selectedFolderRelativePath = this.GetSelectedFolderRelativePath(projectFolderPath, pathToSelectedFolder);
            selectedFolderRelativePath = selectedFolderRelativePath.Replace('\\', '/');
            selectedFolderRelativePath = this.AddTrailingSlashIfNotEmpty(selectedFolderRelativePath);

            return selectedFolderRelativePath;
        }

        /// <summary>
        /// Either failure leaves referenceVersion as an empty string and returns false, so callers
        /// can use the out value without checking the result.
        /// </summary>
        public bool TryGetProjectReferenceVersion(string referenceName, VSProject project, out string referenceVersion)
        {
            referenceVersion = string.Empty;

            if (project.References == null)
            {
                return false;
            }

            var desiredProjectReference = project.References.Item(referenceName);

            if (desiredProjectReference == null)
            {
                return false;
            }

            referenceVersion = desiredProjectReference.Version;

            return true;
        }

        private string GetSelectedFolderRelativePath(string projectFolderPath, string selectedFolderPath)
        {
            // Trimming separators from both ends keeps a trailing '\' on either path from shifting
            // the length used below.
            var projectFolderPathWithoutRootSymbols = projectFolderPath.Trim(Path.DirectorySeparatorChar);
            var selectedFolderPathWithoutRootSymbols = selectedFolderPath.Trim(Path.DirectorySeparatorChar);

            // The selected path must start with the project path, because only its length is cut
            // off and the prefix is not compared. A selected path shorter than the project path
            // makes Substring throw.
            var selectedFolderRelativePath = selectedFolderPathWithoutRootSymbols.Substring(projectFolderPathWithoutRootSymbols.Length, selectedFolderPathWithoutRootSymbols.Length - projectFolderPathWithoutRootSymbols.Length);

            return selectedFolderRelativePath.Trim(Path.DirectorySeparatorChar);
        }

        private string AddTrailingSlashIfNotEmpty(string selectedFolderRelativePath)
        {
            if (!string.IsNullOrEmpty(selectedFolderRelativePath))
            {
                return selectedFolderRelativePath + "/";
            }
            else
            {
                return selectedFolderRelativePath;
            }
        }

        private string GetSelectedFolder(DTE dte, IProjectWrap project)
        {
            var selectedItem = this.GetSelectedItem(dte);

            if (selectedItem != null && selectedItem.ProjectItem != null)
            {
                // DTE collections are 1-based, so index 1 is the item's first file name. For a
                // folder item this is the folder path, which File.Exists reports as false, so it
                // is kept unchanged.
                var selectedFolderPath = selectedItem.ProjectItem.FileNames[1];
                if (File.Exists(selectedFolderPath))
                {
                    selectedFolderPath = Path.GetDirectoryName(selectedFolderPath);
                }
                return selectedFolderPath;
            }
            else if (project != null)
            {
                return project.ProjectFolderPath;
            }
            else
            {
                return string.Empty;
            }
        }

        private SelectedItem GetSelectedItem(DTE dte)
        {
            // DTE collections are 1-based, so this is the first selected item; none when nothing is selected.
            return dte.SelectedItems.Count > 0 ? dte.SelectedItems.Item(1) : null;
        }
    }
}
