// Stand-in for what Visual Studio tells beyond a project's files: the host's edition and registry root, a project item selected in
// Solution Explorer, and a project's properties (of its project system and of its phone flavour), read from the project file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace VisualStudioHost
{
    public partial class VisualStudio
    {
        /// <summary>
        /// The edition's name, "Professional" unless set (an express edition names itself, e.g. "PD Express").
        /// </summary>
        public string Edition { get; set; } = "Professional";

        /// <summary>
        /// The host's registry root below the machine's hive, as Visual Studio of that version has it.
        /// </summary>
        public string RegistryRoot => @"Software\Microsoft\VisualStudio\" + this.Version;

        /// <summary>
        /// Selects one project item (a file or a folder) in Solution Explorer.
        /// </summary>
        public void Select(EnvDTE.ProjectItem item)
        {
            ((HostSelectedItems)this.SelectedItems).Items = new List<HostSelectedItem> { new HostSelectedItem(item) };
        }
    }

    public partial class HostSelectedItems
    {
        /// <summary>
        /// By 1-based position, as in Visual Studio.
        /// </summary>
        public EnvDTE.SelectedItem Item(object index) => this.Items[(int)index - 1];
    }

    public partial class HostSelectedItem
    {
        public HostSelectedItem(EnvDTE.ProjectItem item)
        {
            this.ProjectItem = item;
        }
    }

    public partial class HostProject
    {
        private static readonly string[] PhoneProjectTypeGuids = { "{C089C8C0-30E0-4E22-80C0-CE093F111A43}", "{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}" };

        /// <summary>
        /// FullPath; TargetFrameworkMoniker ("identifier,Version=version[,Profile=profile]" from the project file's target framework
        /// properties), AssemblyName, DefaultNamespace (RootNamespace); and, for a phone project, WindowsPhoneProject.XapOutputs.
        /// A property the project file lacks is missing.
        /// </summary>
        internal HostProperty[] GetProperties()
        {
            var properties = new List<HostProperty> { new HostProperty("FullPath", this.FolderPath) };
            string identifier = this.Property("TargetFrameworkIdentifier") ?? ".NETFramework";
            string version = this.Property("TargetFrameworkVersion");
            string profile = this.Property("TargetFrameworkProfile");
            if (version != null)
            {
                properties.Add(new HostProperty("TargetFrameworkMoniker", identifier + ",Version=" + version + (string.IsNullOrEmpty(profile) ? string.Empty : ",Profile=" + profile)));
            }

            this.AddProperty(properties, "AssemblyName", this.Property("AssemblyName"));
            this.AddProperty(properties, "DefaultNamespace", this.Property("RootNamespace"));
            string typeGuids = this.Property("ProjectTypeGuids") ?? string.Empty;
            if (PhoneProjectTypeGuids.Any(x => typeGuids.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                properties.Add(new HostProperty("WindowsPhoneProject.XapOutputs", string.Equals(this.Property("XapOutputs"), "true", StringComparison.OrdinalIgnoreCase)));
            }

            return properties.ToArray();
        }

        private void AddProperty(List<HostProperty> properties, string name, string value)
        {
            if (value != null)
            {
                properties.Add(new HostProperty(name, value));
            }
        }

        /// <summary>
        /// The first value of that property in the project file's property groups, or null.
        /// </summary>
        private string Property(string name) =>
            this.Root.Elements(this.Ns + "PropertyGroup").Elements(this.Ns + name).Select(x => x.Value.Trim()).FirstOrDefault();
    }
}
