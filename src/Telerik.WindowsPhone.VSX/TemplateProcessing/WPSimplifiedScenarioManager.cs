/*
 * Runs a scenario directly instead of going through the base Start. It looks the scenario up by
 * path and name in the control scenarios folder, then runs it through a ScenarioDefinitionExecutor
 * with a new wizard form and the predefined data.
 */
using System.IO;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine.Helpers;
using Telerik.VSX.WizardEngine.ScenarioManagement;
using Telerik.VSX.WizardEngine.UI;
using Telerik.VSX.WizardFramework;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;
using Telerik.WizardFramework.UI;

namespace Telerik.WindowsPhone.VSX.TemplateProcessing
{
    class WPSimplifiedScenarioManager : WPScenarioManagerBase
    {
        public WPSimplifiedScenarioManager(WizardContextUIComponentsBase wizardContext)
            : base(wizardContext)
        {
        }

        protected override void ExecuteActions(WizardContextUIComponentsBase context, string scenarioPath, string scenarioName, PropertyDataDictionary predefinedData)
        {
            var controlScenariosFolder = new FileBasedScenarioFolder(context.Configuration.ControlScenariosFolderPath);
            var scenario = GetScenario(scenarioPath, scenarioName, controlScenariosFolder);

            // Each run gets its own wizard form, titled "Scenario Wizard" like the form of the
            // preview collector.
            var executor = new ScenarioDefinitionExecutor(scenario, context, CreateWizardForm(context), predefinedData);

            executor.ExecuteScenario();
        }

        private static IWizardUI CreateWizardForm(WizardContextUIComponentsBase context)
        {
            return WizardForm.Create("Scenario Wizard", ProjectResources.ProductIcon, ProjectResources.WizardFormBackground);
        }

        /// <summary>
        /// Builds a navigator over the given folder and asks it for the scenario with this path and
        /// name.
        /// </summary>
        private static IScenarioDef GetScenario(string scenarioPath, string scenarioName, IScenarioFolder scenarioFolder)
        {
            var scenarioNavigator = new ScenarioFolderNavigator(scenarioFolder);
            return scenarioNavigator.GetScenario(scenarioPath, scenarioName);
        }
    }
}
