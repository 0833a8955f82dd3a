using Telerik.VSX.Actions;

namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    class MultiProjectApplyHtml5CompatibilityFixesAction : MultiProjectActionBase<ApplyHtml5CompatibilityFixesAction>
    {
    }
}
