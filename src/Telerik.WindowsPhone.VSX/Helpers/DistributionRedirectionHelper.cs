/*
 * Builds the base redirection helper for a project with a new WPDistributionSearcher, so
 * distribution lookups follow the Windows Phone search rules.
 */
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.WindowsPhone.VSX.AssemblyDiscovery;

namespace Telerik.WindowsPhone.VSX.Helpers
{
    public class DistributionRedirectionHelper : DistributionRedirectionHelperBase
    {
        public DistributionRedirectionHelper(IProjectWrap project)
            : base(project, new WPDistributionSearcher())
        {
        }
    }
}
