using System.Collections.Generic;
using EnvDTE;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectListing;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	/// <summary>
	/// Narrows the projects that reference the component assembly to those whose System.Web.MVC
	/// major version matches.
	/// </summary>
	class ProjectSearcher : Telerik.VSX.ProjectListing.ProjectSearcher
	{
		public ProjectSearcher(EnvDTE.Solution solution) : base(solution)
		{
		}

		public List<IProjectWrapUIComponents> GetTelerikEnabledProjectsByMainAssemblyMvcVersion(TargetMvcVersion mvcVersion)
		{
			List<IProjectWrapUIComponents> telerikEnabledProjects = base.GetTelerikEnabledProjects();
			List<IProjectWrapUIComponents> projectsForThisMvc = new List<IProjectWrapUIComponents>();
			foreach (IProjectWrapUIComponents projWrap in telerikEnabledProjects)
			{
				// This assumes every wrap comes from ProjectWrapFactory; any other type throws
				// InvalidCastException.
				ProjectWrap kendoProjWrap = (ProjectWrap)projWrap;
				if (mvcVersion == kendoProjWrap.GetMvcVersion())
				{
					projectsForThisMvc.Add(projWrap);
				}
			}

			return projectsForThisMvc;
		}

		/// <summary>
		/// Checks if there are any projects for the specified MVC version.
		/// <remarks>It is preferred to use this method so no unnecessary operations are performed.
		/// Currently the CheckIfProjectsExist method calls GetTelerikEnabledProjectsByMainAssemblyMvcVersion which
		/// performs lookup in all references</remarks>
		/// </summary>
		/// <param name="mvcVersion"></param>
		/// <returns></returns>
		public bool CheckIfProjectsExist(TargetMvcVersion mvcVersion)
		{
			// Builds the full filtered list, so it costs the same as the lookup itself.
			List<IProjectWrapUIComponents> telerikEnabledProjects = this.GetTelerikEnabledProjectsByMainAssemblyMvcVersion(mvcVersion);
			return telerikEnabledProjects.Count > 0;
		}

		protected override IProjectWrapUIComponents GetProjectWrap(Project project)
		{
			return ProjectWrapFactory.Instance.GetForProject(project);
		}

		/// <summary>
		/// A project counts as using the suite when it references Kendo.Mvc.
		/// </summary>
		protected override ProjectAssemblyReferenceBase GetMainAssemblyReference(IProjectWrapUIComponents projectWrap)
		{
			return projectWrap.GetAssemblyReference(ProjectWrap.KendoUIAssemblyName);
		}
	}
}
