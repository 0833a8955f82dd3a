/*
 * Keeps one lazily created factory whose base class is given a creator delegate that builds a
 * ProjectWrap around an EnvDTE project.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using EnvDTE;
    using Telerik.VSX.Internal.ProjectManagement;

    internal class ProjectWrapFactory : ProjectWrapFactoryBase<ProjectWrap>
    {
        /// <summary>
        /// The lambda only constructs a new wrap for the given project and does nothing else with
        /// it.
        /// </summary>
        private static ProjectWrapCreator<ProjectWrap> projectWrapCreator = new ProjectWrapCreator<ProjectWrap>(
            (Project p) =>
            {
                return new ProjectWrap(p);
            });

        private static ProjectWrapFactory instance;

        private ProjectWrapFactory()
            : base(ProjectWrapFactory.projectWrapCreator)
        {
        }

        public static ProjectWrapFactory Instance
        {
            get
            {
                // The factory is built on first access, and later calls return the same object.
                if (instance == null)
                {
                    instance = new ProjectWrapFactory();
                }

                return instance;
            }
        }
    }
}
