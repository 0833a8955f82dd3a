/*
 * Theme combo box whose items are skin names read from a styles folder on disk. The project's
 * versioned content folder is used when three things hold: the editor's UseProjectSkins attribute
 * is set, CDN support is off and that folder exists. Otherwise the folder is found relative to the
 * main assembly's load location. SkinLister is given that folder and the main assembly version and
 * supplies the non-mobile skins. InitModel fills the list once and applies any preselected value,
 * while ReInit reloads the CDN flag and rebuilds the list each time the control is re-initialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Telerik.KendoUI.Mvc.VSX.Controls.Models;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Controls;
using Telerik.VSX.Controls.Models;
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.Controls;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    class SkinSelector : ComboBox
    {
        private const string Title = "Theme:";
        private const string UseProjectSkinsPropertyName = "UseProjectSkins";

        public SkinSelector(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
            // The control starts out invalid, before its model is built.
            SetValidState(false);
        }

        /// <summary>
        /// Typed view of the base model; the cast holds because CreateModel returns a
        /// SkinSelectorModel.
        /// </summary>
        public SkinSelectorModel Model
        {
            get { return (SkinSelectorModel) base.Model; }
        }

        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            // The CDN flag may have changed since InitModel, and it decides which folder GetSkins
            // reads.
            if (allPropertyValues.ContainsKey("UseCdnSupport"))
            {
                this.Model.UsingCdn = (bool) allPropertyValues["UseCdnSupport"].Value;
            }

            // Items are rebuilt and the UI refreshed before the base ReInit runs, so the base
            // works against the new list.
            this.PopulateSkins(allPropertyValues, context);
            this.RefreshUI();

            base.ReInit(allPropertyValues, context);
        }

        protected override IWizardControlModel CreateModel()
        {
            return new SkinSelectorModel();
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            base.InitModel(allPropertyValues, context);
            this.Model.Title = Title;
            // Read from the field editor's custom attributes, with false as the default when the
            // attribute is absent.
            this.Model.UseProjectSkins = WizardControlBase.SafeGetAttributeValue(base.FieldInfo.Editor.CustomAttributes, UseProjectSkinsPropertyName, false);
            
            if (allPropertyValues.ContainsKey("UseCdnSupport"))
            {
                this.Model.UsingCdn = (bool)allPropertyValues["UseCdnSupport"].Value;
            }

            // When neither source is available, the item list stays unpopulated and no folder
            // lookup happens.
            if (this.Model.UseProjectSkins || !string.IsNullOrEmpty(GetMainAssemblyLoadInformation(allPropertyValues))) //in case we must configure the skins selector add skins to it.
            {
                this.PopulateSkins(allPropertyValues, context);
            }
            
            // Applied after the list is filled, so the preselected value can match an existing
            // item.
            string preselectedValue = base.GetPreselectedValue(allPropertyValues);
            if (!string.IsNullOrEmpty(preselectedValue))
            {
                this.TrySetSelectedModelValue(preselectedValue);
            }
        }
        
        protected virtual IList<string> GetSkins(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            string skinsFolder = string.Empty;

            // Lazy defers resolving the project folder, which reads the main assembly reference,
            // until the && chain actually reaches Directory.Exists; the cached result is then
            // reused for the assignment.
            Lazy<string> lazyProjectSkinsFolder = new Lazy<string>(() => GetProjectSkinsFolder(context.Project));

            if (this.Model.UseProjectSkins && !this.Model.UsingCdn && Directory.Exists(lazyProjectSkinsFolder.Value))
            {
                skinsFolder = lazyProjectSkinsFolder.Value;
            }
            else
            {
                // This may be null when no load information is known; Directory.Exists(null)
                // returns false, so the method then returns an empty list.
                skinsFolder = this.GetDistributionSkinsFolder(allPropertyValues);
            }
            
            if (!Directory.Exists(skinsFolder))
            {
                return new List<string>();
            }

            SkinLister lister = new SkinLister(skinsFolder, this.GetMainAssemblyVersion(allPropertyValues));
            return lister.GetNonMobileSkins();
        }

        string GetProjectSkinsFolder(IProjectWrap project)
        {
            KendoUIMvcProjectFolders folders = new KendoUIMvcProjectFolders(project);
            return folders.GetSkinsFolder();
        }

        private string GetDistributionSkinsFolder(IPropertyDataDictionary allPropertyValues)
        {
            string loadInformation = this.GetMainAssemblyLoadInformation(allPropertyValues);
            if (string.IsNullOrEmpty(loadInformation))
            {
                return null;
            }

            // Example: load information A\B\C\D\E\main.dll gives A\B\C\D\E, and the combined path
            // A\B\C\D\E\..\..\..\..\styles points at A\styles; Path.Combine leaves the dot
            // segments in place.
            string mainAssemblyDirectory = Path.GetDirectoryName(loadInformation);
            return Path.Combine(mainAssemblyDirectory, @"..\..\..\..\styles");
        }

        string GetMainAssemblyLoadInformation(IPropertyDataDictionary allPropertyValues)
        {
            PropertyData mainAssemblyPropertyData;
            if (!allPropertyValues.TryGetValue("MainAssemblyLoadInformation", out mainAssemblyPropertyData))
            {
                // A missing key yields an empty string, while a non-string value yields null
                // through the as cast; callers test both cases with IsNullOrEmpty.
                return string.Empty;
            }

            return mainAssemblyPropertyData.Value as string;
        }

        Version GetMainAssemblyVersion(IPropertyDataDictionary allPropertyValues)
        {
            string mainAssemblyLoadInformation = this.GetMainAssemblyLoadInformation(allPropertyValues);
            if (string.IsNullOrEmpty(mainAssemblyLoadInformation))
            {
                // Without load information, SkinLister receives a null version.
                return null;
            }

            AssemblyWrap mainAssemblyWrap = new AssemblyWrap(mainAssemblyLoadInformation);
            return mainAssemblyWrap.AssemblyName.Version;
        }

        void PopulateSkins(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            IList<String> skins = GetSkins(allPropertyValues, context);
            // Replaces the combo box items with the freshly listed skins.
            this.SetModelItems(skins);
        }
    }
}
