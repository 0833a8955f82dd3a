/*
 * Binds the shared wizard context to the phone suite: it creates a WPConfiguration as its
 * configuration and reports the phone product info. The two constructors differ only in whether a
 * target framework is passed to the base.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using System;
    using Telerik.VSX;
    using Telerik.VSX.Helpers;
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.WindowsPhone.VSX.Helpers;
    using Telerik.VSX.WizardFramework;

    internal class WPWizardContext : WizardContextUIComponentsBase
    {
        public WPWizardContext(IProjectWrap project, IServiceProvider serviceProvider, Version targetFramework)
            : base(project, serviceProvider, targetFramework)
        {
        }

        public WPWizardContext(IProjectWrap project, IServiceProvider serviceProvider)
            : base(project, serviceProvider)
        {
        }

        protected override ConfigurationBase CreateConfiguration()
        {
            return new WPConfiguration();
        }

        protected override ProductInfo GetProductInfo()
        {
            return WPProductInfo.Get();
        }
    }
}
