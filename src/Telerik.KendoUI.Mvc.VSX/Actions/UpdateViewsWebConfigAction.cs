/*
 * Merges a template-generated web.config into the project's Views folder through a Kendo-specific
 * merger manager, and never creates that file when it is missing. Init reads the target MVC
 * version from the wizard context, runs the base initialization, and then stores the project name
 * in the action data under ProjectName. The template is located through the TemplateFolder entry
 * of the action data.
 */
using Telerik.KendoUI.Mvc.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.TextTemplating.Configuration;
using Telerik.VSX.Web.Actions;
using Telerik.VSX.Web.Helpers;
using Telerik.VSX.Web.WebConfigMerger;
using Telerik.VSX.WizardEngine;
using Telerik.WizardFramework;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    internal class UpdateViewsWebConfigAction : UpdateWebConfigActionBase
    {
        private const string ProjectNameProperty = "ProjectName";
        private TargetMvcVersion targetMvcVersion;

        protected override bool CreateWebConfigFileIfNotExists
        {
            get { return false; }
        }

        protected override MergerManager CreateMergerManager()
        {
            return new KendoUIMvcViewsConfigMergerManager();
        }

        protected override void Init(IProjectWrap project, WizardContext wizardContext, IPropertyDataDictionary actionData)
        {
            // The cast requires the wizard context to be a KendoUIMvcWizardContext; any other
            // context throws InvalidCastException here, before base Init runs.
            targetMvcVersion = ((KendoUIMvcWizardContext) wizardContext).GetTargetMvcVersion();
            base.Init(project, wizardContext, actionData);
            AddProjectNameToActionData(wizardContext, actionData);
        }

        protected override FileInfo GetWebConfigTemplateFileInfo(IPropertyDataDictionary actionData)
        {
            // The TemplateFolder value must be a string; the template's source path is then
            // resolved against that folder.
            string templateFolder = (string) actionData["TemplateFolder"].Value;
            var webConfigFileInfo = new FileInfo();
            webConfigFileInfo.TargetPath = @"Views\web.config";
            webConfigFileInfo.SourcePath = "views.web.config.t4";
            webConfigFileInfo.SetBaseFolder(templateFolder);
            return webConfigFileInfo;
        }

        private void AddProjectNameToActionData(WizardContext wizardContext, IPropertyDataDictionary actionData)
        {
            string projectName = wizardContext.Project.ProjectName;
            actionData[ProjectNameProperty] = PropertyData.Create(projectName);
        }
    }
}
