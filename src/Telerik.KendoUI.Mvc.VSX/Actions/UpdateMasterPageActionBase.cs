/*
 * Provides the shared flow for actions that rewrite master pages. A subclass chooses the locators
 * and the page updater. Its Execute sets up the source control operator and appends the subclass's
 * locators, and then calls UpdateMasterPages. For each locator that reports a master page,
 * UpdateMasterPages picks the main page, reads it, lets the updater transform the text, checks the
 * file out and writes it back.
 */
using System.Collections.Generic;
using Telerik.VSX;
using Telerik.VSX.DistributionListing.Serialization;
using Telerik.VSX.Internal;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.Web.MasterPageProcessing;
using Telerik.VSX.Web.MasterPageProcessing.Locator;
using Telerik.VSX.WizardEngine;
using Telerik.WizardFramework;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Locator;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using EnvDTE80;
using System.IO;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    using Telerik.VSX.Actions;
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.WizardEngine.Actions;

    internal abstract class UpdateMasterPageActionBase : ProjectActionBase
    {
        private IFileOperator fileOperator;

        /// <summary>
        /// Created lazily, and Execute appends to it with AddRange, so running Execute twice on one
        /// instance adds the locators a second time.
        /// </summary>
        private List<IMasterPageLocator> masterPageLocators;

        protected virtual IProjectItemSccOperator SccOperator
        {
            get;
            private set;
        }

        protected List<IMasterPageLocator> MasterPageLocators
        {
            get
            {
                if (masterPageLocators == null)
                {
                    masterPageLocators = new List<IMasterPageLocator>();
                }

                return masterPageLocators;
            }
        }

        /// <summary>
        /// Lazily defaults to a FileOperator, and a subclass can override it to supply a different
        /// one.
        /// </summary>
        protected virtual IFileOperator FileOperator
        {
            get
            {
                if (fileOperator == null)
                {
                    fileOperator = new FileOperator();
                }

                return fileOperator;
            }
        }

        protected abstract IList<IMasterPageLocator> GetMasterPageLocators(IPropertyDataDictionary arguments, IProjectWrap projectWrap);

        protected abstract IPageUpdater CreatePageUpdater(ViewEngine viewEngine, IPropertyDataDictionary arguments, string masterPageContent);

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            // Must be set before UpdateMasterPage, which uses it to check files out.
            SccOperator = new ProjectItemSccOperator(wizardContext.DTE.SourceControl);

            this.MasterPageLocators.AddRange(this.GetMasterPageLocators(arguments, projectWrap));
        }

        protected virtual void UpdateMasterPage(string projectRelativeMasterPagePath, ViewEngine viewEngine, IPropertyDataDictionary arguments, IProjectWrap project)
        {
            // A page path that points to no existing file is skipped without error.
            string masterPagePath = Path.Combine(project.ProjectFolderPath, projectRelativeMasterPagePath);

            if (string.IsNullOrEmpty(masterPagePath) || !this.FileOperator.CheckExists(masterPagePath))
            {
                return;
            }

            string masterPageContent = this.FileOperator.ReadAllText(masterPagePath);

            IPageUpdater pageUpdater = this.CreatePageUpdater(viewEngine, arguments, masterPageContent);

            string updatedContent = pageUpdater.GetUpdatedContent();

            // The file is checked out before the write so that a page under source control can be
            // changed.
            SccOperator.EnsureItemCheckedOut(masterPagePath);
            FileOperator.WriteAllText(masterPagePath, updatedContent);
        }

        protected void UpdateMasterPages(IList<IMasterPageLocator> locators, IPropertyDataDictionary arguments, IProjectWrap project)
        {
            // A single filter is shared by all locators to choose the main master page among those
            // each locator finds.
            IMainMasterPageFilter filter = new MvcMainMasterPageFilter();

            foreach (IMasterPageLocator locator in locators)
            {
                if (locator.GetMasterPagePresent())
                {
                    string masterPage = locator.GetMainMasterPage(filter);

                    UpdateMasterPage(masterPage, locator.ViewEngine, arguments, project);
                }
            }
        }
    }
}
