// Stand-in for the extension framework's file unfolding action (Telerik.VSX.TextTemplating.Actions): a scenario's files are the item
// templates of its folder, unfolded by the host into the project's selected folder with the action's values as replacements.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Actions;
using Telerik.WizardFramework;

namespace Telerik.VSX.TextTemplating.Actions
{
    /// <summary>
    /// Adds each item template (.vstemplate) of the "TemplateFolder" (the scenario's folder) to the project folder
    /// "SelectedFolderRelativePath" through the host (ProjectItems.AddFromTemplate, as Visual Studio adds an item), named "ItemName"
    /// when given, else the template's default name. Each value of the action's data that is text, a number, a flag or a version is
    /// appended as a "$Name$=value" replacement; the template's own wizard decides which files are added.
    /// </summary>
    public class UnfoldFilesAction : ActionBase
    {
        public const string TemplateFolderKey = "TemplateFolder";
        public const string SelectedFolderRelativePathKey = "SelectedFolderRelativePath";
        public const string ItemNameKey = "ItemName";

        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments)
        {
            var actionData = new PropertyDataDictionary(arguments);
            this.PopulateActionData(actionData, wizardContext);
            PropertyData value;
            string folder = actionData.TryGetValue(SelectedFolderRelativePathKey, out value) ? (string)value.Value : string.Empty;
            var target = string.IsNullOrEmpty(folder) ? wizardContext.Project.DteProject.ProjectItems
                : new ProjectFileLocator(wizardContext.Project).GetProjectItemForPath(folder).ProjectItems;
            string replacements = string.Concat(actionData.Where(x => IsReplacement(x.Value.Value)).Select(x => "||$" + x.Key + "$=" + x.Value.Value));
            foreach (string template in GetTemplates((string)actionData[TemplateFolderKey].Value))
            {
                string name = actionData.TryGetValue(ItemNameKey, out value) && !string.IsNullOrEmpty(value.Value as string) ? (string)value.Value : DefaultName(template);
                target.AddFromTemplate(template + replacements, name);
                wizardContext.LogService.Success(wizardContext.Project.ProjectName, "Files", Path.GetFileName(template) + " unfolded into " + (folder ?? string.Empty));
            }
        }

        /// <summary>True when the template folder holds item templates to unfold.</summary>
        protected bool ShouldExecute(IPropertyDataDictionary arguments)
        {
            PropertyData folder;
            return arguments.TryGetValue(TemplateFolderKey, out folder) && GetTemplates(folder.Value as string).Any();
        }

        protected virtual void PopulateActionData(IPropertyDataDictionary actionData, WizardContext wizardContext)
        {
        }

        private static string[] GetTemplates(string folder)
        {
            folder = PathHelper.Normalize(folder);
            return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? new string[0] : Directory.GetFiles(folder, "*.vstemplate").OrderBy(f => f).ToArray();
        }

        private static bool IsReplacement(object value)
        {
            return value != null && (value is string || value is bool || value is int || value is Version) && value.ToString().IndexOf('|') < 0;
        }

        private static string DefaultName(string template)
        {
            XNamespace ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
            return (string)XDocument.Load(template).Root.Element(ns + "TemplateData").Element(ns + "DefaultName");
        }
    }
}
