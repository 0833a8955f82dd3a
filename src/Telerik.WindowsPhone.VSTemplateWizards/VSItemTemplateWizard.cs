/*
 * Item-template wizard that fills replacement tokens from the selected project and decides, file
 * by file, whether a template item is added. RunStarted builds the parser, helper, project wrap
 * and file manager. It also stores selectedFolderRelativePath, which ShouldAddProjectItem reads
 * later, so RunStarted must run first. An item is skipped when it is ReadMe.txt under host version
 * "11.0", or when its target path inside the selected folder already exists in the project.
 */
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.ProjectConfiguration;
using Telerik.VSX.VSPackage;
using Telerik.WindowsPhone.VSTemplateWizards.Helpers;

namespace Telerik.WindowsPhone.VSTemplateWizards
{
    internal class VSItemTemplateWizard : WizardBase
    {
        private const string MicrosoftPhoneControlsAssemblyName = "Microsoft.Phone.Controls";

        private DTE dte;
        private VSTemplateParser vsTemplateParser;
        private ProjectItemsHelper projectItemsHelper;
        private IProjectWrap projectWrap;
        private ProjectFileManager projectFileManager;
        private string selectedFolderRelativePath;

        /// <summary>
        /// Sets up what the other members read (the host, the template's parser, the items helper,
        /// the selected project's wrap and its file manager), then fills the replacements. The
        /// template's path is the first custom parameter, as the host passes it.
        /// </summary>
        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, Microsoft.VisualStudio.TemplateWizard.WizardRunKind runKind, object[] customParams)
        {
            this.dte = (DTE)automationObject;
            this.vsTemplateParser = new VSTemplateParser((string)customParams[0]);
            this.projectItemsHelper = new ProjectItemsHelper();
            var serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)this.dte);
            this.projectWrap = Telerik.WindowsPhone.VSX.Helpers.ProjectWrapFactory.Instance.GetForFirstSelectedProject(serviceProvider);
            this.projectFileManager = new ProjectFileManager(this.projectWrap, new Telerik.VSX.WizardEngine.Helpers.LogService(this.dte));
            this.PopulateReplacementsDictionary(replacementsDictionary, this.dte);
        }

        /// <summary>
        /// filePath is matched against the template's ProjectItem text. An item the parser cannot
        /// find returns true and is added without the existence check.
        /// </summary>
        protected override bool ShouldAddProjectItem(string filePath)
        {
            if (this.FilterFile(filePath, this.dte.Version))
            {
                return false;
            }

            var templateFileRelativePath = this.vsTemplateParser.GetTargetFileRelativePath(filePath);
            if (string.IsNullOrEmpty(templateFileRelativePath))
            {
                return true;
            }

            // Example: "Views/" becomes "Views\", and the parser's "\Page.xaml" is trimmed to
            // "Page.xaml", giving "Views\Page.xaml". Without the trim, Path.Combine would treat
            // the rooted second part as the whole path and drop the folder.
            var projectRelativePath = this.selectedFolderRelativePath.Replace('/', Path.DirectorySeparatorChar);
            var newProjectItemPath = Path.Combine(projectRelativePath, templateFileRelativePath.Trim(Path.DirectorySeparatorChar));
            if (this.projectFileManager.ProjectFileExists(newProjectItemPath))
            {
                return false;
            }

            return true;
        }

        private void PopulateReplacementsDictionary(Dictionary<string, string> replacementsDictionary, DTE dte)
        {
            // A null property leaves $assemblyname$ unset, so the template keeps the token text as
            // written.
            var assemblyName = ProjectWrapBase.GetProjectProperty(this.projectWrap.DteProject, "AssemblyName");
            if (assemblyName != null)
            {
                replacementsDictionary["$assemblyname$"] = assemblyName.ToString();
            }

            this.selectedFolderRelativePath = this.projectItemsHelper.GetSelectedFolderRelativePath(dte, this.projectWrap);
            replacementsDictionary["$selectedfolderrelativepath$"] = this.selectedFolderRelativePath;

            var defaultNamespace = ProjectWrapBase.GetProjectProperty(this.projectWrap.DteProject, "DefaultNamespace");
            if (defaultNamespace != null)
            {
                var selectedFolderNamespace = this.GetSelectedFolderNamespace(this.selectedFolderRelativePath, defaultNamespace.ToString());
                replacementsDictionary["$selectedfoldernamespace$"] = selectedFolderNamespace;
            }

            // The Boolean result is ignored: on failure the out value is an empty string, so the
            // token is always set. The cast requires the project's Object to be a VSLangProj
            // VSProject.
            string microsoftPhoneControlsAssemblyVersion;
            this.projectItemsHelper.TryGetProjectReferenceVersion(MicrosoftPhoneControlsAssemblyName, ((VSLangProj.VSProject)this.projectWrap.DteProject.Object), out microsoftPhoneControlsAssemblyVersion);
            replacementsDictionary["$microsoftphonecontrolsversion$"] = microsoftPhoneControlsAssemblyVersion;
        }

        /// <summary>
        /// Example: "Views/Sub/" with "App" gives "Views.Sub." trimmed to "Views.Sub", so the
        /// result is "App.Views.Sub". An empty path gives just "App".
        /// </summary>
        private string GetSelectedFolderNamespace(string selectedFolderRelativePath, string defaultNamespace)
        {
            if (string.IsNullOrEmpty(selectedFolderRelativePath))
            {
                return defaultNamespace;
            }

            var selectedFolderNamespace = selectedFolderRelativePath.Replace('/', '.').Trim('.');
            return defaultNamespace + '.' + selectedFolderNamespace;
        }

        private bool FilterFile(string projectItemInnerText, string dteVersion)
        {
            // The match is a substring test, so any inner text containing ReadMe.txt is filtered
            // under that version.
            if (dteVersion == "11.0" && projectItemInnerText.Contains("ReadMe.txt"))
            {
                return true;
            }

            return false;
        }
    }
}
