/*
 * Shared base for the item-template entry points. For the one host edition string it checks, it
 * marks the prompt as shown and subscribes a RadControlsAssemblyResolver rooted at this assembly's
 * folder before the base RunStarted runs. RunFinished unsubscribes the resolver under the same
 * edition check.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.Shell.Helpers;
using Telerik.VSX.VSPackage;
using EnvDTE;

namespace Telerik.WindowsPhone.VSTemplateWizards
{
    public abstract class VSItemTemplateEntryPointWizardBase : ItemTemplateWizardBase
    {
        private RadControlsAssemblyResolver radControlsAssemblyResolver;
        private DTE dte;

        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            this.dte = (DTE)automationObject;

            if (this.dte.Edition == "PD Express")
            {
                PromptHelper.MarkPromptAsShown();
                var folderPath = Path.GetDirectoryName(typeof(VSTemplateEntryPointWizard).Assembly.Location);
                this.radControlsAssemblyResolver = new RadControlsAssemblyResolver(folderPath);
                this.radControlsAssemblyResolver.Subscribe();
            }

            base.RunStarted(automationObject, replacementsDictionary, runKind, customParams);
        }

        public override void RunFinished()
        {
            // The edition is checked again instead of checking the resolver for null, so this
            // relies on RunStarted having set dte and created the resolver.
            if (this.dte.Edition == "PD Express")
            {
                this.radControlsAssemblyResolver.Unsubscribe();
            }
        }
    }
}
