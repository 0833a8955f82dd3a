/*
 * Gives the base redirection helper a Kendo UI MVC distribution searcher for the chosen MVC
 * version; all of its behaviour comes from that base.
 */
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    public class DistributionRedirectionHelper : DistributionRedirectionHelperBase
    {
        public DistributionRedirectionHelper(IProjectWrap project, TargetMvcVersion targetMvcVersion)
            :base(project, new KendoUIMvcDistributionSearcher(targetMvcVersion))
        {
        }
    }
}
