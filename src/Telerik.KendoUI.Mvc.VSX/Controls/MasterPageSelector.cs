/*
 * Wizard control that finds which master pages the project already holds and lets the user opt out
 * of updating each one. InitModel clears both block flags and asks an ASPX locator and a Razor
 * locator whether their kind of page is present. InitUI shows the two choices only when both kinds
 * exist. The change handlers store the inverse of each checkbox as a block flag and recompute
 * validity, and GetPropertyValue exposes the block flags by name.
 */
using Telerik.KendoUI.Mvc.VSX.Controls.Models;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Web.Controls.UI;
using Telerik.VSX.Web.MasterPageProcessing.Locator;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.Controls;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;
using System;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    class MasterPageSelector : WizardControl<MasterPageSelectorModel, IMasterPageSelectorUI>
    {
        public MasterPageSelector(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        /// <summary>
        /// Returns the boxed block flag for each of the two known names, and null for any other
        /// name.
        /// </summary>
        public override object GetPropertyValue(string propertyName)
        {
            if (propertyName == "ShouldBlockASPXMasterPageUpdate")
            {
                return this.Model.ShouldBlockAspxMasterPageUpdate;
            }

            if (propertyName == "ShouldBlockRazorMasterPageUpdate")
            {
                return this.Model.ShouldBlockRazorMasterPageUpdate;    
            }

            return null;
        }
        
        protected override IWizardControlModel CreateModel()
        {
            return new MasterPageSelectorModel();
        }

        protected override IWizardControlUI CreateUI()
        {
            return new MasterPageSelectorUI();
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, Telerik.VSX.WizardEngine.WizardContext context)
        {
            // Both updates are allowed by default; while the UI stays hidden, these defaults are
            // what GetPropertyValue reports.
            this.Model.ShouldBlockAspxMasterPageUpdate = false;
            this.Model.ShouldBlockRazorMasterPageUpdate = false;

            var project = (ProjectWrap) context.Project;

            Model.AspxMasterPagePresent = this.GetAspxMasterPagePresent(project);
            Model.RazorMasterPagePresent = this.GetRazorMasterPagePresent(project);
        }

        /// <summary>
        /// Virtual factory, like CreateAspxLocator below, so a derived class can substitute the
        /// locator used to detect each kind of master page.
        /// </summary>
        protected virtual IMasterPageLocator CreateRazorMasterPageLocator(ProjectWrap project)
        {
            return new RazorMasterPageLocator(project);
        }

        protected virtual IMasterPageLocator CreateAspxLocator(ProjectWrap project)
        {
            return new AspxMasterPageLocator(project);
        }

        protected override void InitUI()
        {
            // Visible only when both kinds exist; with a single kind there is nothing to choose,
            // and the default of updating it stands.
            this.UI.Visible = Model.AspxMasterPagePresent && Model.RazorMasterPagePresent;
            this.UI.ShouldUpdateAspxMasterPage = !this.Model.ShouldBlockAspxMasterPageUpdate;
            this.UI.ShouldUpdateRazorMasterPage = !Model.ShouldBlockRazorMasterPageUpdate;
        }

        protected override void PostInit()
        {
            // Unlike MasterPageEnsurer, this control runs the base PostInit first, then attaches
            // its handlers and computes the initial validity.
            base.PostInit();
            this.UI.ShouldUpdateAspxMasterPageChanged += this.UI_ShouldUpdateAspxMasterPageChanged;
            this.UI.ShouldUpdateRazorMasterPageChanged += this.UI_ShouldUpdateRazorMasterPageChanged;

            this.UpdateValidState();
        }

        bool GetAspxMasterPagePresent(ProjectWrap project)
        {
            IMasterPageLocator locator = this.CreateAspxLocator(project);
            
            return locator.GetMasterPagePresent();
        }

        bool GetRazorMasterPagePresent(ProjectWrap project)
        {
            IMasterPageLocator locator = this.CreateRazorMasterPageLocator(project);

            return locator.GetMasterPagePresent();
        }
        
        void UI_ShouldUpdateRazorMasterPageChanged(object sender, EventArgs e)
        {
            this.Model.ShouldBlockRazorMasterPageUpdate = !this.UI.ShouldUpdateRazorMasterPage;
            this.UpdateValidState();
        }

        void UI_ShouldUpdateAspxMasterPageChanged(object sender, EventArgs e)
        {
            this.Model.ShouldBlockAspxMasterPageUpdate = !this.UI.ShouldUpdateAspxMasterPage;
            this.UpdateValidState();
        }

        void UpdateValidState()
        {
            // Valid unless some master page exists and both updates are blocked. With Razor
            // present, ASPX absent and both blocked, need is true and atLeastOneChecked is false,
            // so the control is invalid; with no master page at all it is always valid.
            bool needToUpdateMasterPage = this.Model.RazorMasterPagePresent || this.Model.AspxMasterPagePresent;
            bool atLeastOneChecked = !this.Model.ShouldBlockAspxMasterPageUpdate || !this.Model.ShouldBlockRazorMasterPageUpdate;

            this.SetValidState(!needToUpdateMasterPage || atLeastOneChecked);
        }
    }
}
