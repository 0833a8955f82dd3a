// Stand-in for the extension framework's wizard actions (Telerik.VSX.Actions, Telerik.VSX.WizardEngine.Actions,
// Telerik.VSX.Web.Actions): the reference update, the multi-project runner and the web.config merge from a template.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.WizardEngine;
using Telerik.WizardFramework;

namespace Telerik.VSX.WizardEngine.Actions
{
    public abstract class ActionBase
    {
        public abstract void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments);
    }
}

namespace Telerik.VSX.Actions
{
    using Telerik.VSX.WizardEngine.Actions;

    /// <summary>An action on one project; run from a scenario it works on the wizard's project.</summary>
    public abstract class ProjectActionBase : ActionBase
    {
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            this.Execute(wizardContext, arguments, wizardContext.Project);
        }

        public abstract void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap);
    }

    /// <summary>Runs a new T on each project of the "SelectedProjects" argument (a project lister's value).</summary>
    public class MultiProjectActionBase<T> : ActionBase where T : ProjectActionBase, new()
    {
        public const string SelectedProjectsKey = "SelectedProjects";

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            PropertyData projects;
            if (!arguments.TryGetValue(SelectedProjectsKey, out projects) || !(projects.Value is IEnumerable<IProjectWrapUIComponents>))
            {
                return;
            }

            foreach (var project in ((IEnumerable<IProjectWrapUIComponents>)projects.Value).ToList())
            {
                new T().Execute(wizardContext, arguments, project);
            }
        }
    }

    public class MultiProjectUpdateReferencesActionBase<T> : MultiProjectActionBase<T> where T : AdvancedUpdateReferencesAction, new()
    {
    }

    /// <summary>Points the project's main assembly reference at the "MainAssemblyLoadInformation" file.</summary>
    public abstract class UpdateReferencesAction : ProjectActionBase
    {
        private const string LogTitle = "References";

        protected abstract string MainAssemblyShortName { get; }

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            var existing = projectWrap.GetAssemblyReference(this.MainAssemblyShortName);
            string assemblyPath = this.GetAssemblyPath((string)arguments["MainAssemblyLoadInformation"].Value, existing);
            if (assemblyPath == null)
            {
                return;
            }

            var version = AssemblyWrapFactory.Instance.GetAssembly(assemblyPath).AssemblyName.Version;
            if (existing != null)
            {
                if (existing.Version == version.ToString() && string.Equals(PathHelper.Normalize(existing.Path), assemblyPath, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                existing.Remove();
            }

            ApplicationProjectAssemblyReference.Add(projectWrap.DteProject, assemblyPath);
            wizardContext.LogService.Success(projectWrap.ProjectName, LogTitle, string.Format("{0} {1} referenced.", this.MainAssemblyShortName, version));
        }

        /// <summary>The file to reference, or null to leave the project as it is.</summary>
        protected virtual string GetAssemblyPath(string mainAssemblyLoadInformation, ProjectAssemblyReferenceBase existingReference)
        {
            return PathHelper.Normalize(mainAssemblyLoadInformation);
        }
    }

    /// <summary>
    /// Updates a reference the project already has, keeping its flavour: when the chosen distribution has a binaries folder of the
    /// same name as the referenced file's folder (e.g. Mvc4 beside Mvc5), that one is referenced.
    /// </summary>
    public abstract class AdvancedUpdateReferencesAction : UpdateReferencesAction
    {
        public const string ShouldAddDistributionToSolutionKey = "ShouldAddDistributionToSolution";

        /// <summary>
        /// Updates the main reference, then the project's other references to assemblies of the old distribution folder that the new one
        /// holds, then hands them on (HandleInProjectReferences). The references are kept in the solution's copy of the distribution when
        /// ShouldAddDistributionToSolution is set or when the old main reference lay in the solution's product folder.
        /// </summary>
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            var old = projectWrap.GetAssemblyReference(this.MainAssemblyShortName);
            string oldFolder = old == null || string.IsNullOrEmpty(old.Path) ? null : Path.GetDirectoryName(PathHelper.Normalize(old.Path));
            base.Execute(wizardContext, arguments, projectWrap);
            var main = projectWrap.GetAssemblyReference(this.MainAssemblyShortName);
            if (main == null || string.IsNullOrEmpty(main.Path))
            {
                return;
            }

            string folder = Path.GetDirectoryName(PathHelper.Normalize(main.Path));
            var assemblyReferences = new List<string> { PathHelper.Normalize(main.Path) };
            var projectReferences = ((VSLangProj.VSProject)projectWrap.DteProject.Object).References;
            foreach (var reference in projectReferences.Cast<VSLangProj.Reference>().ToList())
            {
                string path = PathHelper.Normalize(reference.Path);
                if (oldFolder == null || string.IsNullOrEmpty(path) || reference.Name == main.Name || !string.Equals(Path.GetDirectoryName(path), oldFolder, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string updated = Path.Combine(folder, Path.GetFileName(path));
                if (!File.Exists(updated))
                {
                    continue;
                }

                if (!string.Equals(path, updated, StringComparison.OrdinalIgnoreCase))
                {
                    reference.Remove();
                    projectReferences.Add(updated);
                }

                assemblyReferences.Add(updated);
            }

            string solutionFolder = this.GetSolutionDistributionFolder(wizardContext, arguments, oldFolder, main.Version);
            this.HandleInProjectReferences(new InProjectReferenceManager(projectWrap, folder, solutionFolder), assemblyReferences);
        }

        protected virtual void HandleInProjectReferences(InProjectReferenceManager inprojectReferenceManager, IList<string> assemblyReferences)
        {
            inprojectReferenceManager.UpdateReferences(assemblyReferences);
        }

        /// <summary>&lt;solution folder&gt;\&lt;product folder&gt;\&lt;version&gt; when the references are to be kept in the solution, else null.</summary>
        private string GetSolutionDistributionFolder(WizardContext wizardContext, IPropertyDataDictionary arguments, string oldFolder, string version)
        {
            var context = wizardContext as Telerik.VSX.WizardFramework.WizardContextUIComponentsBase;
            string solutionDirectory = wizardContext.GetSolutionDirectory();
            if (context == null || solutionDirectory == null)
            {
                return null;
            }

            string productFolder = Path.Combine(solutionDirectory, context.ProductInfo.SolutionDirectory);
            PropertyData shouldAdd;
            bool add = arguments.TryGetValue(ShouldAddDistributionToSolutionKey, out shouldAdd) && shouldAdd.Value != null && bool.Parse(shouldAdd.Value.ToString());
            bool wasInSolution = oldFolder != null && (oldFolder + Path.DirectorySeparatorChar).StartsWith(productFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            return add || wasInSolution ? Path.Combine(productFolder, version) : null;
        }

        protected override string GetAssemblyPath(string mainAssemblyLoadInformation, ProjectAssemblyReferenceBase existingReference)
        {
            if (existingReference == null)
            {
                return null;
            }

            return GetSameFlavourAssembly(mainAssemblyLoadInformation, existingReference.Path);
        }

        /// <summary>The chosen assembly's twin in the binaries folder named like the referenced file's folder, else the chosen one.</summary>
        public static string GetSameFlavourAssembly(string chosenAssemblyPath, string referencedPath)
        {
            string chosen = PathHelper.Normalize(chosenAssemblyPath);
            string existingPath = PathHelper.Normalize(referencedPath);
            if (!string.IsNullOrEmpty(existingPath))
            {
                string flavour = Path.GetFileName(Path.GetDirectoryName(existingPath));
                string sibling = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(chosen)), flavour, Path.GetFileName(chosen));
                if (File.Exists(sibling))
                {
                    return sibling;
                }
            }

            return chosen;
        }
    }
}

