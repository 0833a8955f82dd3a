/*
 * Points the shared reference-update action at the "Kendo.Mvc" assembly as the main assembly to
 * update.
 */
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.WizardFramework;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    internal class AdvancedUpdateReferencesAction : Telerik.VSX.Actions.AdvancedUpdateReferencesAction
    {
        protected override string MainAssemblyShortName
        {
            get
            {
                return "Kendo.Mvc";
            }
        }

    }
}
