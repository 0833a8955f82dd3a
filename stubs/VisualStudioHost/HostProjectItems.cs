// Stand-in for Visual Studio's project items (EnvDTE.ProjectItems / EnvDTE.ProjectItem): the files and folders of a project folder as
// its .csproj lists them. AddFromFile writes the item into the .csproj; Remove takes it out, Delete also removes it from disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VisualStudioHost
{
    public partial class HostProjectItems : EnvDTE.ProjectItems
    {
        private readonly HostProject project;
        private readonly string folder;

        /// <param name="folder">The relative path of the folder these items are in, "" for the project root, null under a file.</param>
        public HostProjectItems(HostProject project, string folder)
        {
            this.project = project;
            this.folder = folder;
        }

        public int Count => this.Items().Count();

        /// <summary>
        /// By 1-based position or by name; an unknown one throws ArgumentException, as in Visual Studio.
        /// </summary>
        public EnvDTE.ProjectItem Item(object index)
        {
            var item = index is int
                ? this.Items().ElementAtOrDefault((int)index - 1)
                : this.Items().FirstOrDefault(x => string.Equals(x.Name, index as string, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                throw new ArgumentException("No project item " + index);
            }

            return item;
        }

        public IEnumerator GetEnumerator() => this.Items().GetEnumerator();

        /// <summary>
        /// Adds a file that is in the project folder.
        /// </summary>
        public EnvDTE.ProjectItem AddFromFile(string FileName)
        {
            string relative = this.project.ToRelative(FileName);
            if (relative == null || !File.Exists(this.project.ToFullPath(relative)))
            {
                throw new ArgumentException("Not a file in the project folder: " + FileName);
            }

            this.project.AddItem(relative);
            return new HostProjectItem(this.project, relative, false);
        }

        private IEnumerable<HostProjectItem> Items() =>
            this.project.Children(this.folder).Select(x => new HostProjectItem(this.project, this.folder.Length == 0 ? x.Key : this.folder + "\\" + x.Key, x.Value));
    }

    public partial class HostProjectItem : EnvDTE.ProjectItem
    {
        private readonly HostProject project;
        private readonly string relativePath;
        private readonly bool isFolder;

        public HostProjectItem(HostProject project, string relativePath, bool isFolder)
        {
            this.project = project;
            this.relativePath = relativePath;
            this.isFolder = isFolder;
        }

        public string Name { get => this.relativePath.Split('\\').Last(); set => throw new NotImplementedException(); }

        public string Kind => this.isFolder ? HostProject.FolderKind : HostProject.FileKind;

        /// <summary>
        /// The full path on disk; a folder's ends with a separator, as in Visual Studio.
        /// </summary>
        public string FullPath => this.project.ToFullPath(this.relativePath) + (this.isFolder ? Path.DirectorySeparatorChar.ToString() : string.Empty);

        public EnvDTE.ProjectItems ProjectItems => new HostProjectItems(this.project, this.isFolder ? this.relativePath : null);

        public EnvDTE.Properties Properties => new HostProperties(new HostProperty("FullPath", this.FullPath));

        public EnvDTE.Project ContainingProject => this.project;

        public string get_FileNames(short index) => this.FullPath;

        /// <summary>
        /// Removes the item (a folder with everything below it) from the project, leaving the disk as it is.
        /// </summary>
        public void Remove()
        {
            this.project.RemoveItems(this.relativePath);
        }

        /// <summary>
        /// Removes the item from the project and deletes it from disk.
        /// </summary>
        public void Delete()
        {
            this.Remove();
            string path = this.project.ToFullPath(this.relativePath);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
