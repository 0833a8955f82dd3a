// Stand-in for a project loaded in Visual Studio (EnvDTE.Project) over its .csproj file: the items and references the project's
// ProjectItems and VSProject objects show are the .csproj's, and every change they make is written back to it at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VisualStudioHost
{
    public partial class HostProject : EnvDTE.Project
    {
        internal const string FileKind = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
        internal const string FolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
        private static readonly string[] ItemTypes = { "Compile", "Content", "Page", "None", "Folder", "EmbeddedResource" };

        private readonly VisualStudio dte;
        private XDocument document;
        private string text;
        private readonly HostVSProject vsProject;

        public HostProject(VisualStudio dte, string fullName)
        {
            this.dte = dte;
            this.FullName = fullName;
            this.Ns = this.Root.Name.Namespace;
            this.vsProject = new HostVSProject(this);
        }

        public string FullName { get; }

        public string Name { get => Path.GetFileNameWithoutExtension(this.FullName); set => throw new NotImplementedException(); }

        public string UniqueName => HostProject.RelativePath(Path.GetDirectoryName(this.dte.Solution.FullName), this.FullName);

        public string Kind => "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";

        /// <summary>
        /// The project folder with a trailing separator, as Visual Studio's FullPath property gives it.
        /// </summary>
        public string FolderPath => Path.GetDirectoryName(this.FullName) + Path.DirectorySeparatorChar;

        public EnvDTE.ProjectItems ProjectItems => new HostProjectItems(this, string.Empty);

        public EnvDTE.Properties Properties => new HostProperties(this.GetProperties());

        public object Object => this.vsProject;

        public EnvDTE.DTE DTE => this.dte;

        internal XNamespace Ns { get; }

        /// <summary>
        /// The project file's root element, read again when something else has changed the file.
        /// </summary>
        internal XElement Root
        {
            get
            {
                string current = File.ReadAllText(this.FullName);
                if (current != this.text)
                {
                    this.document = XDocument.Parse(current);
                    this.text = current;
                }

                return this.document.Root;
            }
        }

        /// <summary>
        /// The project's file and folder items: relative path (with backslashes, as the project file holds it) and element.
        /// </summary>
        internal IEnumerable<XElement> Items => this.Root.Elements(this.Ns + "ItemGroup").Elements()
            .Where(x => ItemTypes.Contains(x.Name.LocalName) && x.Attribute("Include") != null).ToList();

        internal void Save()
        {
            this.document.Save(this.FullName);
            this.text = File.ReadAllText(this.FullName);
        }

        internal static string RelativePath(string folder, string fullPath)
        {
            string prefix = folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(prefix.Length).Replace(Path.DirectorySeparatorChar, '\\') : null;
        }

        /// <summary>
        /// Full path on disk of a path relative to the project folder, or of an absolute path, in either separator style.
        /// </summary>
        internal string ToFullPath(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
            return Path.GetFullPath(Path.Combine(this.FolderPath, path));
        }

        internal string ToRelative(string path) => RelativePath(this.FolderPath, this.ToFullPath(path));

        internal static string PathOf(XElement item) => item.Attribute("Include").Value.TrimEnd('\\');

        internal static bool IsAtOrBelow(string path, string relative) =>
            string.Equals(path, relative, StringComparison.OrdinalIgnoreCase) || path.StartsWith(relative + "\\", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The direct children of a folder ("" for the project root, null for a file): name and whether it is a folder, in project file order.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, bool>> Children(string parent)
        {
            var children = new List<KeyValuePair<string, bool>>();
            foreach (var item in parent == null ? new XElement[0] : this.Items)
            {
                string path = PathOf(item);
                if (parent.Length > 0 && !path.StartsWith(parent + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string[] rest = path.Substring(parent.Length == 0 ? 0 : parent.Length + 1).Split('\\');
                bool folder = rest.Length > 1 || item.Name.LocalName == "Folder";
                int index = children.FindIndex(x => string.Equals(x.Key, rest[0], StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    children.Add(new KeyValuePair<string, bool>(rest[0], folder));
                }
                else if (folder)
                {
                    children[index] = new KeyValuePair<string, bool>(children[index].Key, true);
                }
            }

            return children;
        }

        internal void AddItem(string relative)
        {
            if (!this.Items.Any(x => string.Equals(PathOf(x), relative, StringComparison.OrdinalIgnoreCase)))
            {
                string extension = Path.GetExtension(relative);
                string type = extension.Equals(".cs", StringComparison.OrdinalIgnoreCase) ? "Compile" : extension.Equals(".xaml", StringComparison.OrdinalIgnoreCase) ? "Page" : "Content";
                this.AddElement(new XElement(this.Ns + type, new XAttribute("Include", relative)));
            }
        }

        internal void RemoveItems(string relative)
        {
            this.Items.Where(x => IsAtOrBelow(PathOf(x), relative)).Remove();
            this.Save();
        }

        /// <summary>
        /// Appends the element to the first item group holding elements of its name, or to a new item group, and saves.
        /// </summary>
        internal void AddElement(XElement element)
        {
            var group = this.Root.Elements(this.Ns + "ItemGroup").FirstOrDefault(x => x.Elements(element.Name).Any());
            if (group == null)
            {
                group = new XElement(this.Ns + "ItemGroup");
                var last = this.Root.Elements(this.Ns + "ItemGroup").LastOrDefault();
                if (last != null)
                {
                    last.AddAfterSelf(group);
                }
                else
                {
                    this.Root.Add(group);
                }
            }

            group.Add(element);
            this.Save();
        }
    }
}
