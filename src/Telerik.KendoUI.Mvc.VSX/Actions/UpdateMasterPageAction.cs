/*
 * Updates the main ASPX and Razor master pages from skin, CDN and RTL choices held in the wizard
 * arguments. Execute runs the base Execute to collect locators and set up source control, then
 * builds Settings, then picks the update-only mode, and only then updates pages. CreatePageUpdater
 * reads Settings and shouldUpdateOnly, so both must be set before UpdateMasterPages runs.
 * GetFolderVersion and GetSkin are shared with the derived advanced action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.VSX;
using Telerik.VSX.Actions;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.Web.MasterPageProcessing;
using Telerik.VSX.Web.MasterPageProcessing.Locator;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.DistributionListing.Serialization;
using Telerik.WizardFramework;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using System.Reflection;
using EnvDTE80;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    using Telerik.VSX.WizardEngine.Actions;

    internal class UpdateMasterPageAction : UpdateMasterPageActionBase
    {
        /// <summary>
        /// False unless Execute finds one of the two flag keys in the arguments.
        /// </summary>
        private bool shouldUpdateOnly;

        /// <summary>
        /// Null until Execute assigns it, so any updater created earlier would receive no settings.
        /// </summary>
        protected PageSettingsUpgradeInfo Settings
        {
            get;
            private set;
        }

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // Must run first: it sets SccOperator and fills MasterPageLocators, which the
            // UpdateMasterPages call below relies on.
            base.Execute(wizardContext, arguments, projectWrap);

            this.Settings = this.RetrieveMasterPageSettingsUpgradeInfo(arguments, projectWrap, wizardContext);

            if (arguments.ContainsKey("UpdateExistingScriptsOnly"))
            {
                this.shouldUpdateOnly = (bool)arguments["UpdateExistingScriptsOnly"].Value;
            }

            // Checked after UpdateExistingScriptsOnly, so it wins when both keys exist. For
            // example, UpdateExistingScriptsOnly = false with MasterPageAvailableForConfiguration
            // = false ends with update-only true.
            if (arguments.ContainsKey("MasterPageAvailableForConfiguration"))
            {
                this.shouldUpdateOnly = !(bool)arguments["MasterPageAvailableForConfiguration"].Value;
            }

            this.UpdateMasterPages(this.MasterPageLocators, arguments, projectWrap);
        }

        protected override IList<IMasterPageLocator> GetMasterPageLocators(IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // With neither block key present, both locators are returned, ASPX first, then Razor.
            bool aspxUpdateShouldNotBeBlocked = true;

            if (arguments.ContainsKey("ShouldBlockASPXMasterPageUpdate"))
            {
                aspxUpdateShouldNotBeBlocked = !(bool)arguments["ShouldBlockASPXMasterPageUpdate"].Value;
            }

            bool razorUpdateShouldNotBeBlocked = true;

            if (arguments.ContainsKey("ShouldBlockRazorMasterPageUpdate"))
            {
                razorUpdateShouldNotBeBlocked = !(bool)arguments["ShouldBlockRazorMasterPageUpdate"].Value;
            }

            List<IMasterPageLocator> masterPageLocators = new List<IMasterPageLocator>();

            if (aspxUpdateShouldNotBeBlocked)
            {
                masterPageLocators.Add(new AspxMasterPageLocator(projectWrap));
            }

            if (razorUpdateShouldNotBeBlocked)
            {
                masterPageLocators.Add(new RazorMasterPageLocator(projectWrap));
            }

            return masterPageLocators;
        }
        protected virtual PageSettingsUpgradeInfo RetrieveMasterPageSettingsUpgradeInfo(IPropertyDataDictionary arguments, IProjectWrap project, WizardContext wizardContext)
        {
            // SkinName, UseCdnSupport and RenderRtl are read without a ContainsKey check, unlike
            // PreviousSkin. The bool casts fail unless each value is a boxed bool.
            string newSkin = (string)arguments["SkinName"].Value;

            Skin skin = GetSkin(newSkin, wizardContext, project);

            PageSettingsUpgradeInfo masterPageSettings = new PageSettingsUpgradeInfo
            {
                Skin = skin,
                UseCdnSupport = (bool)arguments["UseCdnSupport"].Value,
                RenderRtl = (bool)arguments["RenderRtl"].Value
            };

            if (arguments.ContainsKey("PreviousSkin"))
            {
                masterPageSettings.PreviousSkin = (Skin)arguments["PreviousSkin"].Value;
            }

            return masterPageSettings;
        }

        protected override IPageUpdater CreatePageUpdater(ViewEngine viewEngine, IPropertyDataDictionary arguments, string masterPageContent)
        {
            string currentFolderVersion = GetFolderVersion(arguments);

            return new PageUpdater(masterPageContent, viewEngine, currentFolderVersion, Settings, this.shouldUpdateOnly);
        }

        protected string GetFolderVersion(IPropertyDataDictionary arguments)
        {
            // The "as" cast yields null when the value is not a string, and LoadFrom then throws.
            string mainAssemblyPath = arguments["MainAssemblyLoadInformation"].Value as string;

            var assembly = Assembly.LoadFrom(mainAssemblyPath);
            var version = assembly.GetName().Version;
            return new Version(version.Major, version.Minor, version.Build).ToString();
        }

        /// <summary>
        /// Returns null for a null or empty name. Otherwise it finds the release matching the
        /// project's main assembly version and picks the skin whose name matches, ignoring case. If
        /// there is no such release or no matching skin, it falls back to a "default" skin with
        /// "common" styles.
        /// </summary>
        protected Skin GetSkin(string skinName, WizardContext wizardContext, IProjectWrap project)
        {
            Skin newSkin = null;

            if (!string.IsNullOrEmpty(skinName))
            {
                // The cast throws if the context is not a WizardContextUIComponentsBase, which is
                // the type that carries DistributionInfo.
                var wizardContextUIComponents = (Telerik.VSX.WizardFramework.WizardContextUIComponentsBase)wizardContext;

                string mainAssemblyVersion = project.GetMainAssemblyReference().Version;
                // Throws if the reference's version string is not a parsable version.
                Version mainAssemblyVersionCandidate = new Version(mainAssemblyVersion);

                ComponentReleaseInfo releaseInfoCandidate = wizardContextUIComponents.DistributionInfo.FindReleaseByVersion(mainAssemblyVersionCandidate);

                if (releaseInfoCandidate != null)
                {
                    newSkin = releaseInfoCandidate.Skins.FirstOrDefault(s => s.Name.Equals(skinName, StringComparison.InvariantCultureIgnoreCase));
                }

                if (newSkin == null)
                {
                    newSkin = new Skin
                    {
                        Name = "default",
                        CommonStyles = "common"
                    };
                }
            }
            return newSkin;
        }
    }
}
