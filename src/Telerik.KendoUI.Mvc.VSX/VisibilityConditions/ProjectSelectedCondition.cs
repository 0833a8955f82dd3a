/*
 * Overrides the inherited project-selection condition so that its list of argument keys holds
 * exactly three fixed names, one each for the MVC 3, 4 and 5 project lists.
 */
namespace Telerik.KendoUI.Mvc.VSX.VisibilityConditions
{
    using System.Collections.Generic;
    using Telerik.VSX.WizardFramework;

    public class ProjectSelectedCondition : Telerik.VSX.WizardFramework.ProjectSelectedCondition
    {
        private const string Mvc3SelectedProjectsListName = "Mvc3SelectedProjectsList";

        private const string Mvc4SelectedProjectsListName = "Mvc4SelectedProjectsList";

        private const string Mvc5SelectedProjectsListName = "Mvc5SelectedProjectsList";
        
        /// <summary>
        /// The list names for the project selection.
        /// </summary>
        protected override List<string> ProjectListArgumentKeys
        {
            get
            {
                // A new list is built on every get, so a caller that changes the returned list
                // does not affect later reads.
                return new List<string>() { Mvc3SelectedProjectsListName, Mvc4SelectedProjectsListName, Mvc5SelectedProjectsListName };
            }
        }
    }
}
