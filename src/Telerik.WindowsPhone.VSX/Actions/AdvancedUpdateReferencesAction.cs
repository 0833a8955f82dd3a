/*
 * Sets "Telerik.Windows.Core" as the main assembly for the advanced reference update. After the
 * base handling of in-project references, it also asks the reference manager to update design
 * assemblies.
 */
using System.Collections.Generic;
using Telerik.VSX.Actions;
using Telerik.VSX.ProjectConfiguration;

namespace Telerik.WindowsPhone.VSX.Actions
{
    class AdvancedUpdateReferencesAction : Telerik.VSX.Actions.AdvancedUpdateReferencesAction
    {
        protected override string MainAssemblyShortName
        {
            get
            {
                return "Telerik.Windows.Core";
            }
        }


        protected override void HandleInProjectReferences(InProjectReferenceManager inprojectReferenceManager, IList<string> assemblyReferences)
        {
            base.HandleInProjectReferences(inprojectReferenceManager, assemblyReferences);

            // This runs after the base call, so the design assemblies are updated once the base
            // handling of assemblyReferences has finished.
            inprojectReferenceManager.UpdateDesignAssemblies();
        }
    }
}
