namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    using Telerik.VSX.Actions;

    /// <summary>
    /// Adds no members; all behavior comes from MultiProjectActionBase with
    /// AdvancedUpdateMasterPageAction as its type argument.
    /// </summary>
    internal class MultiProjectUpdateMasterPageAction : MultiProjectActionBase<AdvancedUpdateMasterPageAction>
    {
    }
}
