/*
 * Lazily reads project-wide page options: whether any master page exists, the merged settings of
 * the main master pages, and a CDN flag taken from a project global property. Each public property
 * computes its value on first access and caches it behind its own initialized flag. Later changes
 * to the project or its files are therefore not seen by that instance. For each locator that
 * reports a master page, the MVC filter picks one path, the file is read from disk and parsed, and
 * the parsed results are merged.
 */
using System.Collections.Generic;
using System.IO;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Locator;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Reader;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.Web.MasterPageProcessing.Locator;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing
{
    public class ProjectSettingsReader
    {
        private readonly IProjectWrap project;
        /// <summary>
        /// Locator order matters when merging: the ASPX locator's settings come first, so its skin
        /// wins when both locators find one.
        /// </summary>
        private readonly List<IMasterPageLocator> locators;
        private PageSettings masterPageSettings;
        private bool masterPageSettingsInitialized;
        private bool masterPageDetected;
        private bool masterPageDetectedInitialized;
        private bool useCdnSupport;
        private bool useCdnSupportInitialized;

        public ProjectSettingsReader(IProjectWrap project)
        {
            this.project = project;
            this.locators = new List<IMasterPageLocator>();

            this.locators.Add(new Telerik.VSX.Web.MasterPageProcessing.Locator.AspxMasterPageLocator(this.project));
            this.locators.Add(new Telerik.VSX.Web.MasterPageProcessing.Locator.RazorMasterPageLocator(this.project));

            this.masterPageSettingsInitialized = false;
            this.masterPageDetected = false;
        }

        public bool UseCdnSupport
        {
            get
            {
                EnsureUseCdnSettingInitialized();
                return this.useCdnSupport;
            }
        }

        public bool MasterPageDetected 
        { 
            get
            {
                EnsureMasterPageDetectedInitialized();
                return this.masterPageDetected;
            }
        }

        public virtual PageSettings MasterPageSettings
        {
            get
            {
                EnsureMasterPageSettingsInitialized();
                return masterPageSettings;
            }
        }

        private void EnsureMasterPageDetectedInitialized()
        {
            if (this.masterPageDetectedInitialized)
            {
                return;
            }

            // The flag is set before the loop runs. If a locator throws, whatever was ORed so far
            // is kept and detection is never retried.
            this.masterPageDetectedInitialized = true;
            foreach (var locator in this.locators)
            {
                this.masterPageDetected |= locator.GetMasterPagePresent();
            }
        }

        private void EnsureMasterPageSettingsInitialized()
        {
            if (masterPageSettingsInitialized)
            {
                return;
            }

            // The flag is also set before any file is read. If reading or parsing throws, later
            // reads return the cached null settings.
            masterPageSettingsInitialized = true;
            List<PageSettings> settingsList = new List<PageSettings>();
            IMainMasterPageFilter mvcMainMasterPageFilter = new MvcMainMasterPageFilter();

            foreach (var masterPageLocator in this.locators)
            {
                if (masterPageLocator.GetMasterPagePresent())
                {
                    // The filter chooses among the locator's master pages, and the chosen path is
                    // relative to the project folder.
                    MasterPageReader masterPageReader = new MasterPageReader(GetMasterPageContent(masterPageLocator.GetMainMasterPage(mvcMainMasterPageFilter)));
                    settingsList.Add(masterPageReader.MasterPageSettings);
                }
            }

            // When no master page is found, the list is empty and the result is default settings:
            // a null skin and both flags false.
            masterPageSettings = new PageSettings(settingsList);
        }

        private string GetMasterPageContent(string projectRelativeMasterPagePath)
        {
            // Path.Combine returns the second argument unchanged if it is already rooted.
            string masterPageAbsolutePath = Path.Combine(project.ProjectFolderPath, projectRelativeMasterPagePath);
            return File.ReadAllText(masterPageAbsolutePath);
        }

        private void EnsureUseCdnSettingInitialized()
        {
            if (useCdnSupportInitialized)
            {
                return;
            }

            useCdnSupportInitialized = true;
            string useCdnSupportStr = project.GetProjectGlobalProperty("UseCdnSupport");
            // A missing or empty property means false. Any other value must parse as "true" or
            // "false" (case-insensitive), or bool.Parse throws FormatException; because the flag
            // was already set, later reads then return false.
            useCdnSupport = !string.IsNullOrEmpty(useCdnSupportStr) && bool.Parse(useCdnSupportStr);
        }
    }
}
