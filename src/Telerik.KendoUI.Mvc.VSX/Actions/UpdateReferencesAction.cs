/*
 * Reuses the base reference-update action unchanged except for its main assembly short name, which
 * is fixed to one constant.
 */
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Web.Actions;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    internal class UpdateReferencesAction : global::Telerik.VSX.Actions.UpdateReferencesAction
    {
        protected override string MainAssemblyShortName
        {
            get { return "Kendo.Mvc"; }
        }
    }
}
