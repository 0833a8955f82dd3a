/*
 * Warns when a newer distribution exists that the listed projects' target OS version cannot use.
 * It searches with WPDistributionSearcher and filters each requested target framework through
 * WPAssemblyWrapFilter, and the message is filled from the base class's new version and target
 * framework.
 */
using System;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.WindowsPhone.VSX.AssemblyDiscovery;

namespace Telerik.WindowsPhone.VSX.Controls
{
    class TargetFrameworkChecker : Telerik.VSX.Controls.TargetFrameworkChecker
    {
        /// <summary>
        /// Placeholders: the product name, the newer version detected and the target framework to
        /// switch to.
        /// </summary>
        const string Warning = "A newer version of {0} ({1}) was detected on the machine, which is not compatible with the listed projects. If you would like to take advantage of the latest version available, please change your projects' Target OS Version to {2}.";

        public TargetFrameworkChecker(FieldInfo fieldInfo)
            : base(fieldInfo)
        { }

        protected override string WarningMessage
        {
            get
            {
                return string.Format(Warning, "Telerik UI for Windows Phone", this.NewVersion, this.NewTargetFrameworkAsString);
            }
        }

        protected override DistributionSearcher CreateDistributionSearcher()
        {
            return new WPDistributionSearcher();
        }

        protected override CompositeFilter CreateDistributionFilter(Version targetFramework)
        {
            return new WPAssemblyWrapFilter(targetFramework);
        }
    }
}
