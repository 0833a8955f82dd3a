// Stand-in for the extension framework's project file manager, file locator, source control operator and log service:
// files are copied on disk and added to the host's project through EnvDTE ProjectItems.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Telerik.VSX.Internal;
using Telerik.VSX.WizardEngine.Helpers;

namespace Telerik.VSX.Internal.ProjectManagement
{
    public interface IProjectFileManager
    {
        bool ProjectItemExists(string projectRelativePath);

        bool ProjectDirectoryExists(string projectRelativePath);

        void CopyDirectoryContents(string sourceFolder, string projectRelativeTarget, bool overwrite = false, params string[] excludedNames);

        void UpdateDirectoryContents(string sourceFolder, string projectRelativeTarget, bool overwrite);

        void EnsureProjectItemDeleted(string projectRelativePath);

        void DeleteContents(string projectRelativeFolder, string projectRelativePathToKeep);
    }

    public class ProjectFileLocator
    {
        private const string PhysicalFolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
        private readonly IProjectWrap project;

        public ProjectFileLocator(IProjectWrap project)
        {
            this.project = project;
        }

        /// <summary>Walks the project items by the path's parts (case ignored); null when one is missing.</summary>
        public ProjectItem GetProjectItemForPath(string projectRelativePath)
        {
            ProjectItems items = this.project.DteProject.ProjectItems;
            ProjectItem current = null;
            foreach (string part in PathHelper.Normalize(projectRelativePath).Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = items == null ? null : items.Cast<ProjectItem>().FirstOrDefault(i => string.Equals(i.Name, part, StringComparison.OrdinalIgnoreCase));
                if (current == null)
                {
                    return null;
                }

                items = current.ProjectItems;
            }

            return current;
        }

        public static bool IsFolder(ProjectItem item)
        {
            return string.Equals(item.Kind, PhysicalFolderKind, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Every file item below the given items, as full paths.</summary>
        public static IEnumerable<string> GetFiles(ProjectItems items)
        {
            foreach (ProjectItem item in items)
            {
                if (IsFolder(item))
                {
                    foreach (var file in GetFiles(item.ProjectItems))
                    {
                        yield return file;
                    }
                }
                else
                {
                    yield return (string)item.Properties.Item("FullPath").Value;
                }
            }
        }
    }

    public class ProjectFileManager : IProjectFileManager
    {
        private const string LogTitle = "Project file";
        private readonly IProjectWrap project;
        private readonly ILogService logService;
        private readonly ProjectFileLocator locator;

        public ProjectFileManager(IProjectWrap project, ILogService logService)
        {
            this.project = project;
            this.logService = logService;
            this.locator = new ProjectFileLocator(project);
        }

        public bool ProjectItemExists(string projectRelativePath)
        {
            return this.locator.GetProjectItemForPath(projectRelativePath) != null;
        }

        /// <summary>Whether the project's folder holds that file (a path relative to it) on disk.</summary>
        public bool ProjectFileExists(string projectRelativePath)
        {
            return File.Exists(Path.Combine(this.project.ProjectFolderPath, PathHelper.Normalize(projectRelativePath)));
        }

        public bool ProjectDirectoryExists(string projectRelativePath)
        {
            var item = this.locator.GetProjectItemForPath(projectRelativePath);
            return item != null && ProjectFileLocator.IsFolder(item);
        }

        /// <summary>
        /// Copies every file below the source folder (sub folders included, those named in excludedNames left out) to the target
        /// folder of the project and adds each as a project item. An existing file is kept unless overwrite is set.
        /// </summary>
        public void CopyDirectoryContents(string sourceFolder, string projectRelativeTarget, bool overwrite = false, params string[] excludedNames)
        {
            this.CopyFiles(sourceFolder, projectRelativeTarget, overwrite, false, excludedNames);
        }

        /// <summary>Like CopyDirectoryContents, but only files that the target already has are copied.</summary>
        public void UpdateDirectoryContents(string sourceFolder, string projectRelativeTarget, bool overwrite)
        {
            this.CopyFiles(sourceFolder, projectRelativeTarget, overwrite, true, new string[0]);
        }

        /// <summary>Deletes the item (a folder with all below it) from the project and the disk; a missing item is no error.</summary>
        public void EnsureProjectItemDeleted(string projectRelativePath)
        {
            var item = this.locator.GetProjectItemForPath(projectRelativePath);
            if (item != null)
            {
                item.Delete();
            }
        }

        /// <summary>Deletes every child of the folder but the one at projectRelativePathToKeep.</summary>
        public void DeleteContents(string projectRelativeFolder, string projectRelativePathToKeep)
        {
            var folder = this.locator.GetProjectItemForPath(projectRelativeFolder);
            if (folder == null)
            {
                return;
            }

            string keepName = Path.GetFileName(PathHelper.Normalize(projectRelativePathToKeep).TrimEnd(Path.DirectorySeparatorChar));
            foreach (var child in folder.ProjectItems.Cast<ProjectItem>().ToList())
            {
                if (!string.Equals(child.Name, keepName, StringComparison.OrdinalIgnoreCase))
                {
                    child.Delete();
                }
            }
        }

        private void CopyFiles(string sourceFolder, string projectRelativeTarget, bool overwrite, bool onlyExisting, string[] excludedNames)
        {
            string source = Path.GetFullPath(PathHelper.Normalize(sourceFolder));
            if (!Directory.Exists(source))
            {
                this.logService.Warning(this.project.ProjectName, LogTitle, "Directory missing: " + sourceFolder);
                return;
            }

            string target = Path.Combine(this.project.ProjectFolderPath, PathHelper.Normalize(projectRelativeTarget));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string relative = file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar);
                if (relative.Split(Path.DirectorySeparatorChar).Any(part => excludedNames.Contains(part, StringComparer.OrdinalIgnoreCase)))
                {
                    continue;
                }

                string destination = Path.Combine(target, relative);
                bool exists = File.Exists(destination);
                if ((onlyExisting && !exists) || (exists && !overwrite))
                {
                    continue;
                }

                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(file, destination, true);
                    if (!this.ProjectItemExists(Path.Combine(PathHelper.Normalize(projectRelativeTarget), relative)))
                    {
                        this.project.DteProject.ProjectItems.AddFromFile(destination);
                    }
                    this.logService.Success(this.project.ProjectName, LogTitle, "Copied " + relative);
                }
                catch (Exception ex)
                {
                    this.logService.Warning(this.project.ProjectName, LogTitle, "Failed to copy " + relative + ": " + ex.Message);
                }
            }
        }
    }

    public interface IProjectItemSccOperator
    {
        void EnsureItemCheckedOut(string fullPath);
    }

    public class ProjectItemSccOperator : IProjectItemSccOperator
    {
        private readonly SourceControl sourceControl;

        public ProjectItemSccOperator(SourceControl sourceControl)
        {
            this.sourceControl = sourceControl;
        }

        public void EnsureItemCheckedOut(string fullPath)
        {
            if (this.sourceControl != null && this.sourceControl.IsItemUnderSCC(fullPath) && !this.sourceControl.IsItemCheckedOut(fullPath))
            {
                this.sourceControl.CheckOutItem(fullPath);
            }
        }
    }
}

