// Stand-in for the extension framework's file unfolding action (Telerik.VSX.TextTemplating.Actions): a scenario's template files
// are written into the project with their $name$ placeholders replaced by the action's values, and added to the project.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.VSX.Internal;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Actions;
using Telerik.WizardFramework;

namespace Telerik.VSX.TextTemplating.Actions
{
    /// <summary>
    /// Unfolds every file of the "TemplateFolder" (the scenario's folder, Scenario.xml aside) into the project folder below
    /// "SelectedFolderRelativePath". In names and contents, $Name$ is replaced by the value Name of the action's data; a
    /// placeholder without a value stays. A file the project already has is kept as it is.
    /// </summary>
    public class UnfoldFilesAction : ActionBase
    {
        public const string TemplateFolderKey = "TemplateFolder";
        public const string SelectedFolderRelativePathKey = "SelectedFolderRelativePath";
        private static readonly Regex Placeholder = new Regex(@"\$(?<name>\w+)\$");

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            var actionData = new PropertyDataDictionary(arguments);
            this.PopulateActionData(actionData, wizardContext);
            string source = PathHelper.Normalize((string)actionData[TemplateFolderKey].Value);
            PropertyData selected;
            string target = Path.Combine(wizardContext.Project.ProjectFolderPath, actionData.TryGetValue(SelectedFolderRelativePathKey, out selected) ? PathHelper.Normalize((string)selected.Value) ?? string.Empty : string.Empty);
            foreach (string file in GetTemplateFiles(source))
            {
                string destination = Path.Combine(target, Replace(file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar), actionData));
                if (File.Exists(destination))
                {
                    wizardContext.LogService.Warning(wizardContext.Project.ProjectName, "Files", destination + " exists; kept.");
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.WriteAllText(destination, Replace(File.ReadAllText(file), actionData));
                wizardContext.Project.DteProject.ProjectItems.AddFromFile(destination);
                wizardContext.LogService.Success(wizardContext.Project.ProjectName, "Files", destination + " added.");
            }
        }

        /// <summary>True when the template folder holds files to unfold.</summary>
        protected bool ShouldExecute(IPropertyDataDictionary arguments)
        {
            PropertyData folder;
            return arguments.TryGetValue(TemplateFolderKey, out folder) && GetTemplateFiles(PathHelper.Normalize(folder.Value as string)).Any();
        }

        protected virtual void PopulateActionData(IPropertyDataDictionary actionData, WizardContext wizardContext)
        {
        }

        private static string[] GetTemplateFiles(string folder)
        {
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? new string[0]
                : Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != Telerik.VSX.WizardEngine.Configuration.ScenarioDef.ScenarioFileName).OrderBy(f => f).ToArray();
        }

        private static string Replace(string text, IPropertyDataDictionary values)
        {
            return Placeholder.Replace(text, m =>
            {
                PropertyData value;
                return values.TryGetValue(m.Groups["name"].Value, out value) && value.Value != null ? value.Value.ToString() : m.Value;
            });
        }
    }
}
