/*
 * Turns discovered assemblies into distribution tokens with a fixed distribution identifier and a
 * display title. The title joins a three-part assembly version with the distribution kind; the
 * search info passed in is handed to the base factory unchanged.
 */
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Internal;
using System;

namespace Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery
{
    public class KendoUIMvcDistributionTokenFactory : DistributionTokenFactory
    {
        /// <summary>
        /// {0} gets the version without its revision and {1} the DistributionKind's string form.
        /// </summary>
        private const string TitleFormatString = "UI for ASP.NET MVC, v.{0} [{1}]";

        public KendoUIMvcDistributionTokenFactory(DistributionSearchInfo searchInfo) : base(searchInfo)
        {
        }

        protected override string DistributionName
        {
            // Fixed identifier returned for every distribution this factory produces.
            get { return "KENDOUIMVC"; }
        }

        /// <summary>
        /// The revision number is dropped from the title, e.g. 2014.3.1119.545 shows as
        /// v.2014.3.1119.
        /// </summary>
        protected override string GetDistributionTitle(AssemblyWrap assemblyWrap, DistributionKind kind,
                                                       DistributionConfiguration configuration)
        {
            var version = GetVersionWithoutRevision(assemblyWrap.AssemblyName.Version);
            return string.Format(TitleFormatString, version, kind);
        }

        private Version GetVersionWithoutRevision(Version version)
        {
            // Major, Minor and Build are copied as they are; only the revision is dropped.
            return new Version(version.Major, version.Minor, version.Build);
        }
    }
}
