/*
 * Rewrites a project's main master pages using settings read from the project itself rather than
 * from wizard choices. The inherited Execute calls RetrieveMasterPageSettingsUpgradeInfo to fill
 * Settings, then runs UpdateMasterPages, which asks CreatePageUpdater for an updater for each
 * located page. The updater is always built in update-only mode, whatever the base class derived
 * from the arguments.
 */
using EnvDTE;
using EnvDTE80;
using System.Windows;
using Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery;
using Telerik.KendoUI.Mvc.VSX.Compatibility;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.VSX;
using Telerik.VSX.WizardEngine;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    using Telerik.VSX.Actions;
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.WizardEngine.Actions;
    using Telerik.WizardFramework;
    using MasterPageProcessing;
    using Telerik.KendoUI.Mvc.VSX.Helpers;



    internal class AdvancedUpdateMasterPageAction : UpdateMasterPageAction
    {
        protected override PageSettingsUpgradeInfo RetrieveMasterPageSettingsUpgradeInfo(IPropertyDataDictionary arguments, IProjectWrap project, WizardContext context)
        {
            var projectSettingsReader = this.GetProjectSettingsReader(project);

            var masterPageSettings = projectSettingsReader.MasterPageSettings;
            
            // RenderRtl stays true only when the project already renders RTL and the RTL condition
            // over the wizard arguments also passes.
            var pageSettingsUpgradeInfo = new PageSettingsUpgradeInfo
            {
                UseCdnSupport = masterPageSettings.UseCdnSupport,
                RenderRtl = masterPageSettings.RenderRtl && this.CheckRtlSupported(arguments)
            };

            // With no current skin, Skin and PreviousSkin stay null. Otherwise PreviousSkin keeps
            // the project's existing skin, while Skin is looked up again by name in the release
            // matching the project's main assembly, with "default" as the fallback.
            if (masterPageSettings.Skin != null)
            {
                pageSettingsUpgradeInfo.Skin = this.GetSkin(masterPageSettings.Skin.Name, context, project);
                pageSettingsUpgradeInfo.PreviousSkin = masterPageSettings.Skin;
            }

            return pageSettingsUpgradeInfo;
        }

        protected override IPageUpdater CreatePageUpdater(Telerik.VSX.Web.Helpers.ViewEngine viewEngine, IPropertyDataDictionary arguments, string masterPageContent)
        {
            string currentFolderVersion = GetFolderVersion(arguments);

            // The literal true is the update-only flag, so the base field shouldUpdateOnly is not
            // used here.
            return new PageUpdater(masterPageContent, viewEngine, currentFolderVersion, Settings, true);
        }

        protected virtual ProjectSettingsReader GetProjectSettingsReader(IProjectWrap project)
        {
            return new ProjectSettingsReader(project);
        }

        protected virtual RtlSupportedCondition GetRtlSupportedCondition(IPropertyDataDictionary allPropertyValues)
        {
            return new RtlSupportedCondition(allPropertyValues);
        }

        ///<summary>
        /// Returns wheter the RenderRtl attribute should be added to the master page.
        ///</summary>
        private bool CheckRtlSupported(IPropertyDataDictionary allPropertyValues)
        {
            return this.GetRtlSupportedCondition(allPropertyValues).Check();
        }
    }
}
