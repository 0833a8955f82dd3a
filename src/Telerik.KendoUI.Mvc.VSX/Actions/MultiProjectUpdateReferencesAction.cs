/*
 * Runs AdvancedUpdateReferencesAction across several projects through the multi-project update
 * base.
 */
using Telerik.VSX.Actions;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    class MultiProjectUpdateReferencesAction : MultiProjectUpdateReferencesActionBase<AdvancedUpdateReferencesAction>
    {
    }
}