namespace Telerik.VSX.TextTemplating
{
    using System.Text.RegularExpressions;

    /// <summary>Stand-in for the text templating host: expands each &lt;#= Name #&gt; of a template with the value of that name.</summary>
    public static class TextTemplate
    {
        private static readonly Regex Expression = new Regex(@"<#=\s*(?<name>\w+)\s*#>");

        public static string Transform(string template, IPropertyDataDictionary values)
        {
            return Expression.Replace(template, match =>
            {
                PropertyData value;
                if (!values.TryGetValue(match.Groups["name"].Value, out value))
                {
                    throw new InvalidOperationException("The template value '" + match.Groups["name"].Value + "' is not set.");
                }

                return value.Value == null ? string.Empty : value.Value.ToString();
            });
        }
    }

    /// <summary>Stand-in for the data access product's template detection; that product is not installed in the stand-in host.</summary>
    public class OpenAccessProjectTemplates
    {
        public OpenAccessProjectTemplates(EnvDTE80.DTE2 dte, Version targetFramework)
        {
        }

        public IPropertyDataDictionary GetOAPreWizardData()
        {
            return new PropertyDataDictionary();
        }
    }
}

namespace Telerik.VSX.TextTemplating.Configuration
{
    /// <summary>A template file (SourcePath, relative to its base folder) and the project file it produces (TargetPath).</summary>
    public class FileInfo
    {
        public string SourcePath { get; set; }

