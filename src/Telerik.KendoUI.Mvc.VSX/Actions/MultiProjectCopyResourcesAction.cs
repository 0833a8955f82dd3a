/*
 * Runs CopyResourcesAction across several projects through the generic multi-project base.
 */
using Telerik.VSX.Actions;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    class MultiProjectCopyResourcesAction : MultiProjectActionBase<CopyResourcesAction>
    {
    }
}
