using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.WizardEngine;
using Telerik.VSX.WizardEngine.Helpers;
using Telerik.WizardFramework;

namespace Telerik.KendoUI.Mvc.VSX.Actions
{
    partial class CopyResourcesAction
    {
        /// <summary>
        /// The file manager writes to its own log, which LogCopyResource sums up into the wizard's log after each step.
        /// </summary>
        public override void Execute(WizardContext wizardContext, IPropertyDataDictionary arguments, IProjectWrap projectWrap)
        {
            this.project = projectWrap;
            this.logService = wizardContext.LogService;
            this.fileManagerLogService = new LogService(projectWrap.DteProject.DTE);
            this.FileManager = new ProjectFileManager(projectWrap, this.fileManagerLogService);

            this.Initialize(arguments);
            this.ModifyResources();
        }
    }
}
