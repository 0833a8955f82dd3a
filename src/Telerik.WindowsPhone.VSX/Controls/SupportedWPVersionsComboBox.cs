/*
 * Fills a combo box with Windows Phone OS versions read from the "SupportedWPVersions" wizard
 * value. Each version in that list becomes one item, shown with a readable OS label and carrying
 * the version string as its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.VSX.Controls.Models;
using Telerik.VSX.Internal;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.WizardFramework;

namespace Telerik.WindowsPhone.VSX.Controls
{
    class SupportedWPVersionsComboBox : Telerik.VSX.Controls.ComboBox
    {
        const string SupportedWPVersions = "SupportedWPVersions";

        public SupportedWPVersionsComboBox(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        /// <summary>
        /// The base model is initialised first. The items are replaced only when the key exists,
        /// and its value must be an IList&lt;Version&gt;.
        /// </summary>
        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            base.InitModel(allPropertyValues, context);

            if (allPropertyValues.ContainsKey(SupportedWPVersions))
            {
                var targetWPVersions = (IList<Version>)allPropertyValues[SupportedWPVersions].Value;
                this.SetListModelItems(targetWPVersions.Select(x => this.GetWPListModelItem(x)).ToList());
            }
        }

        /// <summary>
        /// Matches the version against three known target framework constants. The item's Text is
        /// an OS label, and its Value is the version's ToString form. Any other version returns
        /// null.
        /// </summary>
        private ListModelItem GetWPListModelItem(Version targetWPVersion)
        {
            if (targetWPVersion == TargetFrameworkConstants.SilverlightForWindowsPhone70)
            {
                return new ListModelItem()
                {
                    Text = "Windows Phone OS 7.0",
                    Value = targetWPVersion.ToString()
                };
            }

            if (targetWPVersion == TargetFrameworkConstants.SilverlightForWindowsPhone71)
            {
                return new ListModelItem()
                {
                    Text = "Windows Phone OS 7.1",
                    Value = targetWPVersion.ToString()
                };
            }

            if (targetWPVersion == TargetFrameworkConstants.SilverlightForWindowsPhone80)
            {
                return new ListModelItem()
                {
                    Text = "Windows Phone OS 8.0",
                    Value = targetWPVersion.ToString()
                };

            }

            return null;
        }
    }
}
