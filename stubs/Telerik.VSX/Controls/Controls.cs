// Stand-in for the extension framework's wizard page controls (Telerik.VSX.WizardEngine.Controls, Telerik.VSX.Controls):
// headless controls whose models hold the values a user would pick; their WPF views are not part of the stand-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using EnvDTE;
using Telerik.VSX.Controls.Models;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.Controls.Models;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.VSX.WizardEngine.Controls
{
    /// <summary>
    /// A page control: Init builds its model (and view) from the wizard values, ReInit refreshes it when its page is shown,
    /// SetUserValue takes what a user picks, and GetPropertyValue hands its values to the wizard.
    /// </summary>
    public abstract class WizardControlBase
    {
        private readonly EventHandlerList events = new EventHandlerList();

        protected WizardControlBase(FieldInfo fieldInfo)
        {
            this.FieldInfo = fieldInfo;
            this.IsValid = true;
        }

        public FieldInfo FieldInfo { get; private set; }

        public bool IsValid { get; private set; }

        public EventHandlerList Events
        {
            get { return this.events; }
        }

        protected IWizardControlModel Model { get; private set; }

        protected IWizardControlUI UIObject { get; private set; }

        public void Init(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            this.Model = this.CreateModel();
            this.InitModel(allPropertyValues, context);
            this.UIObject = this.CreateUI();
            this.InitUI();
            this.PostInit();
        }

        public virtual void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
        }

        public abstract object GetPropertyValue(string propertyName);

        /// <summary>Takes the value a user picks for this field: the base control hands it to a view that takes choices.</summary>
        public virtual void SetUserValue(object value)
        {
            var view = this.UIObject as Telerik.VSX.WizardEngine.UI.IUserChoiceView;
            if (view == null)
            {
                throw new InvalidOperationException("The field " + this.FieldInfo.Name + " offers no choice.");
            }

            view.TakeUserChoice(value);
        }

        public static T SafeGetAttributeValue<T>(IDictionary<string, string> attributes, string attributeName, T defaultValue)
        {
            string value;
            if (attributes == null || !attributes.TryGetValue(attributeName, out value) || string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        protected abstract IWizardControlModel CreateModel();

        protected virtual void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
        }

        protected virtual IWizardControlUI CreateUI()
        {
            return null;
        }

        protected virtual void InitUI()
        {
        }

        protected virtual void PostInit()
        {
        }

        protected void SetValidState(bool isValid)
        {
            this.IsValid = isValid;
        }

        /// <summary>The preselected value: the wizard value named by the field's "default" key, as text.</summary>
        protected string GetPreselectedValue(IPropertyDataDictionary allPropertyValues)
        {
            PropertyData data;
            if (this.FieldInfo.DefaultValueKey == null || !allPropertyValues.TryGetValue(this.FieldInfo.DefaultValueKey, out data) || data.Value == null)
            {
                return null;
            }

            return data.Value.ToString();
        }
    }

    public abstract class WizardControl<TModel, TUI> : WizardControlBase
        where TModel : IWizardControlModel
        where TUI : IWizardControlUI
    {
        protected WizardControl(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        protected new TModel Model
        {
            get { return (TModel)base.Model; }
        }

        protected TUI UI
        {
            get { return (TUI)this.UIObject; }
        }
    }
}

namespace Telerik.VSX.WizardEngine.Controls.Models
{
    public class ComboBoxModel : IWizardControlModel
    {
        public ComboBoxModel()
        {
            this.Items = new List<ListModelItem>();
        }

        public string Title { get; set; }

        public List<ListModelItem> Items { get; set; }

        public string SelectedItemValue { get; set; }

        public string SelectedItemText { get; set; }
    }
}

namespace Telerik.VSX.Controls.Models
{
    public class ListModelItem
    {
        public string Text { get; set; }

        public string Value { get; set; }
    }

    public class CheckBoxModel : IWizardControlModel
    {
        public bool IsChecked { get; set; }

        public bool IsEnabled { get; set; }
    }

    public class DistributionChooserModel : IWizardControlModel
    {
        public IList<DistributionToken> Distributions { get; set; }

        public string SelectedLoadInformation { get; set; }

        /// <summary>The framework the offered distributions are built for (the product's filter may read it).</summary>
        public Version TargetFramework { get; set; }
    }

    public class ProjectListerModel : IWizardControlModel
    {
        public List<IProjectWrapUIComponents> Projects { get; set; }

        public List<IProjectWrapUIComponents> SelectedProjects { get; set; }
    }
}

namespace Telerik.VSX.Controls
{
    using Telerik.VSX.ProjectListing;
    using Telerik.VSX.WizardEngine.Controls;

    public static class BaseControlResolverPopulator
    {
        public static void PopulateControlResolver()
        {
            TypeResolver.Instance.SafeAddAssembly(typeof(BaseControlResolverPopulator).Assembly);
        }
    }

    /// <summary>A choice among items (the field attribute "Items": comma separated values); its value is the selected item's value.</summary>
    public class ComboBox : WizardControl<ComboBoxModel, IWizardControlUI>, ISyncInitiator
    {
        public ComboBox(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        public event EventHandler SyncNeeded;

        public override object GetPropertyValue(string propertyName)
        {
            return string.IsNullOrEmpty(this.Model.SelectedItemValue) ? null : this.Model.SelectedItemValue;
        }

        /// <summary>Keeps a selection that is still offered; otherwise selects the preselected value, or the first item.</summary>
        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            if (!this.TrySetSelectedModelValue(this.Model.SelectedItemValue) && !this.TrySetSelectedModelValue(this.GetPreselectedValue(allPropertyValues)) && this.Model.Items.Count > 0)
            {
                this.TrySetSelectedModelValue(this.Model.Items[0].Value);
            }
        }

        public override void SetUserValue(object value)
        {
            if (!this.TrySetSelectedModelValue(value == null ? null : value.ToString()))
            {
                throw new ArgumentException(string.Format("'{0}' is not offered by {1}; the choices are: {2}.", value, this.FieldInfo.Name, string.Join(", ", this.Model.Items.Select(i => i.Value))));
            }
        }

        protected override IWizardControlModel CreateModel()
        {
            return new ComboBoxModel();
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            string items = SafeGetAttributeValue(this.FieldInfo.Editor.CustomAttributes, "Items", string.Empty);
            this.SetModelItems(items.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).ToList());
            this.TrySetSelectedModelValue(this.GetPreselectedValue(allPropertyValues));
        }

        protected bool TrySetSelectedModelValue(string value)
        {
            var item = this.Model.Items.FirstOrDefault(i => i != null && string.Equals(i.Value, value, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                this.SetValidState(!string.IsNullOrEmpty(this.Model.SelectedItemValue));
                return false;
            }

            this.Model.SelectedItemValue = item.Value;
            this.Model.SelectedItemText = item.Text;
            this.SetValidState(true);
            return true;
        }

        protected void SetModelItems(IList<string> items)
        {
            this.SetListModelItems(items.Select(i => new ListModelItem { Text = i, Value = i }).ToList());
        }

        /// <summary>Replaces the items; a selection that is no longer offered is cleared.</summary>
        protected void SetListModelItems(List<ListModelItem> items)
        {
            this.Model.Items = items;
            if (!items.Any(i => i != null && i.Value == this.Model.SelectedItemValue))
            {
                this.Model.SelectedItemValue = string.Empty;
                this.Model.SelectedItemText = string.Empty;
            }

            this.SetValidState(!string.IsNullOrEmpty(this.Model.SelectedItemValue));
        }

        protected void RefreshUI()
        {
        }

        protected void RaiseSyncNeeded()
        {
            var handler = this.SyncNeeded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>An option preselected from the field's "default" value; a disabled check box is off.</summary>
    public class CheckBox : WizardControl<CheckBoxModel, IWizardControlUI>
    {
        public CheckBox(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        /// <summary>The text shown while the option is disabled.</summary>
        public string Warning
        {
            get { return this.Model.IsEnabled ? null : this.DisabledWarning; }
        }

        protected virtual string DisabledWarning
        {
            get { return null; }
        }

        public override object GetPropertyValue(string propertyName)
        {
            return this.Model.IsChecked;
        }

        public override void ReInit(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            this.Model.IsEnabled = this.GetEnabledState(allPropertyValues, context);
            this.Model.IsChecked &= this.Model.IsEnabled;
        }

        public override void SetUserValue(object value)
        {
            bool isChecked = Convert.ToBoolean(value);
            if (isChecked && !this.Model.IsEnabled)
            {
                throw new InvalidOperationException(this.FieldInfo.Name + " is disabled: " + this.DisabledWarning);
            }

            this.Model.IsChecked = isChecked;
        }

        protected override IWizardControlModel CreateModel()
        {
            return new CheckBoxModel();
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            bool preselected;
            this.Model.IsEnabled = this.GetEnabledState(allPropertyValues, context);
            this.Model.IsChecked = this.Model.IsEnabled && bool.TryParse(this.GetPreselectedValue(allPropertyValues), out preselected) && preselected;
        }

        protected virtual bool GetEnabledState(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            return true;
        }
    }

    /// <summary>
    /// Lists the installed distributions the product's searcher and filter leave; its list (the view) selects the preselected one,
    /// else the newest, whenever it is shown with nothing selected.
    /// </summary>
    public abstract class DistributionChooser : WizardControl<DistributionChooserModel, IWizardControlUI>, ISyncInitiator
    {
        private DistributionSearcher distributionSearcher;
        private CompositeFilter distributionFilter;
        private string preselected;

        protected DistributionChooser(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        public event EventHandler SyncNeeded;

        protected DistributionSearcher DistributionSearcher
        {
            get { return this.distributionSearcher ?? (this.distributionSearcher = this.CreateDistributionSearcher()); }
        }

        protected CompositeFilter DistributionFilter
        {
            get { return this.distributionFilter ?? (this.distributionFilter = this.CreateDistributionFilter()); }
        }

        public override object GetPropertyValue(string propertyName)
        {
            return this.Model.SelectedLoadInformation;
        }

        /// <summary>Takes a version (its leading parts are enough, e.g. "2015.1") or a main assembly path.</summary>
        public override void SetUserValue(object value)
        {
            string choice = PathHelper.Normalize(Convert.ToString(value));
            var token = this.Model.Distributions.FirstOrDefault(d => d.Version.ToString().StartsWith(choice) || this.GetLoadInformation(d) == choice);
            if (token == null)
            {
                throw new ArgumentException(string.Format("No distribution '{0}' is offered; the choices are: {1}.", value, string.Join(", ", this.Model.Distributions.Select(d => d.Version))));
            }

            this.Select(token);
        }

        protected override IWizardControlModel CreateModel()
        {
            return new DistributionChooserModel();
        }

        /// <summary>The target framework is the project's, or the wizard's for a project not yet created.</summary>
        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            this.Model.TargetFramework = context.Project != null ? context.Project.TargetFramework : context.GetTargetFramework();
            this.Model.Distributions = this.DistributionFilter.GetFilteredDistributions(this.DistributionSearcher.GetDistributions());
            this.preselected = PathHelper.Normalize(this.GetPreselectedValue(allPropertyValues));
        }

        protected override void InitUI()
        {
            if (string.IsNullOrEmpty(this.Model.SelectedLoadInformation))
            {
                var distributions = this.Model.Distributions;
                this.Select(distributions.FirstOrDefault(d => this.GetLoadInformation(d) == this.preselected) ?? distributions.FirstOrDefault());
            }
        }

        /// <summary>Hands the chooser's values on to the wizard (the controls that depend on them).</summary>
        protected void RaiseSyncNeeded()
        {
            var handler = this.SyncNeeded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>The next use of DistributionFilter creates it again (from the model's current values).</summary>
        protected void ResetDistributionFilter()
        {
            this.distributionFilter = null;
        }

        protected abstract DistributionSearcher CreateDistributionSearcher();

        protected abstract CompositeFilter CreateDistributionFilter();

        /// <summary>The filter for the update notice a chooser shows next to the list.</summary>
        protected abstract CompositeFilter CreateUpdateCheckerDistributionFilter();

        protected abstract string GetMainAssemblyFileName();

        private string GetLoadInformation(DistributionToken token)
        {
            return Path.Combine(token.FolderPath, this.GetMainAssemblyFileName());
        }

        private void Select(DistributionToken token)
        {
            this.Model.SelectedLoadInformation = token == null ? null : this.GetLoadInformation(token);
            this.SetValidState(token != null);
        }
    }

    /// <summary>Lists the solution's projects that use the product; all are selected at first. Its value is the selected list.</summary>
    public abstract class ProjectLister : WizardControl<ProjectListerModel, IWizardControlUI>
    {
        protected ProjectLister(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        public const string TargetFrameworkKey = "TargetFramework";

        /// <summary>When set, the page is valid only with a project selected.</summary>
        protected bool CausePageValidation { get; set; }

        public override object GetPropertyValue(string propertyName)
        {
            return this.Model.SelectedProjects;
        }

        /// <summary>Takes the names of the projects to select.</summary>
        public override void SetUserValue(object value)
        {
            var names = ((IEnumerable<string>)value).ToList();
            this.Model.SelectedProjects = this.Model.Projects.Where(p => names.Contains(p.ProjectName)).ToList();
            this.UpdateValidState();
        }

        protected override IWizardControlModel CreateModel()
        {
            return new ProjectListerModel();
        }

        protected override void InitModel(IPropertyDataDictionary allPropertyValues, WizardContext context)
        {
            this.Model.Projects = this.GetProjectsList(allPropertyValues, context);
            this.Model.SelectedProjects = this.Model.Projects.ToList();
            this.UpdateValidState();
        }

        protected abstract ProjectSearcher CreateProjectSearcher(Solution solution);

        /// <summary>The product's projects; with a "TargetFramework" argument (a version), only those of that target framework.</summary>
        protected virtual List<IProjectWrapUIComponents> GetProjectsList(IPropertyDataDictionary arguments, WizardContext context)
        {
            var projects = this.CreateProjectSearcher(context.DTE.Solution).GetTelerikEnabledProjects();
            PropertyData targetFramework;
            if (arguments.TryGetValue(TargetFrameworkKey, out targetFramework) && targetFramework.Value is Version)
            {
                projects = projects.Where(p => p.TargetFramework == (Version)targetFramework.Value).ToList();
            }

            return projects;
        }

        private void UpdateValidState()
        {
            this.SetValidState(!this.CausePageValidation || this.Model.SelectedProjects.Count > 0);
        }
    }
}

namespace Telerik.VSX.ProjectListing
{
    /// <summary>Finds the solution's supported projects that reference the product's main assembly.</summary>
    public abstract class ProjectSearcher
    {
        private readonly Solution solution;

        protected ProjectSearcher(Solution solution)
        {
            this.solution = solution;
        }

        public List<IProjectWrapUIComponents> GetTelerikEnabledProjects()
        {
            var result = new List<IProjectWrapUIComponents>();
            foreach (Project project in this.solution.Projects)
            {
                var wrap = this.GetProjectWrap(project);
                if (wrap.IsSupportedProject && this.GetMainAssemblyReference(wrap) != null)
                {
                    result.Add(wrap);
                }
            }

            return result;
        }

        protected abstract IProjectWrapUIComponents GetProjectWrap(Project project);

        protected abstract ProjectAssemblyReferenceBase GetMainAssemblyReference(IProjectWrapUIComponents projectWrap);
    }
}
