/*
 * Closes the generic multi-project update base over this namespace's
 * AdvancedUpdateReferencesAction and adds no members of its own.
 */
using Telerik.VSX.Actions;

namespace Telerik.WindowsPhone.VSX.Actions
{
    class MultiProjectUpdateReferencesAction : MultiProjectUpdateReferencesActionBase<AdvancedUpdateReferencesAction>
    {
    }
}
