/*
 * Sets the main assembly short name for the basic reference update to "Telerik.Windows.Core".
 */
using Telerik.VSX.Actions;

namespace Telerik.WindowsPhone.VSX.Actions
{
    class UpdateReferencesAction : Telerik.VSX.Actions.UpdateReferencesAction
    {
        protected override string MainAssemblyShortName
        {
            get
            {
                return "Telerik.Windows.Core";
            }
        }
    }
}
