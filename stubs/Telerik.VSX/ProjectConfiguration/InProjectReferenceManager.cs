// Stand-in for the extension framework's in-project reference manager (Telerik.VSX.ProjectConfiguration): the references of a
// project to a distribution, kept either in the installed distribution or in a copy of it inside the solution.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using VSLangProj;

namespace Telerik.VSX.ProjectConfiguration
{
    /// <summary>
    /// A solution that keeps its own copy of the distribution holds it in &lt;solution folder&gt;\&lt;product folder&gt;\&lt;version&gt;\;
    /// the references then point at the copies there. The design-time assemblies of a referenced assembly (&lt;name&gt;.*Design.dll
    /// in the distribution's Design folder) belong in a Design folder beside it, where the designer looks for them.
    /// </summary>
    public class InProjectReferenceManager
    {
        public const string DesignFolderName = "Design";
        private readonly IProjectWrap project;
        private readonly string distributionFolder;
        private readonly string solutionDistributionFolder;
        private List<string> references = new List<string>();

        /// <param name="solutionDistributionFolder">The solution's copy of the distribution; null when the references stay in the distribution.</param>
        public InProjectReferenceManager(IProjectWrap project, string distributionFolder, string solutionDistributionFolder)
        {
            this.project = project;
            this.distributionFolder = distributionFolder;
            this.solutionDistributionFolder = solutionDistributionFolder;
        }

        /// <summary>The referenced files, after UpdateReferences.</summary>
        public IList<string> References
        {
            get { return this.references; }
        }

        /// <summary>Takes the distribution's referenced assemblies; with a solution copy, they are copied there and referenced from there.</summary>
        public void UpdateReferences(IList<string> assemblyReferences)
        {
            this.references = assemblyReferences.ToList();
            if (this.solutionDistributionFolder == null)
            {
                return;
            }

            Directory.CreateDirectory(this.solutionDistributionFolder);
            var projectReferences = ((VSProject)this.project.DteProject.Object).References;
            for (int i = 0; i < this.references.Count; i++)
            {
                string copy = Path.Combine(this.solutionDistributionFolder, Path.GetFileName(this.references[i]));
                if (!string.Equals(Path.GetFullPath(copy), Path.GetFullPath(this.references[i]), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(this.references[i], copy, true);
                }

                var existing = projectReferences.Find(Path.GetFileNameWithoutExtension(copy));
                if (existing != null)
                {
                    existing.Remove();
                }

                projectReferences.Add(copy);
                this.references[i] = copy;
            }
        }

        /// <summary>Copies the distribution's design-time assemblies of each referenced assembly into the Design folder beside it.</summary>
        public void UpdateDesignAssemblies()
        {
            string source = Path.Combine(this.distributionFolder, DesignFolderName);
            if (!Directory.Exists(source))
            {
                return;
            }

            foreach (string reference in this.references)
            {
                string target = Path.Combine(Path.GetDirectoryName(reference), DesignFolderName);
                if (string.Equals(Path.GetFullPath(target), Path.GetFullPath(source), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (string design in Directory.GetFiles(source, Path.GetFileNameWithoutExtension(reference) + ".*Design.dll"))
                {
                    Directory.CreateDirectory(target);
                    File.Copy(design, Path.Combine(target, Path.GetFileName(design)), true);
                }
            }
        }
    }
}
