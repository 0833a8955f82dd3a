/*
 * Runs a chosen scenario by wrapping its path and name in a SelectedScenario and passing that,
 * together with the predefined data, to the base Start.
 */
using Telerik.VSX.WizardEngine.UI;
using Telerik.VSX.WizardFramework;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.WindowsPhone.VSX.TemplateProcessing
{
    class WPScenarioManager : WPScenarioManagerBase
    {
        public WPScenarioManager(WizardContextUIComponentsBase wizardContext)
            : base(wizardContext)
        {
        }

        protected override void ExecuteActions(WizardContextUIComponentsBase context, string scenarioPath, string scenarioName, PropertyDataDictionary predefinedData)
        {
            var scenario = new SelectedScenario(scenarioPath, scenarioName);

            base.Start(predefinedData, scenario);
        }
    }
}
