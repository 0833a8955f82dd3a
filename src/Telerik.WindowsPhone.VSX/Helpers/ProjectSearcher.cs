/*
 * Adapts the shared project searcher to the phone suite by giving it a wrap for each EnvDTE
 * project from the shared wrap factory, and by naming the Telerik.Windows.Core reference of a wrap
 * as the main assembly reference.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.ProjectListing;

    internal class ProjectSearcher : Telerik.VSX.ProjectListing.ProjectSearcher
    {
        public ProjectSearcher(EnvDTE.Solution solution)
            : base(solution)
        {
        }

        /// <summary>
        /// Whether the solution has a phone project of that target framework that uses the suite.
        /// </summary>
        public bool CheckIfProjectsExist(System.Version targetFramework)
        {
            // The version test is exact equality, so a project targeting 8.0 does not match a
            // request for 8.1.
            return this.GetTelerikEnabledProjects().Exists(p => p.TargetFramework == targetFramework);
        }

        protected override IProjectWrapUIComponents GetProjectWrap(EnvDTE.Project project)
        {
            return ProjectWrapFactory.Instance.GetForProject(project);
        }

        protected override ProjectAssemblyReferenceBase GetMainAssemblyReference(IProjectWrapUIComponents projectWrap)
        {
            return projectWrap.GetAssemblyReference("Telerik.Windows.Core");
        }
    }
}
