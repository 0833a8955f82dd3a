// Stand-in for the extension framework's project configuration (Telerik.VSX.ProjectConfiguration): the headless wizard
// that walks a scenario's pages (the controls' values) and then runs its actions.
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Actions;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.Controls;
using Telerik.VSX.WizardEngine.Helpers;
using Telerik.VSX.WizardEngine.UI;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;

namespace Telerik.VSX.ProjectConfiguration
{
    public class ProjectConfigurationType
    {
        public IScenarioDef Scenario { get; set; }

        public WizardForm WizardForm { get; set; }

        public IPropertyDataDictionary PreWizardData { get; set; }

        public WizardContext WizardContext { get; set; }
    }

    public abstract class ProjectConfigurationTypeSelectorBase
    {
        protected IScenarioDef GetScenario(string scenarioFolder)
        {
            return ScenarioDef.Load(scenarioFolder);
        }
    }

    /// <summary>Runs one wizard: the pages' controls give the values, which the actions then get as their arguments.</summary>
    public class ProjectConfigurator
    {
        private readonly ProjectConfigurationType configurationType;

        public ProjectConfigurator(ProjectConfigurationType configurationType)
        {
            this.configurationType = configurationType;
        }

        /// <summary>The pre-wizard data with the values of the controls of the shown pages.</summary>
        public IPropertyDataDictionary PropertyValues { get; private set; }

        /// <summary>Why the wizard could not finish, when a shown control stayed invalid.</summary>
        public string CancelReason { get; private set; }

        /// <summary>
        /// Creates every control from the pre-wizard data (as the wizard does on start), then shows each page whose conditions hold
        /// in order: its controls are re-initialised with the values so far, take the user's choice and hand on their values.
        /// False when a shown control is left invalid, so the wizard cannot finish, or when the user cancels on a shown page.
        /// </summary>
        public bool CollectData()
        {
            var values = new PropertyDataDictionary(this.configurationType.PreWizardData ?? new PropertyDataDictionary());
            var context = this.configurationType.WizardContext;
            var controls = new Dictionary<FieldInfo, WizardControlBase>();
            var shown = new List<FieldInfo>();
            foreach (var page in this.configurationType.Scenario.Pages)
            {
                foreach (var field in page.Fields)
                {
                    var control = (WizardControlBase)Activator.CreateInstance(TypeResolver.Instance.Resolve(field.Editor.TypeName), field);
                    control.Init(field.GetArguments(values), context);
                    var syncInitiator = control as ISyncInitiator;
                    if (syncInitiator != null)
                    {
                        syncInitiator.SyncNeeded += (sender, e) => HandOnValues(field, control, values);
                    }

                    controls[field] = control;
                }
            }

            foreach (var page in this.configurationType.Scenario.Pages)
            {
                if (!page.IsMet(values))
                {
                    continue;
                }

                if (page.Name == WizardForm.CancelOnPage)
                {
                    this.CancelReason = string.Format("The user cancelled the wizard on the page {0}.", page.Name);
                    return false;
                }

                foreach (var field in page.Fields)
                {
                    if (!field.IsMet(values))
                    {
                        continue;
                    }

                    var control = controls[field];
                    control.ReInit(field.GetArguments(values), context);
                    object choice;
                    if (WizardForm.UserChoices.TryGetValue(field.Name, out choice))
                    {
                        control.SetUserValue(choice);
                    }

                    if (!control.IsValid)
                    {
                        this.CancelReason = string.Format("The field {0} of the page {1} is not valid.", field.Name, page.Name);
                        return false;
                    }

                    HandOnValues(field, control, values);

                    // A control shown before that takes a value this one gives (an Arg from it) is re-initialised with it, as the
                    // wizard re-initialises a control when a value it reads changes.
                    foreach (var earlier in shown.Where(f => f.Arguments.Any(a => a.From != null && field.Provides.Contains(a.From))))
                    {
                        controls[earlier].ReInit(earlier.GetArguments(values), context);
                        HandOnValues(earlier, controls[earlier], values);
                    }

                    shown.Add(field);
                }
            }

            this.PropertyValues = values;
            return true;
        }

