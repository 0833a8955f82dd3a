/*
 * Item-template entry point that starts the full scenario manager. It passes the new file's root
 * name and the tree-view node and list-view item selected in the dialog, all taken from the
 * replacements, and wraps the first selected project in a wizard context. A missing key throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Telerik.WindowsPhone.VSX.Helpers;
using Telerik.WindowsPhone.VSX.TemplateProcessing;

namespace Telerik.WindowsPhone.VSTemplateWizards
{
    public class VSItemTemplateEntryPointWizard : VSItemTemplateEntryPointWizardBase
    {
        protected override void LaunchScenarioManager(ServiceProvider serviceProvider, Dictionary<string, string> replacementsDictionary)
        {
            var currentDestinationFileName = replacementsDictionary["$rootname$"];
            var selectedTreeViewNode = replacementsDictionary["$SelectedTreeViewNode$"];
            var selectedListViewItem = replacementsDictionary["$SelectedListViewItem$"];
            var project = ProjectWrapFactory.Instance.GetForFirstSelectedProject(serviceProvider);
            var wizardContext = new WPWizardContext(project, serviceProvider);
            var scenarioManager = new WPScenarioManager(wizardContext);

            scenarioManager.Launch(serviceProvider, currentDestinationFileName, selectedTreeViewNode, selectedListViewItem);
        }
    }
}
