/*
 * Constructed with the wizard context, it passes that context to the base filter unchanged and
 * only supplies "Telerik.Windows.Core" as the main assembly name the base uses.
 */
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.WizardEngine;

namespace Telerik.WindowsPhone.VSX.AssemblyDiscovery
{
    class CurrentlyUsedAssemblyFilter : Telerik.VSX.DistributionListing.DistributionDiscovery.CurrentlyUsedAssemblyFilter
    {
        public CurrentlyUsedAssemblyFilter(WizardContext context)
            : base(context)
        {
        }

        protected override string MainAssemblyName
        {
            get
            {
                return "Telerik.Windows.Core";
            }
        }
    }
}
