/*
 * Computes where the project keeps its versioned skins. The constructor resolves the load
 * information of the project's Kendo.Mvc reference. GetSkinsFolder turns that assembly's version
 * into a path under the project's Content folder.
 */
using System;
using System.IO;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    public class KendoUIMvcProjectFolders
    {
        readonly string mainAssemblyLoadInformation;
        readonly IProjectWrap project;

        public KendoUIMvcProjectFolders(IProjectWrap project)
        {
            // Resolved once at construction and reused by every GetSkinsFolder call.
            this.mainAssemblyLoadInformation = GetMainAssemblyLoadInformation(project);
            this.project = project;
        }

        public string GetSkinsFolder()
        {
            Version mainAssemblyVersion = this.GetMainAssemblyVersion(this.mainAssemblyLoadInformation);

            string skinsFolderName = string.Format("kendo/{0}", new Version(mainAssemblyVersion.Major, mainAssemblyVersion.Minor, mainAssemblyVersion.Build).ToString());
            return Path.Combine(this.project.ProjectFolderPath, Path.Combine("Content", skinsFolderName));
        }

        /// <summary>
        /// Virtual so a derived class can supply the version in another way.
        /// </summary>
        protected virtual Version GetMainAssemblyVersion(string mainAssemblyLoadInformation)
        {
            AssemblyWrap assemblyWrap = AssemblyWrapFactory.Instance.GetAssembly(mainAssemblyLoadInformation);
            return assemblyWrap.AssemblyName.Version;
        }

        string GetMainAssemblyLoadInformation(IProjectWrap project)
        {
            AssemblyWrap mainAssemblyWrap = project.GetAssemblyReference("Kendo.Mvc").GetAssemblyReference();
            return mainAssemblyWrap.LoadInformation;
        }
    }
}
