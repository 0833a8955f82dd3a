// Stand-in for what Visual Studio does with an item template (.vstemplate of type Item): ProjectItems.AddFromTemplate unfolds it
// into the folder of those items (the replacements, the template's wizards in Visual Studio's order, the files written and added to
// the project), and the Add New Item dialog (Project.AddNewItem), whose user (the new item's name) is played by the caller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TemplateWizard;

namespace VisualStudioHost
{
    public partial class VisualStudio
    {
        private HostAddNewItemDialog addNewItemDialog;

        /// <summary>
        /// Where the installed item templates are (.vstemplate files at any depth; the folder holding a template's folder is its category).
        /// </summary>
        public List<string> ItemTemplateFolders { get; } = new List<string>();

        /// <summary>
        /// The Add New Item dialog: what its user enters (the item's name) is set here by the caller.
        /// </summary>
        public HostAddNewItemDialog AddNewItemDialog => this.addNewItemDialog ?? (this.addNewItemDialog = new HostAddNewItemDialog(this));
    }

    public partial class HostProjectItems
    {
        /// <summary>
        /// Adds the item template's files to this folder, as Visual Studio does: the replacements are the standard ones ($rootname$ is
        /// Name; $fileinputname$, $itemname$, $safeitemname$, $safeitemrootname$ are Name without its extension; $rootnamespace$ is the
        /// project's DefaultNamespace and the folder), the template's custom parameters, then the "$name$=value" pairs appended to the
        /// file name after "||". The wizards get RunStarted (the template's path as the first custom parameter), ShouldAddProjectItem
        /// (the file's path in the template) and ProjectItemFinishedGenerating per file, RunFinished. A WizardCancelledException leaves
        /// nothing behind and reaches the caller. Returns the first item added, or null.
        /// </summary>
        public EnvDTE.ProjectItem AddFromTemplate(string FileName, string Name)
        {
            string[] parts = FileName.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            var template = new VsTemplate(parts[0]);
            string folderPath = this.project.ToFullPath(this.folder);
            var replacements = template.Replacements(folderPath, this.project.Name, ((VisualStudio)this.project.DTE).TargetFrameworkVersion);
            string input = Path.GetFileNameWithoutExtension(Name);
            replacements["$rootname$"] = Name;
            replacements["$fileinputname$"] = replacements["$itemname$"] = input;
            replacements["$safeitemname$"] = replacements["$safeitemrootname$"] = Regex.Replace(input, @"[^\p{L}\p{Nd}_]", "_");
            replacements["$rootnamespace$"] = string.Join(".", new[] { this.DefaultNamespace() }.Concat(this.folder.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)));
            VsTemplate.AddAppendedPairs(parts.Skip(1), replacements);

            var wizards = template.CreateWizards();
            var written = new List<string>();
            var added = new List<EnvDTE.ProjectItem>();
            try
            {
                wizards.ForEach(x => x.RunStarted(this.project.DTE, replacements, WizardRunKind.AsNewItem, new object[] { template.FullName }));
                var items = new List<(string Source, string Target, bool Replace)>();
                template.AddItems(template.Content, string.Empty, string.Empty, replacements, items);
                foreach (var item in items.Where(x => wizards.All(w => w.ShouldAddProjectItem(x.Source))))
                {
                    string relative = this.folder.Length == 0 ? item.Target : this.folder + "\\" + item.Target;
                    template.Write(item.Source, this.project.ToFullPath(relative), item.Replace ? replacements : null, written);
                    this.project.AddItem(relative);
                    var projectItem = new HostProjectItem(this.project, relative, false);
                    added.Add(projectItem);
                    wizards.ForEach(x => x.ProjectItemFinishedGenerating(projectItem));
                }

                wizards.ForEach(x => x.RunFinished());
            }
            catch (WizardCancelledException)
            {
                written.ForEach(File.Delete);
                added.ForEach(x => this.project.RemoveItems(this.project.ToRelative(x.get_FileNames(1))));
                throw;
            }

            return added.FirstOrDefault();
        }

        private string DefaultNamespace()
        {
            try
            {
                return (string)this.project.Properties.Item("DefaultNamespace").Value;
            }
            catch (ArgumentException)
            {
                return this.project.Name;
            }
        }
    }

    public partial class HostProjectItem
    {
        /// <summary>
        /// The items of this folder, or of the folder holding this file.
        /// </summary>
        internal HostProjectItems FolderItems
        {
            get
            {
                int last = this.relativePath.LastIndexOf('\\');
                return new HostProjectItems(this.project, this.isFolder ? this.relativePath : last < 0 ? string.Empty : this.relativePath.Substring(0, last));
            }
        }
    }

    /// <summary>
    /// Stand-in for Visual Studio's Add New Item dialog. Project.AddNewItem opens it on a category and item template
    /// (/category:"…" /template:"…") for the item selected in Solution Explorer (a folder, a file's folder, or a project's root); its
    /// user is played by ItemName: when set, the item is added from that template there; when not, the user closed the dialog. A
    /// wizard's cancel closes it with nothing added.
    /// </summary>
    public class HostAddNewItemDialog
    {
        private readonly VisualStudio dte;

        public HostAddNewItemDialog(VisualStudio dte)
        {
            this.dte = dte;
        }

        public string ItemName { get; set; }

        /// <summary>
        /// Whether the last run of the dialog was cancelled by a template wizard.
        /// </summary>
        public bool Cancelled { get; private set; }

        internal void Show(string arguments)
        {
            this.Cancelled = false;
            string category = Regex.Match(arguments, "/category:\"([^\"]*)\"").Groups[1].Value;
            string name = Regex.Match(arguments, "/template:\"([^\"]*)\"").Groups[1].Value;
            var selected = ((HostSelectedItems)this.dte.SelectedItems).Items.FirstOrDefault();
            if (this.ItemName == null || selected == null)
            {
                return;
            }

            var template = VsTemplate.Installed(this.dte.ItemTemplateFolders).FirstOrDefault(x => !x.Hidden && x.Name == name && x.Category == category);
            if (template == null)
            {
                throw new FileNotFoundException("The Add New Item dialog lists no template " + name + " under " + category + ".");
            }

            var items = selected.ProjectItem != null ? ((HostProjectItem)selected.ProjectItem).FolderItems : selected.Project.ProjectItems;
            try
            {
                items.AddFromTemplate(template.FullName, this.ItemName);
            }
            catch (WizardCancelledException)
            {
                this.Cancelled = true;
            }
        }
    }
}
