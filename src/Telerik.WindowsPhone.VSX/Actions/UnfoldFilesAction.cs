/*
 * Unfolds template files only when ShouldExecute approves the arguments, and otherwise does
 * nothing.
 */
using Telerik.WizardFramework;
using Telerik.VSX.WizardEngine;

namespace Telerik.WindowsPhone.VSX.Actions
{
    internal class UnfoldFilesAction : Telerik.VSX.TextTemplating.Actions.UnfoldFilesAction
    {
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            if (this.ShouldExecute(arguments))
            {
                base.Execute(wizardContext, arguments);
            }
        }
    }
}
