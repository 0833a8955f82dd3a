/*
 * When the project references "Telerik.Web.Mvc", asks TelerikMvcJQueryHandler to turn off that
 * library's embedded jQuery. If that attempt throws, a warning box tells the user to disable the
 * option by hand. If the reference check itself throws, the exception is swallowed and nothing is
 * shown.
 */
namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    using System.Windows;

    using Telerik.KendoUI.Mvc.VSX.Compatibility;
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.WizardEngine;
    using Telerik.VSX.WizardEngine.Actions;
    using Telerik.WizardFramework;

    public class DisableTelerikMvcJQueryAction : ActionBase
    {
        /// <summary>
        /// Uses the TelerikMvcJQueryHandler class to disable jquery in the project.
        /// </summary>
        /// <param name="wizardContext">Context object for the current project.</param>
        /// <param name="arguments">Collection of propertyies for the wizard.</param>
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            // Declared outside the try so the catch can tell a failure in the check (flag still
            // false, no warning) from a failure while disabling (flag true, warning shown).
            bool projectHasTelerikMvcReference = false;

            try
            {
                projectHasTelerikMvcReference = this.CheckProjectHasTelerikMvcReference(wizardContext);
                if (projectHasTelerikMvcReference)
                {
                    this.CallDisableJQueryMethod(wizardContext);
                }
            }
            catch
            {
                if (projectHasTelerikMvcReference)
                {
                    this.ShowWarningIfNecessary();
                }
            }
        }

        protected virtual void CallDisableJQueryMethod(WizardContext wizardContext)
        {
            this.GetTelerikMvcJQueryHandler(wizardContext).DisableJQuery();
        }

        protected virtual void ShowWarningIfNecessary()
        {
            MessageBox.Show("You may experience compatibility issues using Telerik MVC Extensions and Telerik UI for ASP.NET MVC. In order to avoid such issues start Telerik MVC Configure Wizard and disable 'Use Embedded jQuery' option.",
            "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        protected virtual bool CheckProjectHasTelerikMvcReference(WizardContext wizardContext)
        {
            // A non-null result from the lookup by assembly name means the reference is present.
            return ApplicationProjectAssemblyReference.Retrieve(wizardContext.Project.DteProject, "Telerik.Web.Mvc") != null;
        }

        private TelerikMvcJQueryHandler GetTelerikMvcJQueryHandler(WizardContext wizardContext)
        {
            return new TelerikMvcJQueryHandler(wizardContext.ServiceProvider);
        }
    }
}
