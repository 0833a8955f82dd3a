// Stand-in for the extension framework's project wrap (Telerik.VSX.Internal.ProjectManagement): a project of the host's
// DTE with its references (VSLangProj) and its project file's properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;
using VSLangProj;
using Telerik.VSX.Internal;
using Telerik.VSX.ProjectManagement;

namespace Telerik.VSX.Internal.ProjectManagement
{
    public enum ProjectLanguage
    {
        CSharp,
        VisualBasic
    }

    public interface IProjectWrap
    {
        Project DteProject { get; }

        string ProjectName { get; }

        string ProjectFolderPath { get; }

        bool IsSupportedProject { get; }

        Version TargetFramework { get; }

        ProjectAssemblyReferenceBase GetAssemblyReference(string assemblyName);

        ProjectAssemblyReferenceBase GetMainAssemblyReference();

        string GetProjectGlobalProperty(string propertyName);
    }

    public interface IProjectWrapUIComponents : IProjectWrap
    {
        string TelerikControlsAssemblyName { get; }

        Version DistributionTargetFramework { get; }
    }

    public abstract class ProjectWrapUIComponentsBase : ProjectWrapBase, IProjectWrapUIComponents
    {
        protected ProjectWrapUIComponentsBase(Project dteProject)
        {
            this.DteProject = dteProject;
        }

        public Project DteProject { get; private set; }

        public string ProjectName
        {
            get { return this.DteProject.Name; }
        }

        public string ProjectFolderPath
        {
            get { return Path.GetDirectoryName(PathHelper.Normalize(this.DteProject.FullName)); }
        }

        public abstract bool IsSupportedProject { get; }

        /// <summary>The version of the project's target framework moniker (e.g. 4.5 for ".NETFramework,Version=v4.5"), else the empty version.</summary>
        public virtual Version TargetFramework
        {
            get
            {
                var moniker = GetProjectProperty(this.DteProject, "TargetFrameworkMoniker") as string;
                return string.IsNullOrEmpty(moniker) ? TargetFrameworkConstants.EmptyTargetFrameworkVersion : new System.Runtime.Versioning.FrameworkName(moniker).Version;
            }
        }

        public abstract string TelerikControlsAssemblyName { get; }

        public abstract Version DistributionTargetFramework { get; }

        protected abstract string MainAssemblyName { get; }

        public ProjectAssemblyReferenceBase GetAssemblyReference(string assemblyName)
        {
            return ApplicationProjectAssemblyReference.Retrieve(this.DteProject, assemblyName);
        }

        public ProjectAssemblyReferenceBase GetMainAssemblyReference()
        {
            return this.GetAssemblyReference(this.MainAssemblyName);
        }

        /// <summary>The value of the first project file property of that name, or null.</summary>
        public string GetProjectGlobalProperty(string propertyName)
        {
            var property = this.LoadProjectFile().Descendants().FirstOrDefault(e => e.Name.LocalName == propertyName && e.Parent != null && e.Parent.Name.LocalName == "PropertyGroup");
            return property == null ? null : property.Value;
        }

        protected abstract void ResetReferenceDependencies();

        /// <summary>Reads the project type GUIDs from the project file, as the host's aggregated project would list them.</summary>
        protected bool CheckIsProjectOfType(string projectTypeGuid)
        {
            string typeGuids = this.GetProjectGlobalProperty("ProjectTypeGuids") ?? string.Empty;
            return typeGuids.IndexOf(projectTypeGuid, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private XDocument LoadProjectFile()
        {
            return XDocument.Load(PathHelper.Normalize(this.DteProject.FullName));
        }
    }

    public abstract class ProjectAssemblyReferenceBase
    {
        public abstract string Name { get; }

        public abstract string Version { get; }

        public abstract string Path { get; }

        public AssemblyWrap GetAssemblyReference()
        {
            return AssemblyWrapFactory.Instance.GetAssembly(this.Path);
        }

        public abstract void Remove();
    }

    /// <summary>A reference of the project's VSLangProj reference list.</summary>
    public class ApplicationProjectAssemblyReference : ProjectAssemblyReferenceBase
    {
        private readonly Reference reference;

        public ApplicationProjectAssemblyReference(Reference reference)
        {
            this.reference = reference;
        }

        public override string Name
        {
            get { return this.reference.Name; }
        }

        public override string Version
        {
            get { return this.reference.Version; }
        }

        public override string Path
        {
            get { return this.reference.Path; }
        }

        public override void Remove()
        {
            this.reference.Remove();
        }

        /// <summary>The reference whose name equals the given one, case ignored, or null.</summary>
        public static ProjectAssemblyReferenceBase Retrieve(Project project, string assemblyName)
        {
            var vsProject = project.Object as VSProject;
            if (vsProject == null)
            {
                return null;
            }

            foreach (Reference reference in vsProject.References)
            {
                if (string.Equals(reference.Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ApplicationProjectAssemblyReference(reference);
                }
            }

            return null;
        }

        public static void Add(Project project, string assemblyPath)
        {
            ((VSProject)project.Object).References.Add(assemblyPath);
        }
    }

    public delegate T ProjectWrapCreator<T>(Project project) where T : IProjectWrap;

    public abstract class ProjectWrapFactoryBase<T> where T : IProjectWrap
    {
        private readonly ProjectWrapCreator<T> creator;

        protected ProjectWrapFactoryBase(ProjectWrapCreator<T> creator)
        {
            this.creator = creator;
        }

        public T GetForProject(Project project)
        {
            return this.creator(project);
        }

        /// <summary>The wrap of the first project selected in the host (a selected item of a project counts for it), or null.</summary>
        public T GetForFirstSelectedProject(IServiceProvider serviceProvider)
        {
            var project = SelectedProjectHelper.GetFirstSelectedProject(serviceProvider);
            return project == null ? default(T) : this.GetForProject(project);
        }
    }
}