        /// <summary>Collects the data, then runs the actions.</summary>
        public bool Run()
        {
            var context = this.configurationType.WizardContext;
            if (!this.CollectData())
            {
                context.LogService.Warning(context.Project == null ? null : context.Project.ProjectName, this.configurationType.WizardForm.Title, this.CancelReason);
                return false;
            }

            this.RunActions();
            return true;
        }

        /// <summary>
        /// Runs each action whose conditions hold with the collected values, on the given project when the wizard started before it
        /// existed (the new-project templates); a failing action is logged and the next runs.
        /// </summary>
        public void RunActions(IProjectWrap project = null)
        {
            var context = this.configurationType.WizardContext;
            if (project != null)
            {
                context.Project = project;
            }

            foreach (var action in this.configurationType.Scenario.Actions)
            {
                if (!action.IsMet(this.PropertyValues))
                {
                    continue;
                }

                var instance = (ActionBase)Activator.CreateInstance(TypeResolver.Instance.Resolve(action.TypeName));
                try
                {
                    instance.Execute(context, action.GetArguments(this.PropertyValues));
                }
                catch (Exception ex)
                {
                    context.LogService.Error(context.Project == null ? null : context.Project.ProjectName, action.TypeName, ex.ToString());
                }
            }
        }

        private static void HandOnValues(FieldInfo field, WizardControlBase control, IPropertyDataDictionary values)
        {
            foreach (string name in field.Provides)
            {
                object value = control.GetPropertyValue(name);
                if (value != null)
                {
                    values[name] = PropertyData.Create(value);
                }
            }
        }
    }

    /// <summary>Starts the wizards of a product's menu commands.</summary>
    public abstract class StreamlinedProjectConfiguration
    {
        /// <summary>Prepares the run, checks the prerequisites (a failed check ends the launch), then runs the wizard.</summary>
        protected bool LaunchWizard(ProjectConfigurationType options, Action<ProjectConfigurationType> prepareWizard, Func<bool> checkPrerequisites = null)
        {
            if (prepareWizard != null)
            {
                prepareWizard(options);
            }

            if (checkPrerequisites != null && !checkPrerequisites())
            {
                return false;
            }

            return new ProjectConfigurator(options).Run();
        }

        protected bool CheckConfigurationWizardPrerequisites(IAdvancedWizardContext context)
        {
            if (!this.CheckConfigurationWizardSupported(context))
            {
                Telerik.VSX.Helpers.MessageDialog.Show("The distribution the project references is not installed. Run the Upgrade wizard to use an installed one.");
                return false;
            }

            return true;
        }

        protected abstract bool CheckConfigurationWizardSupported(IAdvancedWizardContext context);

        /// <summary>The product's wrap of the first project selected in the host, or null; the command state asks it.</summary>
        public abstract IProjectWrap GetSelectedProjectWrap();
    }

    /// <summary>A wizard whose data is collected before the project exists (the new-project templates).</summary>
    public abstract class DiscontinuousProjectConfiguration
    {
        private ProjectConfigurator configurator;

        public bool TryCollectData()
        {
            this.configurator = this.GetProjectConfigurator();
            return this.configurator.CollectData();
        }

        public PropertyData GetPropertyData(string propertyName)
        {
            return this.configurator.PropertyValues[propertyName];
        }

        /// <summary>Applies the collected data to the project the template generated: the scenario's actions run on it.</summary>
        public void ConfigureProject(Project project)
        {
            this.configurator.RunActions(this.GetProjectWrap(project));
        }

        protected abstract IProjectWrap GetProjectWrap(Project project);

        protected abstract ProjectConfigurator GetProjectConfigurator();
    }
}
