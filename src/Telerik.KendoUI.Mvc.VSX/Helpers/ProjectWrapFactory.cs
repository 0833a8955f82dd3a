/*
 * Supplies one shared factory that builds Kendo ProjectWrap instances for EnvDTE projects. It
 * hands the base factory a creator delegate that calls the ProjectWrap constructor. The instance
 * is created on first access to Instance and reused afterwards.
 */
using EnvDTE;
using Telerik.VSX.Internal.ProjectManagement;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	class ProjectWrapFactory : ProjectWrapFactoryBase<ProjectWrap>
	{
		private static ProjectWrapFactory instance;

		private static readonly ProjectWrapCreator<ProjectWrap> createWizardProject = new ProjectWrapCreator<ProjectWrap>(
			p =>
			{
				return new ProjectWrap(p);
			});

		ProjectWrapFactory() : base(ProjectWrapFactory.createWizardProject) { }

		/// <summary>
		/// Gets the single instance of the ProjectWrapFactory class.
		/// </summary>
		/// <value>The current.</value>
		public static ProjectWrapFactory Instance
		{
			get
			{
				if (ProjectWrapFactory.instance == null)
				{
					ProjectWrapFactory.instance = new ProjectWrapFactory();
				}
				return ProjectWrapFactory.instance;
			}
		}
	}
}
