/*
 * Simplified item-template entry point. It takes the root name, the scenario's relative path and
 * the scenario's name from the replacements, wraps the first selected project in a wizard context
 * and starts WPSimplifiedScenarioManager with them. A missing key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Telerik.WindowsPhone.VSX.Helpers;
using Telerik.WindowsPhone.VSX.TemplateProcessing;

namespace Telerik.WindowsPhone.VSTemplateWizards
{
    public class VSItemTemplateSimplifiedEntryPointWizard : VSItemTemplateEntryPointWizardBase
    {
        protected override void LaunchScenarioManager(ServiceProvider serviceProvider, Dictionary<string, string> replacementsDictionary)
        {
            var currentDestinationFileName = replacementsDictionary["$rootname$"];
            var scenarioRelativePath = replacementsDictionary["$ScenarioRelativePath$"];
            var scenarioName = replacementsDictionary["$ScenarioName$"];
            var project = ProjectWrapFactory.Instance.GetForFirstSelectedProject(serviceProvider);
            var wizardContext = new WPWizardContext(project, serviceProvider);
            var scenarioManager = new WPSimplifiedScenarioManager(wizardContext);

            scenarioManager.Launch(serviceProvider, currentDestinationFileName, scenarioRelativePath, scenarioName);
        }
    }
}
