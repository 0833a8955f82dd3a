// Stand-in for the extension framework's item scenario management (Telerik.VSX.WizardEngine.ScenarioManagement): the control
// scenarios folder holds one folder per scenario (<folder>\<scenario path>\<scenario name>\Scenario.xml and its template files);
// a scenario's pages collect the data and its actions add the files. Headless, the user's pick of the previewed folder's scenarios is
// played by WizardForm.UserChoices; without one the scenario the item names is the one picked.
using System.IO;
using Telerik.VSX.Internal;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.WizardEngine.Configuration;
using Telerik.VSX.WizardEngine.UI;
using Telerik.VSX.WizardFramework;
using Telerik.WizardFramework;
using Telerik.WizardFramework.ScenarioDriven;
using Telerik.WizardFramework.UI;

namespace Telerik.VSX.WizardEngine.ScenarioManagement
{
    public interface IScenarioFolder
    {
        string FolderPath { get; }
    }

    public class FileBasedScenarioFolder : IScenarioFolder
    {
        public FileBasedScenarioFolder(string folderPath)
        {
            this.FolderPath = folderPath;
        }

        public string FolderPath { get; private set; }
    }

    public class ScenarioFolderNavigator
    {
        private readonly IScenarioFolder folder;

        public ScenarioFolderNavigator(IScenarioFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>The scenario in &lt;folder&gt;\&lt;scenarioPath&gt;\&lt;scenarioName&gt;.</summary>
        public IScenarioDef GetScenario(string scenarioPath, string scenarioName)
        {
            return ScenarioDef.Load(Path.Combine(this.folder.FolderPath, PathHelper.Normalize(scenarioPath ?? string.Empty), scenarioName));
        }
    }

    public interface IScenarioWizardDataCollectorBase
    {
        /// <summary>The wizard run of the scenario: its pages and actions, over the given data.</summary>
        ProjectConfigurationType GetConfigurationType(SelectedScenario scenario, IPropertyDataDictionary predefinedData);
    }

    /// <summary>
    /// The wizard that previews the scenarios of a folder; the user's pick is the selected scenario. Headless, the user picks by the
    /// scenario's name in WizardForm.UserChoices["SelectedScenario"]; without a pick the scenario the item names stays selected.
    /// </summary>
    public class PreviewScenarioWizardDataCollector : IScenarioWizardDataCollectorBase
    {
        public const string SelectedScenarioKey = "SelectedScenario";
        private readonly WizardContextUIComponentsBase context;
        private readonly IScenarioFolder folder;
        private readonly IWizardUI wizard;

        private PreviewScenarioWizardDataCollector(WizardContextUIComponentsBase context, IScenarioFolder folder, IWizardUI wizard)
        {
            this.context = context;
            this.folder = folder;
            this.wizard = wizard;
        }

        public static IScenarioWizardDataCollectorBase Create(WizardContextUIComponentsBase context, string scenariosFolderPath, IWizardUI wizard)
        {
            return new PreviewScenarioWizardDataCollector(context, new FileBasedScenarioFolder(scenariosFolderPath), wizard);
        }

        public ProjectConfigurationType GetConfigurationType(SelectedScenario scenario, IPropertyDataDictionary predefinedData)
        {
            object pick;
            string name = WizardForm.UserChoices.TryGetValue(SelectedScenarioKey, out pick) ? (string)pick : scenario.ScenarioName;
            return ScenarioDefinitionExecutor.CreateConfigurationType(
                new ScenarioFolderNavigator(this.folder).GetScenario(scenario.ScenarioPath, name), this.context, this.wizard, predefinedData);
        }
    }

    /// <summary>Runs a scenario: its pages collect the data (over the predefined data and the scenario's folder as TemplateFolder), then its actions run.</summary>
    public class ScenarioDefinitionExecutor
    {
        public const string TemplateFolderKey = "TemplateFolder";
        private readonly ProjectConfigurationType configurationType;

        public ScenarioDefinitionExecutor(IScenarioDef scenario, WizardContext context, IWizardUI wizard, IPropertyDataDictionary predefinedData)
        {
            this.configurationType = CreateConfigurationType(scenario, context, wizard, predefinedData);
        }

        public bool ExecuteScenario()
        {
            return new ProjectConfigurator(this.configurationType).Run();
        }

        internal static ProjectConfigurationType CreateConfigurationType(IScenarioDef scenario, WizardContext context, IWizardUI wizard, IPropertyDataDictionary predefinedData)
        {
            var data = new PropertyDataDictionary(predefinedData ?? new PropertyDataDictionary());
            data[TemplateFolderKey] = PropertyData.Create(scenario.BaseFolderPath);
            return new ProjectConfigurationType { Scenario = scenario, WizardForm = wizard as WizardForm, PreWizardData = data, WizardContext = context };
        }
    }

    /// <summary>Starts an item scenario with the newest fitting distribution preselected.</summary>
    public abstract class ScenarioManager
    {
        public const string MainAssemblyLoadInformationKey = "MainAssemblyLoadInformation";

        protected ScenarioManager(WizardContextUIComponentsBase wizardContext)
        {
            this.WizardContext = wizardContext;
        }

        protected WizardContextUIComponentsBase WizardContext { get; private set; }

        /// <summary>Collects the scenario's data through the preview wizard and runs its actions; false when the wizard is cancelled.</summary>
        protected bool Start(PropertyDataDictionary predefinedData, SelectedScenario scenario)
        {
            if (!predefinedData.ContainsKey(MainAssemblyLoadInformationKey))
            {
                predefinedData[MainAssemblyLoadInformationKey] = PropertyData.Create(this.GetLatestDistributionMainAssemblyLoadInfo());
            }

            var configurationType = this.CreateControlTemplateWizardDataCollector().GetConfigurationType(scenario, predefinedData);
            return new ProjectConfigurator(configurationType).Run();
        }

        protected abstract IScenarioWizardDataCollectorBase CreateControlTemplateWizardDataCollector();

        protected abstract string GetLatestDistributionMainAssemblyLoadInfo();
    }
}

namespace Telerik.WizardFramework.ScenarioDriven
{
    public class SelectedScenario
    {
        public SelectedScenario(string scenarioPath, string scenarioName)
        {
            this.ScenarioPath = scenarioPath;
            this.ScenarioName = scenarioName;
        }

        public string ScenarioPath { get; private set; }

        public string ScenarioName { get; private set; }
    }
}
