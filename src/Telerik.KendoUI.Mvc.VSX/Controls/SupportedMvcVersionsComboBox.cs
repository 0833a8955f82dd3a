/*
 * Offers the MVC versions a project can target as combo box items, each shown as "ASP.NET MVC n"
 * and stored by its enum name. InitModel lists every version from the SupportedMvcVersions
 * property. Later re-inits narrow that list. ReInitModel takes the main assembly's location, goes
 * up to the binaries folder, keeps only the versions whose Kendo.Mvc.dll exists there, and
 * intersects them with the supported versions. The binaries folder path is shared state:
 * SetBinariesFolderPath must run before GetMainAssemblyPath reads it. The syncNeeded flag carries
 * across ReInit calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.VSX.Controls;
using Telerik.VSX.Controls.Models;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.WizardFramework;
using Telerik.VSX.Internal;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    class SupportedMvcVersionsComboBox : ComboBox
    {
        /// <summary>
        /// Set by a re-init that leaves the list empty. It stays set until the next re-init that
        /// has both properties.
        /// </summary>
        bool syncNeeded;
        /// <summary>
        /// Null until the first qualifying ReInit, so GetMainAssemblyPath is only reached from
        /// ReInitModel after it is assigned.
        /// </summary>
        string binariesFolderPath;

        public SupportedMvcVersionsComboBox(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            // Both properties are needed; without them the list is left as built in InitModel.
            if (allPropertyValues.ContainsKey("MainAssemblyLoadInformation") && allPropertyValues.ContainsKey("SupportedMvcVersions"))
            {
                this.ReInitModel(allPropertyValues);
                this.RefreshUI();

                // Sync is raised on the re-init after one that found no versions, then cleared, so
                // an empty list triggers exactly one later sync.
                if (this.syncNeeded)
                {
                    this.RaiseSyncNeeded();
                    this.syncNeeded = false;
                }
                else if (this.Model.Items.Count == 0)
                {
                    this.syncNeeded = true;
                }
            }

            // The base re-init runs whether or not the items were rebuilt above.
            base.ReInit(allPropertyValues, context);
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            base.InitModel(allPropertyValues, context);

            if (allPropertyValues.ContainsKey("SupportedMvcVersions"))
            {
                // Here the list is not checked against the distribution folders, so it may hold
                // versions with no matching binaries until a re-init filters them.
                IList<TargetMvcVersion> supportedVersions = (IList<TargetMvcVersion>)allPropertyValues["SupportedMvcVersions"].Value;
                this.SetListModelItems(supportedVersions.Select((x) => this.GetMvcListModelItem(x)).ToList());
            }
        }

        ListModelItem GetMvcListModelItem(TargetMvcVersion targetMvcVersion)
        {
            switch (targetMvcVersion)
            {
                case TargetMvcVersion.Mvc5: return new ListModelItem() { Text = "ASP.NET MVC 5", Value = targetMvcVersion.ToString() };
                case TargetMvcVersion.Mvc4: return new ListModelItem() { Text = "ASP.NET MVC 4", Value = targetMvcVersion.ToString() };
                case TargetMvcVersion.Mvc3: return new ListModelItem() { Text = "ASP.NET MVC 3", Value = targetMvcVersion.ToString() };
                // Unknown versions map to null, which then ends up as a list item.
                default: return null;
            }
        }

        private void ReInitModel(IPropertyDataDictionary allPropertyValues)
        {
            // The load information is used as the main assembly's file path.
            this.SetBinariesFolderPath(allPropertyValues["MainAssemblyLoadInformation"].Value.ToString());
            var distributionMvcVersions = this.GetDistributionMvcVersions();

            var supportedMvcVersions = (IList<TargetMvcVersion>) allPropertyValues["SupportedMvcVersions"].Value;

            // Keeps distribution order, Mvc5 then Mvc4 then Mvc3, dropping versions the project does not
            // support.
            var filteredVersions = this.GetFilteredMvcVersions(supportedMvcVersions, distributionMvcVersions);

            // Selection is cleared because the previous choice may no longer be in the filtered
            // list.
            this.Model.SelectedItemValue = string.Empty;
            this.Model.SelectedItemText = string.Empty;

            this.SetListModelItems(filteredVersions.Select((x) => this.GetMvcListModelItem(x)).ToList());
        }

        void SetBinariesFolderPath(string mainAssemblyLoadInformation)
        {
            // Example: a path of bin\Mvc5\Kendo.Mvc.dll gives bin\Mvc5 here and bin as the
            // binaries folder.
            string mainAssemblyFolderPath = Path.GetDirectoryName(mainAssemblyLoadInformation);
            // Parent of the assembly's folder, which holds one subfolder per MVC version name,
            // such as Mvc5.
            this.binariesFolderPath = Path.GetDirectoryName(mainAssemblyFolderPath);
        }

        /// <summary>
        /// Probes the folders newest first. If none of the three assemblies exist, the result is
        /// empty, which empties the items and sets syncNeeded in ReInit.
        /// </summary>
        IList<TargetMvcVersion> GetDistributionMvcVersions()
        {
            IList<TargetMvcVersion> mvcVersions = new List<TargetMvcVersion>();

            if (File.Exists(this.GetMainAssemblyPath(TargetMvcVersion.Mvc5)))
            {
                mvcVersions.Add(TargetMvcVersion.Mvc5);
            }

            if (File.Exists(this.GetMainAssemblyPath(TargetMvcVersion.Mvc4)))
            {
                mvcVersions.Add(TargetMvcVersion.Mvc4);
            }

            if (File.Exists(this.GetMainAssemblyPath(TargetMvcVersion.Mvc3)))
            {
                mvcVersions.Add(TargetMvcVersion.Mvc3);
            }

            return mvcVersions;
        }

        /// <summary>
        /// Example: supported [Mvc3, Mvc5] and distribution [Mvc5, Mvc4] give [Mvc5]. A version
        /// only in the supported list is dropped.
        /// </summary>
        IList<TargetMvcVersion> GetFilteredMvcVersions(IList<TargetMvcVersion> supportedVersions, IList<TargetMvcVersion> distributionSupportedVersions)
        {
            IList<TargetMvcVersion> filteredVersions = new List<TargetMvcVersion>();

            foreach (var distributionSupportedVersion in distributionSupportedVersions)
            {
                if (supportedVersions.Contains(distributionSupportedVersion))
                {
                    filteredVersions.Add(distributionSupportedVersion);
                }
            }

            return filteredVersions;
        }

        string GetMainAssemblyPath(TargetMvcVersion targetMvcVersion)
        {
            // Example: binaries folder plus Mvc4 gives binaries\Mvc4\Kendo.Mvc.dll.
            return Path.Combine(this.binariesFolderPath, targetMvcVersion.ToString(), "Kendo.Mvc.dll");
        }
    }
}
