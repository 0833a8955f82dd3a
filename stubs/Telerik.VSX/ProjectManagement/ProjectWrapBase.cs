// Stand-in for the extension framework's project wrap base (Telerik.VSX.Internal.ProjectManagement: reads the host project's
// properties) and its selection helper (Telerik.VSX.ProjectManagement: the project selected in the host).
using System;
using EnvDTE;

namespace Telerik.VSX.Internal.ProjectManagement
{
    public abstract class ProjectWrapBase
    {
        /// <summary>The value of the host project's property of that name (e.g. TargetFrameworkMoniker), or null when it has none.</summary>
        public static object GetProjectProperty(Project project, string propertyName)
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

namespace Telerik.VSX.ProjectManagement
{
    public static class SelectedProjectHelper
    {
        public static Project GetFirstSelectedProject(IServiceProvider serviceProvider)
        {
            var dte = (DTE)serviceProvider.GetService(typeof(DTE));
            if (dte == null || dte.SelectedItems == null)
            {
                return null;
            }

            foreach (SelectedItem item in dte.SelectedItems)
            {
                var project = item.Project ?? (item.ProjectItem == null ? null : item.ProjectItem.ContainingProject);
                if (project != null)
                {
                    return project;
                }
            }

            return null;
        }
    }
}
