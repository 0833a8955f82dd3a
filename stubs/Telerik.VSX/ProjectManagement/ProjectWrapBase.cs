// Stand-in for the extension framework's project wrap base (Telerik.VSX.ProjectManagement): reads the host project's properties.
using System;
using EnvDTE;

namespace Telerik.VSX.ProjectManagement
{
    public abstract class ProjectWrapBase
    {
        /// <summary>The value of the host project's property of that name (e.g. TargetFrameworkMoniker), or null when it has none.</summary>
        protected static object GetProjectProperty(Project project, string propertyName)
        {
            try
            {
                return project.Properties.Item(propertyName).Value;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
