/*
 * View engine combo box that removes the Aspx option when TargetMVCVersion is "Mvc5" and adds it
 * back for any other version, on each ReInit after the base has run.
 */
using System.Linq;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.Controls.Models;
using Telerik.VSX.Controls;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    public class ViewEngineComboBox : ComboBox
    {
        public ViewEngineComboBox(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        public override void ReInit(WizardFramework.IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            base.ReInit(allPropertyValues, context);

            WizardFramework.PropertyData targetMvcVersionData;
            // When the value is absent or null, the list is left as it is, but the UI is still
            // refreshed.
            if (allPropertyValues.TryGetValue("TargetMVCVersion", out targetMvcVersionData) && targetMvcVersionData != null)
            {
                this.UpdateViewEngineItems((string)targetMvcVersionData.Value);
            }

            this.RefreshUI();
        }

        private void UpdateViewEngineItems(string targetMvcVersion)
        {
            // SingleOrDefault throws if the list holds more than one Aspx item.
            ListModelItem aspxItem = Model.Items.SingleOrDefault(x => x.Value == "Aspx");

            if (targetMvcVersion == "Mvc5" && aspxItem != null)
            {
                // The selection is switched to Razor before the removal, so the box does not keep
                // Aspx selected after that item is gone.
                UpdateSelectedItem();
                Model.Items.Remove(aspxItem);
            }
            else if (targetMvcVersion != "Mvc5" && aspxItem == null)
            {
                // Aspx is added back at the end of the list.
                Model.Items.Add(new ListModelItem() { Text = "Aspx", Value = "Aspx" });
            }
        }

        private void UpdateSelectedItem()
        {
            if (this.Model.SelectedItemText == "Aspx")
            {
                this.Model.SelectedItemText = "Razor";
                this.Model.SelectedItemValue = "Razor";
            }
        }
    }
}
