/*
 * Rewrites a layout or master page's markup so that its Kendo style and script references match a
 * distribution folder version and the chosen skin, RTL and CDN settings. GetUpdatedContent builds
 * two updaters and runs them in order over the text: first one holding every style and script
 * entry, then one for the body tag. When updateOnly is false, each updater first clears its
 * existing entries, and the same flag sets the final boolean of most entries. The folder version
 * string is parsed on each call and gates the dataviz skin styles and the jszip script.
 */
using System;
using System.Collections.Generic;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
    public class PageUpdater : IPageUpdater
    {
        private readonly string folderVersion;
        private readonly string pageContent;
        private readonly PageSettingsUpgradeInfo upgradeSettings;
        private readonly bool updateOnly;
        private readonly ViewEngine viewEngine;
        private ScriptExtractor scriptExtractor;

        /// <summary>
        /// Dataviz skin styles need a distribution of 2012.3 or later, and jszip needs 2014.3 or
        /// later; for example, folder version 2014.3.1119 parses to a Version greater than 2014.3.
        /// </summary>
        private readonly Version dataVizMinDistributionVersion = new Version(2012, 3);
        private readonly Version jsZipMinDistributionVersion = new Version(2014, 3);

        public PageUpdater(string pageContent, ViewEngine viewEngine, string folderVersion,
            PageSettingsUpgradeInfo upgradeSettings, bool updateOnly)
        {
            this.folderVersion = folderVersion;
            this.pageContent = pageContent;
            this.viewEngine = viewEngine;
            this.upgradeSettings = upgradeSettings;
            this.updateOnly = updateOnly;
        }

        protected ScriptExtractor ScriptExtractor
        {
            get
            {
                // Created on first use and reused afterwards.
                if(scriptExtractor == null)
                {
                    scriptExtractor = new ScriptExtractor();
                }
                return scriptExtractor;
            }
        }

        public string GetUpdatedContent()
        {
            // Null and empty content are returned unchanged, without running any updater.
            if (pageContent == null)
            {
                return null;
            }
            if (pageContent == string.Empty)
            {
                return string.Empty;
            }
            string updatedContent = pageContent;
            foreach (IContentUpdater contentUpdater in CreateUpdaters())
            {
                // In a full update, each updater strips its existing entries from the text before
                // writing its own.
                if (!updateOnly)
                {
                    contentUpdater.ClearExistingEntries(ref updatedContent);
                }
                updatedContent = contentUpdater.GetUpdatedContent(updatedContent);
            }
            return updatedContent;
        }

        private void AddIfNotContained(List<string> scriptNames, string scriptName)
        {
            if (!scriptNames.Contains(scriptName))
            {
                scriptNames.Add(scriptName);
            }
        }

        private IContentUpdater CreateBodyTagUpdater()
        {
            return new BodyTagUpdater(upgradeSettings.RenderRtl);
        }

        private IContentUpdater CreateContentUpdater()
        {
            IContentEntryFactory entryFactory = new ContentEntryFactory(this.viewEngine);

            List<IContentEntry> contentEntries = new List<IContentEntry>();
            Version distributionVersion;
            // A folder version that does not parse leaves distributionVersion null. That turns off
            // the dataviz skin styles, and also jszip, because a null Version never compares
            // greater than or equal to another.
            Version.TryParse(this.folderVersion, out distributionVersion);

            IList<IContentEntry> styleEntries = this.GetStyleEntries(entryFactory, distributionVersion);
            contentEntries.AddRange(styleEntries);

            IList<IContentEntry> scriptEntries = this.GetScriptEntries(entryFactory, distributionVersion);
            contentEntries.AddRange(scriptEntries);

            // Style entries come before script entries in the list given to the content updater.
            return new ContentUpdater(upgradeSettings.UseCdnSupport, contentEntries);
        }

        private IList<IContentEntry> GetStyleEntries(IContentEntryFactory entryFactory, Version distributionVersion)
        {
            IList<IContentEntry> styleEntries = new List<IContentEntry>();

            bool hasSkin = upgradeSettings.Skin != null;

            // Without a skin, the resulting order is common, mobile.all, dataviz, then the rtl
            // entry; the skin branch also puts its common styles first and appends skin entries
            // before rtl.
            IContentEntry kendoCommonEntry = entryFactory.CreateAddStyleOperation("mobile.all", this.folderVersion, !updateOnly);
            styleEntries.Add(kendoCommonEntry);

            IContentEntry dataVizCommonEntry = entryFactory.CreateAddStyleOperation("dataviz", this.folderVersion, !updateOnly);
            styleEntries.Add(dataVizCommonEntry);

            if (hasSkin)
            {
                this.AddSkinRelatedStyleEntries(entryFactory, styleEntries, distributionVersion);
            }
            else
            {
                string commonSearchPattern = MasterPageContentConstants.CommonSearchPattern;
                IContentEntry commonStyles = entryFactory.CreateAddStyleOperation("common", commonSearchPattern, this.folderVersion, !updateOnly);
                // The common styles are matched through the shared common search pattern and
                // placed at the front.
                styleEntries.Insert(0, commonStyles);
            }

            if (upgradeSettings.RenderRtl)
            {
                // RTL styles are added with a true flag when requested; otherwise any rtl
                // reference is removed.
                styleEntries.Add(entryFactory.CreateAddStyleOperation("rtl", this.folderVersion, true));
            }
            else
            {
                styleEntries.Add(entryFactory.CreateRemoveStyleOperation("rtl"));
            }

            return styleEntries;
        }

        private void AddSkinRelatedStyleEntries(IContentEntryFactory entryFactory, IList<IContentEntry> styleEntries, Version distributionVersion)
        {
            // Requires a parsed folder version of at least 2012.3; for example, 2012.2.710 gives
            // false.
            bool shouldAddDataVizWithSkinSupport = distributionVersion != null && distributionVersion >= dataVizMinDistributionVersion;

            bool hasPreviousSkin = upgradeSettings.PreviousSkin != null;

            // For a skin named silver, this is dataviz.silver.
            string dataVizSkinStyleEntryValue = string.Format("{0}.{1}", "dataviz", upgradeSettings.Skin.Name);
            if (!hasPreviousSkin)
            {
                // First skin: its common styles are found by the shared common search pattern and
                // put first, followed later by the skin style and, when allowed, its dataviz
                // style.
                IContentEntry commonStyleToBePrefixed = entryFactory.CreateAddStyleOperation(
                    upgradeSettings.Skin.CommonStyles, MasterPageContentConstants.CommonSearchPattern, this.folderVersion, !updateOnly);
                styleEntries.Insert(0, commonStyleToBePrefixed);

                IContentEntry skinStyle = entryFactory.CreateAddStyleOperation(upgradeSettings.Skin.Name, this.folderVersion, true);
                styleEntries.Add(skinStyle);

                if (shouldAddDataVizWithSkinSupport)
                {
                    IContentEntry dataVizSkinStyle = entryFactory.CreateAddStyleOperation(dataVizSkinStyleEntryValue, this.folderVersion, true);
                    styleEntries.Add(dataVizSkinStyle);
                }
            }
            else
            {
                // Skin change: each entry pairs the new name with the previous skin's name as its
                // second argument, so the old common, skin and dataviz references are the ones
                // searched for.
                IContentEntry oldCommonStyleToBeRemoved = entryFactory.CreateAddStyleOperation(
                    upgradeSettings.Skin.CommonStyles, upgradeSettings.PreviousSkin.CommonStyles, this.folderVersion, true);
                styleEntries.Insert(0, oldCommonStyleToBeRemoved);

                IContentEntry oldSkinEntryToBeRemoved =
                    entryFactory.CreateAddStyleOperation(upgradeSettings.Skin.Name, upgradeSettings.PreviousSkin.Name, this.folderVersion,
                                                         !updateOnly);
                styleEntries.Add(oldSkinEntryToBeRemoved);

                string previousDataVizSkinStyleEntryValue = string.Format("{0}.{1}", "dataviz", upgradeSettings.PreviousSkin.Name);
                if (shouldAddDataVizWithSkinSupport)
                {
                    IContentEntry oldDataVizSkinEntryToBeRemoved =
                        entryFactory.CreateAddStyleOperation(dataVizSkinStyleEntryValue, previousDataVizSkinStyleEntryValue,
                                                             this.folderVersion, true);

                    styleEntries.Add(oldDataVizSkinEntryToBeRemoved);
                }
                else
                {
                    // Without dataviz skin support, the previous skin's dataviz style is only
                    // removed, not replaced.
                    IContentEntry oldDataVizSkinEntryToBeRemoved = entryFactory.CreateRemoveStyleOperation(previousDataVizSkinStyleEntryValue);

                    styleEntries.Add(oldDataVizSkinEntryToBeRemoved);
                }
            }
        }

        private IList<IContentEntry> GetScriptEntries(IContentEntryFactory entryFactory, Version distributionVersion)
        {
            IList<IContentEntry> scriptEntries = new List<IContentEntry>();

            // Starts from the Kendo scripts found in the original page text; the three core
            // scripts are appended only if absent, so none of them appears twice.
            List<string> scriptNames = ScriptExtractor.GetKendoScripts(pageContent);

            AddIfNotContained(scriptNames, "jquery.min.js");
            AddIfNotContained(scriptNames, "kendo.all.min.js");
            AddIfNotContained(scriptNames, "kendo.aspnetmvc.min.js");

            bool shouldAddJsZip = distributionVersion >= jsZipMinDistributionVersion;
            HandleJsZipScript(scriptNames, entryFactory, scriptEntries, shouldAddJsZip);

            foreach (var scriptName in scriptNames)
            {
                bool addToBundle = !updateOnly;
                // The jszip entry is always marked true, whatever updateOnly is.
                if(scriptName == "jszip.min.js")
                {
                    addToBundle = true;
                }
                
                // Each entry gets a dot-escaped search pattern, the file name, and a CDN URL built
                // from the folder version and the file name.
                var scriptEntry = entryFactory.CreateScriptEntry(this.folderVersion,
                    GetScriptNameSearchPattern(scriptName), scriptName,
                    string.Format("http://cdn.kendostatic.com/{0}/js/{1}", this.folderVersion, scriptName), addToBundle);
                scriptEntries.Add(scriptEntry);
            }

            return scriptEntries;
        }

        private void HandleJsZipScript(List<string> scriptNames, IContentEntryFactory entryFactory, IList<IContentEntry> contentEntries, bool shouldAddJsZip)
        {
            // Removing jszip first prevents a duplicate and lets the script be repositioned.
            scriptNames.Remove("jszip.min.js");

            if(shouldAddJsZip)
            {
                // kendo.all.min.js is always in the list by now, so the index is valid; for
                // example, jquery, kendo.all, kendo.aspnetmvc becomes jquery, jszip, kendo.all,
                // kendo.aspnetmvc.
                var kendoScriptIndex = scriptNames.IndexOf("kendo.all.min.js");
                scriptNames.Insert(kendoScriptIndex, "jszip.min.js");
            }
            else
            {
                // Without jszip support, a removal entry is added, ahead of all script entries
                // built afterwards.
                IContentEntry jsZipScriptEntry = entryFactory.CreateRemoveScriptEntry("jszip.min.js");
                contentEntries.Add(jsZipScriptEntry);
            }
        }

        private IList<IContentUpdater> CreateUpdaters()
        {
            return new List<IContentUpdater>
                {
                    CreateContentUpdater(),
                    CreateBodyTagUpdater()
                };
        }

        private string GetScriptNameSearchPattern(string scriptName)
        {
            // Escapes dots as a regular expression pattern needs; for example, kendo.all.min.js
            // becomes kendo\.all\.min\.js.
            return scriptName.Replace(".", @"\.");
        }
    }
}
