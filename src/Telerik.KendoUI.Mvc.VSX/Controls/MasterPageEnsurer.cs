/*
 * Wizard control that decides whether a master page must be created, and for which view engine,
 * and reports that choice to the rest of the wizard. InitModel reads two flags from the wizard's
 * property values: whether a page already exists and whether one should be created. It also gets
 * the view engines allowed for the target MVC version. InitUI pushes the model into the UI.
 * PostInit hooks the UI change events and raises SyncNeeded once. The UI handlers write back into
 * the model, and GetPropertyValue derives the flags it exposes from that model on each request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Telerik.KendoUI.Mvc.VSX.Controls.Models;
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Web.Controls.UI;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.Controls;
using Telerik.WizardFramework;
using Telerik.WizardEngine.Helpers;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.KendoUI.Mvc.VSX.Controls
{
    class MasterPageEnsurer : WizardControl<MasterPageEnsurerModel, IMasterPageEnsurerUI>, ISyncInitiator
    {
        /// <summary>
        /// Key under which SyncNeeded handlers are stored in the inherited Events list; a private
        /// object keeps this key distinct from any other event's key.
        /// </summary>
        readonly object syncNeededEvent = new object();

        public MasterPageEnsurer(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        /// <summary>
        /// Answers by property name and returns null for any unknown name. The ASPX and Razor flags
        /// can never both be true: with creation requested and Razor selected they give false and
        /// true.
        /// </summary>
        public override object GetPropertyValue(string propertyName)
        {
            if (propertyName == "ShouldCreateASPXMasterPage")
            {
                return this.Model.ShouldCreateMasterPage && this.Model.SelectedViewEngine == ViewEngine.Aspx;
            }

            if (propertyName == "ShouldCreateRazorMasterPage")
            {
                return this.Model.ShouldCreateMasterPage && this.Model.SelectedViewEngine == ViewEngine.Razor;
            }

            // True when a master page will exist after the wizard runs, because it is either
            // already present or about to be created.
            if (propertyName == "MasterPageAvailableForConfiguration")
            {
                return this.Model.ShouldCreateMasterPage || this.Model.MasterPagePresent;
            }

            return null;
        }

        public event EventHandler SyncNeeded
        {
            add { this.Events.AddHandler(this.syncNeededEvent, value); }
            remove { this.Events.RemoveHandler(this.syncNeededEvent, value); }
        }

        protected override IWizardControlModel CreateModel()
        {
            return new MasterPageEnsurerModel();
        }

        protected override IWizardControlUI CreateUI()
        {
            return new MasterPageEnsurerUI();
        }

        protected override void InitModel(Telerik.WizardFramework.IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            // A key missing from the dictionary leaves its flag at false; a value that is present
            // must be a bool, or the cast throws.
            if(allPropertyValues.ContainsKey("MasterPageCreated"))
            {
                this.Model.MasterPagePresent = (bool)allPropertyValues["MasterPageCreated"].Value;
            }

            if (allPropertyValues.ContainsKey("ShouldCreateMasterPage"))
            {
                this.Model.ShouldCreateMasterPage = (bool) allPropertyValues["ShouldCreateMasterPage"].Value;
            }

            this.Model.ViewEngines = this.GetAvailableViewEngines(context);

            // With several engines the project's default is chosen; otherwise the single entry is
            // taken, so the list must hold at least one engine.
            if (Model.ViewEngines.Count > 1)
            {
                this.Model.SelectedViewEngine = this.GetDefaultViewEngine(context);
            }
            else
            {
                this.Model.SelectedViewEngine = Model.ViewEngines[0];
            }
        }

        protected override void InitUI()
        {
            // The control is hidden when the project already has a master page; it still counts as
            // valid then, because MasterPagePresent alone satisfies the check below.
            this.UI.SetVisible(!this.Model.MasterPagePresent);
            this.UI.ShouldCreateMasterPage = this.Model.ShouldCreateMasterPage;
            this.UI.SetViewEngines(this.Model.ViewEngines);
            this.UI.SelectedViewEngine = this.Model.SelectedViewEngine;
            // The engine choice is shown only when there is more than one engine, and can be
            // changed only while creation is requested.
            this.UI.SetShouldShowViewEngineChoice(this.Model.ViewEngines.Count > 1);
            this.UI.SetViewEngineChoiceEnabled(this.Model.ShouldCreateMasterPage);

            this.SetValidState(this.Model.MasterPagePresent || this.Model.ShouldCreateMasterPage);
        }

        protected override void PostInit()
        {
            // Handlers are attached only after InitUI has pushed the model values into the UI, so
            // that setup never runs through them.
            this.UI.ShouldCreateMasterPageChanged += this.UI_CheckedChanged;
            this.UI.SelectedViewEngineChanged += this.UI_SelectedViewEngineChanged;
            // One initial raise lets listeners read the starting values through GetPropertyValue.
            this.RaiseSyncNeededEvent();
        }

        protected virtual ViewEngine GetDefaultViewEngine(Telerik.VSX.WizardEngine.WizardContext context)
        {
            return ViewEngineHelper.GetDefaultViewEngine((ProjectWrap)context.Project);
        }

        protected virtual IList<ViewEngine> GetAvailableViewEngines(Telerik.VSX.WizardEngine.WizardContext context)
        {
            TargetMvcVersion targetMvcVersion = ((KendoUIMvcWizardContext)context).GetTargetMvcVersion();
            return ViewEngineHelper.GetAvailableViewEngines(targetMvcVersion);
        }
        
        /// <summary>
        /// Only the model is updated here; unlike the checkbox handler, this handler raises no
        /// SyncNeeded.
        /// </summary>
        void UI_SelectedViewEngineChanged(object sender, EventArgs e)
        {
            this.Model.SelectedViewEngine = this.UI.SelectedViewEngine;
        }

        void UI_CheckedChanged(object sender, EventArgs e)
        {
            this.Model.ShouldCreateMasterPage = this.UI.ShouldCreateMasterPage;
            this.SetValidState(this.Model.MasterPagePresent || this.Model.ShouldCreateMasterPage);
            this.UI.SetViewEngineChoiceEnabled(this.Model.ShouldCreateMasterPage);

            // Raised last so that listeners querying GetPropertyValue see the updated model and
            // valid state.
            this.RaiseSyncNeededEvent();
        }
        
        void RaiseSyncNeededEvent()
        {
            EventHelper.RaiseEvent(this, this.syncNeededEvent);
        }
    }
}
