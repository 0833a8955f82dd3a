using System;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.WizardFramework;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    public class RtlSupportedCondition
    {
        private readonly IPropertyDataDictionary allPropertyValues;

        public RtlSupportedCondition(IPropertyDataDictionary allPropertyValues)
        {
            this.allPropertyValues = allPropertyValues;
        }

        public virtual bool Check()
        {
            if (this.allPropertyValues.ContainsKey("MainAssemblyLoadInformation"))
            {
                var mainAssembly = (string)this.allPropertyValues["MainAssemblyLoadInformation"].Value;

                var assemblyVersion = this.GetCurrentlyUsedAssemblyVersion(mainAssembly);
                return assemblyVersion > new Version(GlobalConstants.RtlMinimumSupportedVersion);
            }

            return true;
        }

        /// <summary>
        /// Virtual so that a subclass can supply the version without reading an assembly.
        /// </summary>
        protected virtual Version GetCurrentlyUsedAssemblyVersion(string mainAssembly)
        {
            var assemblyWrap = AssemblyWrapFactory.Instance.GetAssembly(mainAssembly);
            return assemblyWrap.AssemblyName.Version;
        }
    }
}
