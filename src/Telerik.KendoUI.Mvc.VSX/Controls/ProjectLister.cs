/*
 * Lists the solution's projects for a wizard page, keeping only those whose main assembly matches
 * the MVC version given in the wizard arguments. The search goes through the Helpers project
 * searcher. Before searching, GetProjectsList also sets page validation from the optional
 * UseValidationPage argument.
 */
using System.Collections.Generic;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectListing;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.Web.Helpers;
namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    class ProjectLister : Telerik.VSX.Controls.ProjectLister
    {
        private const string AssemblyMvcVersionPropertyName = "AssemblyMvcVersion";
        public ProjectLister(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        /// <summary>
        /// Overrides the base factory so the base class searches with the Helpers searcher type
        /// instead of its own.
        /// </summary>
        protected override ProjectSearcher CreateProjectSearcher(EnvDTE.Solution solution)
        {
            return new Helpers.ProjectSearcher(solution);
        }

        protected override List<IProjectWrapUIComponents> GetProjectsList(Telerik.WizardFramework.IPropertyDataDictionary arguments, Telerik.VSX.WizardEngine.WizardContext context)
        {
            if (arguments.ContainsKey("UseValidationPage"))
            {
                // Page validation is turned on only when UseValidationPage is false. The value
                // must parse as a bool.
                this.CausePageValidation = !bool.Parse(arguments["UseValidationPage"].Value.ToString());
            }

            // A separate searcher is built here directly from the context's solution, not through
            // CreateProjectSearcher.
            Helpers.ProjectSearcher projectSearcher = new Helpers.ProjectSearcher(context.DTE.Solution);
            // The AssemblyMvcVersion argument is required. Indexing throws when it is missing.
            TargetMvcVersion targetMvcVersion = (TargetMvcVersion)arguments[AssemblyMvcVersionPropertyName].Value;
            return projectSearcher.GetTelerikEnabledProjectsByMainAssemblyMvcVersion(targetMvcVersion);
        }
    }
}
