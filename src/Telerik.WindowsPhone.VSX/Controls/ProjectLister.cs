/*
 * Uses the base project lister but supplies the ProjectSearcher from this namespace's Helpers for
 * the given solution.
 */
using EnvDTE;
using Telerik.VSX.Controls;
using Telerik.VSX.ProjectListing;
using Telerik.VSX.WizardEngine.Configuration;

namespace Telerik.WindowsPhone.VSX.Controls
{
    class ProjectLister : Telerik.VSX.Controls.ProjectLister
    {
        public ProjectLister(FieldInfo fieldInfo)
            : base(fieldInfo)
        { }
        
        protected override ProjectSearcher CreateProjectSearcher(Solution solution)
        {
            return new Helpers.ProjectSearcher(solution);
        }
    }
}
