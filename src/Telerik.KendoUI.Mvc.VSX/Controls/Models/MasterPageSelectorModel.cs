/*
 * Holds MasterPageSelector's state: which kinds of master page were found, and whether updating
 * each kind is blocked, the inverse of the UI checkboxes.
 */
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.KendoUI.Mvc.VSX.Controls.Models
{
    class MasterPageSelectorModel : IWizardControlModel
    {
        public bool RazorMasterPagePresent { get; set; }

        public bool AspxMasterPagePresent { get; set; }

        public bool ShouldBlockAspxMasterPageUpdate { get; set; }

        public bool ShouldBlockRazorMasterPageUpdate { get; set; }
    }
}
