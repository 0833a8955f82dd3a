/*
 * A distribution chooser that searches with WPDistributionSearcher and filters by the model's
 * target framework. It answers one extra property query: whether the selected distribution's
 * assembly version reaches a fixed minimum. On ReInit, it reads a new target framework from the
 * wizard values, rebuilds and refilters the distribution list, and clears the selection. It then
 * refreshes the UI and signals that a sync is needed.
 */
using System;
using Telerik.VSX.Controls.Models;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Internal;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.WindowsPhone.VSX.AssemblyDiscovery;
using Telerik.WizardFramework;

namespace Telerik.WindowsPhone.VSX.Controls
{
    class DistributionChooser : Telerik.VSX.Controls.DistributionChooser
    {
        const string DistributionChooserTargetFrameworkStringKey = "DistributionChooserTargetFrameworkString";
        const string IsDistributionProjectTemplateCompatiblePropertyName = "IsDistributionProjectTemplateCompatible";

        /// <summary>
        /// The minimum version checked by CheckIsTemplateSupported.
        /// </summary>
        readonly Version minSupportedVersion = new Version(2012, 2, 601);

        public DistributionChooser(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        /// <summary>
        /// Only the template-compatibility property is answered here. Every other name goes to the
        /// base.
        /// </summary>
        public override object GetPropertyValue(string propertyName)
        {
            if (propertyName == IsDistributionProjectTemplateCompatiblePropertyName)
            {
                return CheckIsTemplateSupported();
            }

            return base.GetPropertyValue(propertyName);
        }

        /// <summary>
        /// The model is rebuilt before InitUI, so the UI is drawn from the new distribution list.
        /// RaiseSyncNeeded comes last.
        /// </summary>
        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            base.ReInit(allPropertyValues, context);
            this.ReInitModel(allPropertyValues);
            this.InitUI();
            this.RaiseSyncNeeded();
        }

        protected override DistributionSearcher CreateDistributionSearcher()
        {
            return new WPDistributionSearcher();
        }

        protected override CompositeFilter CreateDistributionFilter()
        {
            // This reads Model.TargetFramework, so the filter it builds reflects whatever
            // framework the model holds when it is called.
            return new WPAssemblyWrapFilter(this.Model.TargetFramework);
        }

        protected override CompositeFilter CreateUpdateCheckerDistributionFilter()
        {
            return new UpdateCheckerAssemblyFilter();
        }

        protected override string GetMainAssemblyFileName()
        {
            return "Telerik.Windows.Core.dll";
        }

        /// <summary>
        /// With no selection it returns false. Otherwise it loads the assembly named by the load
        /// information and compares its version. For example, 2012.2.520 fails because build 520
        /// &lt; 601, and 2012.3.0 passes.
        /// </summary>
        private bool CheckIsTemplateSupported()
        {
            var loadInformation = this.Model.SelectedLoadInformation;
            if (string.IsNullOrEmpty(loadInformation))
            {
                return false;
            }

            var assemblyWrap = new AssemblyWrap(loadInformation);

            return (assemblyWrap.AssemblyName.Version >= this.minSupportedVersion);
        }

        /// <summary>
        /// TargetFramework is set before ResetDistributionFilter, since CreateDistributionFilter
        /// reads it. The key is optional, and when it is absent the previous framework is kept.
        /// </summary>
        private void ReInitModel(IPropertyDataDictionary allPropertyValues)
        {
            if (allPropertyValues.ContainsKey(DistributionChooserTargetFrameworkStringKey))
            {
                this.Model.TargetFramework = new Version((string)allPropertyValues[DistributionChooserTargetFrameworkStringKey].Value);
            }

            base.ResetDistributionFilter();
            var preFiltered = this.DistributionSearcher.GetDistributions();
            var filtered = this.DistributionFilter.GetFilteredDistributions(preFiltered);

            this.Model.Distributions = filtered;
            // The selection is cleared because the previous choice may not be in the refiltered
            // list.
            this.Model.SelectedLoadInformation = null;
        }
    }
}
