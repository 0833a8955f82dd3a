/*
 * Adds Modernizr handling to a project's master pages as a wizard step: Execute runs the base
 * step, then the inherited UpdateMasterPages, while the overrides supply ASPX and Razor locators
 * and build one ModernizrPageUpdater per page.
 */
namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    using System.Collections.Generic;

    using Actions;
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.Web.Helpers;
    using Telerik.VSX.Web.MasterPageProcessing.Locator;
    using Telerik.VSX.WizardEngine;
    using Telerik.WizardFramework;
    using MasterPageProcessing.Updater;
    using Telerik.VSX;
    using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing;

    /// <summary>
    /// Runs the Modernizr updater over both ASPX and Razor master pages. The update-only flag is
    /// optional.
    /// </summary>
    internal class ApplyHtml5CompatibilityFixesAction : UpdateMasterPageActionBase
    {
        /// <summary>
        /// Key for the optional boolean argument read in CreatePageUpdater.
        /// </summary>
        private const string UpdateOnlyPropertyKey = "UpdateOnly";

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            base.Execute(wizardContext, arguments, projectWrap);

            this.UpdateMasterPages(this.MasterPageLocators, arguments, projectWrap);
        }

        protected override IList<IMasterPageLocator> GetMasterPageLocators(IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // Returns a new list on each call, with the ASPX locator first and the Razor one
            // second.
            return new List<IMasterPageLocator>
                       {
                            new AspxMasterPageLocator(projectWrap),
                            new RazorMasterPageLocator(projectWrap)
                       };
        }
        protected override IPageUpdater CreatePageUpdater(ViewEngine viewEngine, IPropertyDataDictionary arguments, string masterPageContent)
        {
            // A missing UpdateOnly key means the updater may add, not only change, script entries.
            bool isUpdateOnly = false;

            if (arguments.ContainsKey(UpdateOnlyPropertyKey))
            {
                // Value must be a boxed bool: another type throws InvalidCastException and null
                // throws NullReferenceException.
                isUpdateOnly = (bool)arguments[UpdateOnlyPropertyKey].Value;
            }
            
            // For example, UpdateOnly set to true builds the updater with isUpdateOnly true, and
            // no key builds it with false.
            return new ModernizrPageUpdater(masterPageContent, viewEngine, isUpdateOnly);
        }
    }
}
