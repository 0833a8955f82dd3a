/*
 * Serves as the base for the scenario managers. Launch puts the item name into a new property
 * dictionary and passes it, with the scenario path and name, to the subclass's ExecuteActions. The
 * class also supplies a data collector that previews scenarios from the configured control
 * scenarios folder. It also supplies the load information of a distribution that matches the
 * context's target framework.
 */
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.ScenarioManagement;
using Telerik.VSX.WizardEngine.UI;
using Telerik.VSX.WizardEngine.Helpers;
using Telerik.VSX;
using Telerik.WindowsPhone.VSX.Helpers;
using Telerik.WizardFramework.UI;
using Telerik.WizardFramework;
using Telerik.VSX.WizardFramework;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.WizardFramework.ScenarioDriven;
using Telerik.WindowsPhone.VSX.AssemblyDiscovery;
using Telerik.VSX.Helpers;
using Telerik.VSX.DistributionListing.DistributionDiscovery;

namespace Telerik.WindowsPhone.VSX.TemplateProcessing
{
    abstract class WPScenarioManagerBase : ScenarioManager
    {
        /// <summary>
        /// Kept here so that Launch and the overrides can read the context's Configuration and its
        /// target framework.
        /// </summary>
        private readonly WizardContextUIComponentsBase wizardContext;

        public WPScenarioManagerBase(WizardContextUIComponentsBase wizardContext)
            : base(wizardContext)
        {
            // Filled in the constructor, so the resolver is ready before any ExecuteActions call
            // on this instance.
            WPControlResolverPopulator.PopulateControlResolver();
            this.wizardContext = wizardContext;
        }

        /// <summary>
        /// Runs the chosen scenario on the wizard's project. The item name entered in the Add New
        /// Item dialog goes to the scenario as ItemName.
        /// </summary>
        public void Launch(System.IServiceProvider serviceProvider, string currentDestinationFileName, string scenarioPath, string scenarioName)
        {
            var predefinedData = new PropertyDataDictionary();
            predefinedData["ItemName"] = PropertyData.Create(currentDestinationFileName);
            this.ExecuteActions(this.wizardContext, scenarioPath, scenarioName, predefinedData);
        }

        /// <summary>
        /// Subclasses decide how the scenario is found and run; Launch always passes the manager's
        /// own context as the first argument.
        /// </summary>
        protected abstract void ExecuteActions(WizardContextUIComponentsBase context, string scenarioPath, string scenarioName, PropertyDataDictionary predefinedData);

        protected override IScenarioWizardDataCollectorBase CreateControlTemplateWizardDataCollector()
        {
            IWizardUI wizard = WizardForm.Create("Scenario Wizard", ProjectResources.ProductIcon, ProjectResources.WizardFormBackground);
            return PreviewScenarioWizardDataCollector.Create(this.wizardContext, this.wizardContext.Configuration.ControlScenariosFolderPath, wizard);
        }

        /// <summary>
        /// Filters the installed distributions against the context's target framework and returns
        /// the load string of the first entry the fetcher gives back. If nothing matches, it
        /// returns an empty string.
        /// </summary>
        protected override string GetLatestDistributionMainAssemblyLoadInfo()
        {
            var distributionSearcher = new WPDistributionSearcher();
            var minimalTargetFramework = this.wizardContext.GetTargetFramework();
            
            var compositeDistributionFilter = new WPConvertDistributionFilter(minimalTargetFramework);

            var filteredDistributions = FilteredDistributionFetcher.GetFilteredDistributions(distributionSearcher, compositeDistributionFilter);

            if (filteredDistributions.Count > 0)
            {
                return filteredDistributions[0].GetLoadInformation();
            }

            return string.Empty;
        }
    }
}