        public string TargetPath { get; set; }

        public string BaseFolder { get; private set; }

        public string SourceFullPath
        {
            get { return Path.Combine(PathHelper.Normalize(this.BaseFolder), PathHelper.Normalize(this.SourcePath)); }
        }

        public void SetBaseFolder(string folder)
        {
            this.BaseFolder = folder;
        }
    }
}

namespace Telerik.VSX.Web.WebConfigMerger
{
    public interface IMerger
    {
        void Merge(XElement target, XElement source);
    }

    public interface IMergerDefinition
    {
        IMerger CreateMerger();
    }

    public class MergerDefinition<T> : IMergerDefinition where T : IMerger, new()
    {
        public IMerger CreateMerger()
        {
            return new T();
        }
    }

    /// <summary>Adds each child of the template's node that the target node lacks (same name and key attribute).</summary>
    public class GenericNodeMerger : IMerger
    {
        private static readonly string[] KeyAttributes = { "namespace", "name", "key", "assembly", "path" };

        public void Merge(XElement target, XElement source)
        {
            foreach (var child in source.Elements())
            {
                if (!target.Elements().Any(existing => IsSameNode(existing, child)))
                {
                    target.Add(new XElement(child));
                }
            }
        }

        private static bool IsSameNode(XElement existing, XElement candidate)
        {
            if (existing.Name.LocalName != candidate.Name.LocalName)
            {
                return false;
            }

            string key = KeyAttributes.FirstOrDefault(a => candidate.Attribute(a) != null);
            return key == null ? XNode.DeepEquals(existing, candidate) : existing.Attribute(key) != null && existing.Attribute(key).Value == candidate.Attribute(key).Value;
        }
    }

    /// <summary>
    /// Merges a template configuration into an existing one, node by node, at the paths its mergers name. Only a section the target
    /// holds (the path's element below the root) is merged into; below it, missing elements are added.
    /// </summary>
    public class MergerManager
    {
        private readonly List<KeyValuePair<string, IMergerDefinition>> mergers = new List<KeyValuePair<string, IMergerDefinition>>();

        public MergerManager()
        {
            this.InitializeMergers();
        }

        protected virtual void InitializeMergers()
        {
            this.AddMerger("/configuration/system.web/pages/namespaces", new MergerDefinition<GenericNodeMerger>());
        }

        protected void AddMerger(string nodePath, IMergerDefinition definition)
        {
            this.mergers.Add(new KeyValuePair<string, IMergerDefinition>(nodePath, definition));
        }

        public void Merge(XDocument target, XDocument source)
        {
            foreach (var merger in this.mergers)
            {
                var sourceNode = Find(source.Root, merger.Key, false);
                string section = string.Join("/", merger.Key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Take(2));
                if (sourceNode != null && Find(target.Root, section, false) != null)
                {
                    merger.Value.CreateMerger().Merge(Find(target.Root, merger.Key, true), sourceNode);
                }
            }
        }

        /// <summary>Follows the path's element names from the root; with create, missing elements are added.</summary>
        private static XElement Find(XElement root, string nodePath, bool create)
        {
            var parts = nodePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (root == null || root.Name.LocalName != parts[0])
            {
                return null;
            }

            XElement current = root;
            foreach (string part in parts.Skip(1))
            {
                var next = current.Elements().FirstOrDefault(e => e.Name.LocalName == part);
                if (next == null)
                {
                    if (!create)
                    {
                        return null;
                    }

                    next = new XElement(current.Name.Namespace + part);
                    current.Add(next);
                }

                current = next;
            }

            return current;
        }
    }
}

