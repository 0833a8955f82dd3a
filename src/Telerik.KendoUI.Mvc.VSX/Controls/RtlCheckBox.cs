/*
 * Wizard checkbox that is enabled only when RtlSupportedCondition holds for the current wizard
 * values, and that shows a fixed notice when it is disabled.
 */
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    public class RtlCheckBox : Telerik.VSX.Controls.CheckBox
    {
        private const string RtlWarning = "Feature not available in the current Telerik UI for ASP.NET MVC version";

        public RtlCheckBox(FieldInfo fieldInfo) : base(fieldInfo)
        {
        }

        protected override string DisabledWarning
        {
            get { return RtlWarning; }
        }

        /// <summary>
        /// The condition is rebuilt and rechecked from the values passed in on each call.
        /// </summary>
        protected override bool GetEnabledState(WizardFramework.IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            return new RtlSupportedCondition(allPropertyValues).Check();
        }
    }
}
