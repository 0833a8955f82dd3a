/*
 * Holds MasterPageEnsurer's state: whether a master page already exists, whether one should be
 * created, the view engines offered and the one selected.
 */
using System.Collections.Generic;
using Telerik.VSX.Web.Helpers;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.KendoUI.Mvc.VSX.Controls.Models
{
    class MasterPageEnsurerModel : IWizardControlModel
    {
        public bool MasterPagePresent { get; set; }

        public bool ShouldCreateMasterPage { get; set; }

        public IList<ViewEngine> ViewEngines { get; set; }

        public ViewEngine SelectedViewEngine { get; set; }
    }
}
