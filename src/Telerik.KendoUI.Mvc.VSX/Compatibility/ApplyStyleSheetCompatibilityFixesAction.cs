/*
 * Applies stylesheet compatibility fixes to the main ASPX and Razor master pages through the
 * shared master-page flow. Execute sets up locators and source control in the base, then updates
 * each main master page found with a StyleSheetCompatibilityPageUpdater. Arguments play no part in
 * choosing locators or building the updater.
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

    internal class ApplyStyleSheetCompatibilityFixesAction : UpdateMasterPageActionBase
    {
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            base.Execute(wizardContext, arguments, projectWrap);

            this.UpdateMasterPages(this.MasterPageLocators, arguments, projectWrap);
        }

        protected override IList<IMasterPageLocator> GetMasterPageLocators(IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // Both locators are always returned; there are no block flags as in
            // UpdateMasterPageAction.
            return new List<IMasterPageLocator>
                       {
                            new AspxMasterPageLocator(projectWrap),
                            new RazorMasterPageLocator(projectWrap)
                       };
        }

        protected override IPageUpdater CreatePageUpdater(ViewEngine viewEngine, IPropertyDataDictionary arguments, string masterPageContent)
        {
            return new StyleSheetCompatibilityPageUpdater(masterPageContent, viewEngine);
        }
    }
}
