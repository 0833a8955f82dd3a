/*
 * Applies bundle compatibility updates to a project's master pages as a wizard step: Execute runs
 * the base step, then the inherited UpdateMasterPages, while the overrides supply ASPX and Razor
 * locators and build one BundleCompatibilityPageUpdater per page from its content alone.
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
    /// Runs the bundle compatibility updater on both ASPX and Razor master pages.
    /// </summary>
    internal class ApplyJQueryCompatibilityFixesAction : UpdateMasterPageActionBase
    {        
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // The base step runs before any page is updated, and UpdateMasterPages reads the
            // MasterPageLocators property after it.
            base.Execute(wizardContext, arguments, projectWrap);

            this.UpdateMasterPages(this.MasterPageLocators, arguments, projectWrap);
        }

        protected override IList<IMasterPageLocator> GetMasterPageLocators(IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // Returns a new list on each call, with the ASPX locator ahead of the Razor one.
            return new List<IMasterPageLocator>
                       {
                            new AspxMasterPageLocator(projectWrap),
                            new RazorMasterPageLocator(projectWrap)
                       };
        }
        /// <summary>
        /// Neither the view engine nor the arguments are used; the updater sees page content only.
        /// </summary>
        protected override IPageUpdater CreatePageUpdater(ViewEngine viewEngine, IPropertyDataDictionary arguments, string masterPageContent)
        {
            return new BundleCompatibilityPageUpdater(masterPageContent);
        }
    }
}
