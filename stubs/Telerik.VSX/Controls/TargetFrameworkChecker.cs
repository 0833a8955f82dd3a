// Stand-in for the extension framework's target framework check on the Upgrade wizard's validation page (Telerik.VSX.Controls).
using System;
using System.Linq;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Internal.Helpers;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.Controls;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.VSX.Controls
{
    public class TargetFrameworkCheckerModel : IWizardControlModel
    {
        public string Warning { get; set; }
    }

    /// <summary>
    /// For projects of the "TargetFramework" argument: when a distribution built for a higher target framework (its revision) is of a
    /// newer release than every distribution for theirs, the page warns (WarningMessage; headless, into the wizard's log when the page
    /// is shown). Its value is the warning, null without one; it never blocks the wizard.
    /// </summary>
    public abstract class TargetFrameworkChecker : WizardControl<TargetFrameworkCheckerModel, IWizardControlUI>
    {
        protected TargetFrameworkChecker(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        protected Version NewVersion { get; private set; }

        protected string NewTargetFrameworkAsString { get; private set; }

        protected abstract string WarningMessage { get; }

        public override object GetPropertyValue(string propertyName)
        {
            return this.Model.Warning;
        }

        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            if (this.Model.Warning != null)
            {
                context.LogService.Warning(null, this.FieldInfo.Name, this.Model.Warning);
            }
        }

        protected override IWizardControlModel CreateModel()
        {
            return new TargetFrameworkCheckerModel();
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            PropertyData targetFramework;
            if (!allPropertyValues.TryGetValue(Telerik.VSX.Controls.ProjectLister.TargetFrameworkKey, out targetFramework) || !(targetFramework.Value is Version))
            {
                return;
            }

            var projectsFramework = (Version)targetFramework.Value;
            var distributions = this.CreateDistributionSearcher().GetDistributions();
            var newestOwn = this.CreateDistributionFilter(projectsFramework).GetFilteredDistributions(distributions).Select(d => Release(d.Version)).DefaultIfEmpty(new Version()).Max();
            var higher = distributions.Select(d => TargetFrameworkVersionConverter.FromRevision(d.Version.Revision)).Where(f => f > projectsFramework).Distinct().OrderByDescending(f => f);
            foreach (var framework in higher)
            {
                var newest = this.CreateDistributionFilter(framework).GetFilteredDistributions(distributions).OrderByDescending(d => d.Version).FirstOrDefault();
                if (newest != null && Release(newest.Version) > newestOwn)
                {
                    this.NewVersion = newest.Version;
                    this.NewTargetFrameworkAsString = framework.ToString();
                    this.Model.Warning = this.WarningMessage;
                    return;
                }
            }
        }

        protected abstract DistributionSearcher CreateDistributionSearcher();

        protected abstract CompositeFilter CreateDistributionFilter(Version targetFramework);

        /// <summary>The release a version names: its revision only tells the framework it is built for.</summary>
        private static Version Release(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
        }
    }
}