namespace Telerik.VSX.WizardEngine.Helpers
{
    public enum LogItemType
    {
        Success,
        Warning,
        Error
    }

    public class LogItem
    {
        public LogItemType LogItemType { get; set; }

        public string Project { get; set; }

        public string Title { get; set; }

        public string Details { get; set; }
    }

    public interface ILogService
    {
        IList<LogItem> LogItems { get; }

        void Success(string project, string title, string details);

        void Warning(string project, string title, string details);

        void Error(string project, string title, string details);

        void Reset();
    }

    /// <summary>Collects the wizard's result log; warnings and errors also go to the standard error stream (the host's output pane).</summary>
    public class LogService : ILogService
    {
        private readonly List<LogItem> items = new List<LogItem>();

        public LogService(DTE dte)
        {
        }

        public IList<LogItem> LogItems
        {
            get { return this.items; }
        }

        public void Success(string project, string title, string details)
        {
            this.Add(LogItemType.Success, project, title, details);
        }

        public void Warning(string project, string title, string details)
        {
            this.Add(LogItemType.Warning, project, title, details);
        }

        public void Error(string project, string title, string details)
        {
            this.Add(LogItemType.Error, project, title, details);
        }

        public void Reset()
        {
            this.items.Clear();
        }

        public MainLogData GetMainLogData()
        {
            return new MainLogData
            {
                Succeeded = this.items.Count(i => i.LogItemType == LogItemType.Success),
                Warnings = this.items.Count(i => i.LogItemType == LogItemType.Warning)
            };
        }

        private void Add(LogItemType type, string project, string title, string details)
        {
            this.items.Add(new LogItem { LogItemType = type, Project = project, Title = title, Details = details });
            if (type != LogItemType.Success)
            {
                Console.Error.WriteLine("{0}: {1} [{2}] {3}", type, project, title, details);
            }
        }

        public class MainLogData
        {
            public int Succeeded { get; set; }

            public int Warnings { get; set; }
        }
    }
}
