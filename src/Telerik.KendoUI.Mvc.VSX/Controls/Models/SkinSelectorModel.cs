/*
 * Combo box model extended with whether skins come from the project folder and whether CDN support
 * is on.
 */
using Telerik.VSX.WizardEngine.Controls.Models;

namespace Telerik.KendoUI.Mvc.VSX.Controls.Models
{
    class SkinSelectorModel : ComboBoxModel
    {
        public bool UseProjectSkins { get; set; }

        public bool UsingCdn { get; set; }
    }
}
