/*
 * Prepares the main web.config merge with the default MergerManager and, once base initialisation
 * is done, adds the target MVC version to the action data. The version is taken from the wizard
 * context, so this action expects the extension's own wizard context.
 */
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.Web.Actions;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.Web.WebConfigMerger;
using Telerik.VSX.WizardEngine;
using Telerik.WizardFramework;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    internal class UpdateWebConfigAction : UpdateWebConfigActionBase
    {
        protected override MergerManager CreateMergerManager()
        {
            return new MergerManager();
        }

        protected override void Init(IProjectWrap project, WizardContext wizardContext, IPropertyDataDictionary actionData)
        {
            base.Init(project, wizardContext, actionData);
            // The direct cast throws InvalidCastException if the wizard context is not a
            // KendoUIMvcWizardContext.
            TargetMvcVersion targetMvcVersion = ((KendoUIMvcWizardContext)wizardContext).GetTargetMvcVersion();
            // Passed to the web.config template as text, e.g. the enum name of the targeted MVC
            // version.
            actionData["TargetMVCVersion"] = PropertyData.Create(targetMvcVersion.ToString());
        }
    }
}
