// Stand-in for Visual Studio's C# project automation (VSLangProj.VSProject, References, Reference): the project's assembly references
// are the .csproj's <Reference> elements; Add and Remove write them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace VisualStudioHost
{
    public partial class HostVSProject : VSLangProj.VSProject
    {
        public HostVSProject(HostProject project)
        {
            this.References = new HostReferences(project);
        }

        public VSLangProj.References References { get; }
    }

    public partial class HostReferences : VSLangProj.References
    {
        private readonly HostProject project;

        public HostReferences(HostProject project)
        {
            this.project = project;
        }

        public VSLangProj.Reference Item(object index) =>
            index is int ? this.All().ElementAt((int)index - 1) : this.Find((string)index);

        public IEnumerator GetEnumerator() => this.All().GetEnumerator();

        public VSLangProj.Reference Find(string bstrIdentity) =>
            this.All().FirstOrDefault(x => string.Equals(x.Name, bstrIdentity, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// References the assembly file, by its full name and a hint path relative to the project; an assembly of that name already
        /// referenced is returned as it is.
        /// </summary>
        public VSLangProj.Reference Add(string bstrPath)
        {
            string path = Path.GetFullPath(bstrPath.Replace('\\', Path.DirectorySeparatorChar));
            AssemblyName name = AssemblyName.GetAssemblyName(path);
            var existing = this.Find(name.Name);
            if (existing != null)
            {
                return existing;
            }

            string hintPath = Uri.UnescapeDataString(new Uri(this.project.FolderPath).MakeRelativeUri(new Uri(path)).OriginalString).Replace('/', '\\');
            var element = new XElement(this.project.Ns + "Reference", new XAttribute("Include", name.FullName), new XElement(this.project.Ns + "HintPath", hintPath));
            this.project.AddElement(element);
            return new HostReference(this.project, element);
        }

        private IEnumerable<HostReference> All() =>
            this.project.Root.Elements(this.project.Ns + "ItemGroup").Elements(this.project.Ns + "Reference").Select(x => new HostReference(this.project, x)).ToList();
    }

    public partial class HostReference : VSLangProj.Reference
    {
        private readonly HostProject project;
        private readonly string include;
        private readonly AssemblyName name;

        public HostReference(HostProject project, XElement element)
        {
            this.project = project;
            this.include = element.Attribute("Include").Value;
            this.name = new AssemblyName(this.include);
            if (File.Exists(this.Path))
            {
                this.name = AssemblyName.GetAssemblyName(this.Path);
            }
        }

        public string Name => this.name.Name;

        public string Identity => this.name.Name;

        /// <summary>
        /// The full path of the hint path, "" for a reference resolved elsewhere (framework, global assembly cache).
        /// </summary>
        public string Path
        {
            get
            {
                string hint = this.Element.Element(this.project.Ns + "HintPath")?.Value;
                return hint == null ? string.Empty : this.project.ToFullPath(hint);
            }
        }

        public string Version => (this.name.Version ?? new Version(0, 0, 0, 0)).ToString();

        /// <summary>
        /// The reference's element in the project file as it is now.
        /// </summary>
        private XElement Element => this.project.Root.Elements(this.project.Ns + "ItemGroup").Elements(this.project.Ns + "Reference")
            .First(x => x.Attribute("Include").Value == this.include);

        public void Remove()
        {
            this.Element.Remove();
            this.project.Save();
        }
    }
}
