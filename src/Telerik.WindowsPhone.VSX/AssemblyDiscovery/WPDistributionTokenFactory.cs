/*
 * Builds distribution tokens with the short distribution name "RCWP8" and a display title
 * formatted from the assembly version, the configuration and the kind.
 */
using System.Reflection;
using Telerik.VSX.Internal;
using Telerik.VSX.DistributionListing.DistributionDiscovery;

namespace Telerik.WindowsPhone.VSX.AssemblyDiscovery
{
    class WPDistributionTokenFactory : DistributionTokenFactory
    {
        const string TitleFormatString = "UI for Windows Phone, v.{0} ({1}) [{2}]";

        public WPDistributionTokenFactory(DistributionSearchInfo searchInfo)
            : base(searchInfo)
        {
        }

        protected override string DistributionName
        {
            get
            {
                return "RCWP8";
            }
        }

        protected override string GetDistributionTitle(AssemblyWrap assemblyWrap, DistributionKind kind, DistributionConfiguration configuration)
        {
            return string.Format(TitleFormatString, assemblyWrap.AssemblyName.Version, configuration, kind);
        }
    }
}
