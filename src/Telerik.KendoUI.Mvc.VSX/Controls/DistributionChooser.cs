/*
 * Specializes the shared distribution chooser so that distributions are searched and filtered per
 * target MVC version. InitModel fixes TargetMvcVersion first, and the searcher and filter
 * factories read it. The value comes from the DistributionChooserMvcTargetVersion property when
 * that parses as an enum value, otherwise from the wizard context. ReInit can move the selected
 * main assembly path to a sibling folder named after the target version, and GetPropertyValue
 * exposes the selected assembly's version.
 */
using System;
using System.IO;
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Controls;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Internal;
using Telerik.VSX.Web;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.WizardFramework;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    internal class DistributionChooser : global::Telerik.VSX.Controls.DistributionChooser
    {
        private const string SelectedDistributionVersionPropertyName = "SelectedDistributionVersion";
        private const string TargetMvcVersionKey = "DistributionChooserMvcTargetVersion";

        public DistributionChooser(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        public TargetMvcVersion TargetMvcVersion { get; private set; }

        public override object GetPropertyValue(string propertyName)
        {
            if (propertyName == SelectedDistributionVersionPropertyName)
            {
                // With nothing selected, the version property is the empty string rather than
                // null.
                if (string.IsNullOrEmpty(Model.SelectedLoadInformation))
                {
                    return string.Empty;
                }

                // The version is read from the assembly at the selected path; for example, version
                // 2014.3.1119.545 yields the string 2014.3.1119.545.
                return AssemblyWrapFactory.Instance.GetAssembly(Model.SelectedLoadInformation).AssemblyName.Version.ToString();
            }

            return base.GetPropertyValue(propertyName);
        }

        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            base.ReInit(allPropertyValues, context);
            
            // Redirects only when the target-version property exists and is non-empty and an
            // assembly is already selected; otherwise the base selection stands.
            if (allPropertyValues.ContainsKey(TargetMvcVersionKey) && !string.IsNullOrEmpty(allPropertyValues[TargetMvcVersionKey].Value.ToString()) && !string.IsNullOrEmpty(Model.SelectedLoadInformation))
            {
                var currentMainAssemblyLoadInformation = Model.SelectedLoadInformation;
                var targetMvcVersion = allPropertyValues[TargetMvcVersionKey].Value.ToString();
                var updatedMainAssemblyLoadInformation = GetUpdatedMainAssemblyLoadInformation(currentMainAssemblyLoadInformation, targetMvcVersion);
                Model.SelectedLoadInformation = updatedMainAssemblyLoadInformation;
            }
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            TargetMvcVersion targetMvcVersion;
            // Enum.TryParse accepts both names and numeric strings; an absent or unparsable value
            // falls back to the context's version.
            if (allPropertyValues.ContainsKey(TargetMvcVersionKey) && Enum.TryParse(allPropertyValues[TargetMvcVersionKey].Value.ToString(), out targetMvcVersion))
            {
                TargetMvcVersion = targetMvcVersion;
            }
            else
            {
                TargetMvcVersion = ((KendoUIMvcWizardContext)context).GetTargetMvcVersion();
            }
            // TargetMvcVersion is set before the base call, so it is ready if that call reaches
            // the searcher and filter factories below.
            base.InitModel(allPropertyValues, context);
        }

        protected override DistributionSearcher CreateDistributionSearcher()
        {
            // None means there is no specific target, so the searcher is created without a
            // version.
            if (TargetMvcVersion != TargetMvcVersion.None)
            {
                return new KendoUIMvcDistributionSearcher(TargetMvcVersion);
            }
            return new KendoUIMvcDistributionSearcher();
        }

        protected override CompositeFilter CreateDistributionFilter()
        {
            return new KendoUIMvcAssemblyFilterer(TargetMvcVersion);
        }

        protected override CompositeFilter CreateUpdateCheckerDistributionFilter()
        {
            return new UpdateCheckerAssemblyFilter();
        }
        
        protected override string GetMainAssemblyFileName()
        {
            return ConfigurationConstants.KendoUIMvcAssemblyFileName;
        }

        private string GetUpdatedMainAssemblyLoadInformation(string currentMainAssemblyLoadInformation, string targetMvcVersion)
        {
            // For a selection D\Dist\Mvc5\asm.dll and target Mvc4, the parent D\Dist is combined
            // with Mvc4 and the main assembly file name; if that file does not exist, the current
            // path is kept.
            var folderPathWithMainAssembly = Path.GetDirectoryName(currentMainAssemblyLoadInformation);
            var distributionParentFolder = Path.GetDirectoryName(folderPathWithMainAssembly);
            var updatedMainAssemblyLoadInformation = Path.Combine(distributionParentFolder, targetMvcVersion, ConfigurationConstants.KendoUIMvcAssemblyFileName);
            if(File.Exists(updatedMainAssemblyLoadInformation))
            {
                return updatedMainAssemblyLoadInformation;
            }
            return currentMainAssemblyLoadInformation;
        }
    }
}