namespace Telerik.VSX.Web.Actions
{
    using Telerik.VSX.Actions;
    using Telerik.VSX.TextTemplating;
    using Telerik.VSX.Web.WebConfigMerger;
    using FileInfo = Telerik.VSX.TextTemplating.Configuration.FileInfo;

    /// <summary>
    /// Expands a configuration template with the action's data and merges it into the project's file; a missing file is
    /// created from the template unless CreateWebConfigFileIfNotExists is off.
    /// </summary>
    public abstract class UpdateWebConfigActionBase : ProjectActionBase
    {
        private const string LogTitle = "Configuration";

        protected virtual bool CreateWebConfigFileIfNotExists
        {
            get { return true; }
        }

        protected abstract MergerManager CreateMergerManager();

        protected virtual void Init(IProjectWrap project, WizardContext wizardContext, IPropertyDataDictionary actionData)
        {
        }

        /// <summary>web.config from web.config.t4 of the "WebConfigTemplateFolder", or of the "TemplateFolder" without it.</summary>
        protected virtual FileInfo GetWebConfigTemplateFileInfo(IPropertyDataDictionary actionData)
        {
            string folder = (string)(actionData.ContainsKey("WebConfigTemplateFolder") ? actionData["WebConfigTemplateFolder"] : actionData["TemplateFolder"]).Value;
            var fileInfo = new FileInfo { SourcePath = "web.config.t4", TargetPath = "web.config" };
            fileInfo.SetBaseFolder(folder);
            return fileInfo;
        }

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            var actionData = new PropertyDataDictionary(arguments);
            this.Init(projectWrap, wizardContext, actionData);
            FileInfo template = this.GetWebConfigTemplateFileInfo(actionData);
            // The project item is found without regard to case (web.config names Web.config), and so is its file.
            var item = new ProjectFileLocator(projectWrap).GetProjectItemForPath(template.TargetPath);
            string target = item != null ? (string)item.Properties.Item("FullPath").Value : Path.Combine(projectWrap.ProjectFolderPath, PathHelper.Normalize(template.TargetPath));
            bool exists = File.Exists(target);
            if (!exists && !this.CreateWebConfigFileIfNotExists)
            {
                return;
            }

            string content = TextTemplate.Transform(File.ReadAllText(template.SourceFullPath), actionData);
            new ProjectItemSccOperator(wizardContext.DTE.SourceControl).EnsureItemCheckedOut(target);
            if (exists)
            {
                var document = XDocument.Load(target);
                this.CreateMergerManager().Merge(document, XDocument.Parse(content));
                document.Save(target);
            }
            else
            {
                File.WriteAllText(target, content);
                projectWrap.DteProject.ProjectItems.AddFromFile(target);
            }

            wizardContext.LogService.Success(projectWrap.ProjectName, LogTitle, template.TargetPath + " updated.");
        }
    }

    /// <summary>
    /// Creates the layout page the user chose to create: the file of the "MasterPage" path's name in the "TemplateFolder" is copied to
    /// that path of the project and added to it. An existing file is kept.
    /// </summary>
    public class CreateMasterPageAction : ProjectActionBase
    {
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            string masterPage = PathHelper.Normalize((string)arguments["MasterPage"].Value);
            string target = Path.Combine(projectWrap.ProjectFolderPath, masterPage);
            if (File.Exists(target))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(Path.Combine(PathHelper.Normalize((string)arguments["TemplateFolder"].Value), Path.GetFileName(masterPage)), target);
            projectWrap.DteProject.ProjectItems.AddFromFile(target);
            wizardContext.LogService.Success(projectWrap.ProjectName, "Layout", masterPage + " created.");
        }
    }

    /// <summary>Stands for the new-project start page action (a later issue); 012 only registers its assembly with the type resolver.</summary>
    public class SetDefaultStartPageAction
    {
    }
}
