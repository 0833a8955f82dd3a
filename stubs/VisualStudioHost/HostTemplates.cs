// Stand-in for what Visual Studio does with a project template (.vstemplate, the 2005 schema): EnvDTE80.Solution2's
// GetProjectTemplate finds an installed one below the host's template folders, AddFromTemplate builds the replacements, runs the
// template's wizards in Visual Studio's order, writes the files with the replacements and opens the project; and the New Project
// dialog, whose user (the name and location of the project) is played by the caller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.VisualStudio.TemplateWizard;

namespace VisualStudioHost
{
    public partial class HostSolution
    {
        /// <summary>
        /// The full path of the installed project template of that language (its ProjectType, e.g. CSharp), found by its file name
        /// (as Visual Studio takes a template's .zip name: X.zip, X.vstemplate or X all name X.vstemplate) or by its displayed name.
        /// </summary>
        public string GetProjectTemplate(string TemplateName, string Language)
        {
            string name = Regex.Replace(TemplateName, @"\.(zip|vstemplate)$", string.Empty, RegexOptions.IgnoreCase);
            var template = VsTemplate.Installed(this.dte.ProjectTemplateFolders).FirstOrDefault(x =>
                string.Equals(x.ProjectType, Language, StringComparison.OrdinalIgnoreCase)
                && (string.Equals(Path.GetFileNameWithoutExtension(x.FullName), name, StringComparison.OrdinalIgnoreCase) || x.Name == TemplateName));
            if (template == null)
            {
                throw new FileNotFoundException("No " + Language + " project template " + TemplateName + " is installed.");
            }

            return template.FullName;
        }

        /// <summary>
        /// Creates the template's project named ProjectName in Destination and opens it, as Visual Studio does: the replacements are
        /// the standard ones, the template's custom parameters, then the "$name$=value" pairs appended to the file name after "|"
        /// or "||"; the wizards get RunStarted, ShouldAddProjectItem and ProjectItemFinishedGenerating per file,
        /// ProjectFinishedGenerating, RunFinished. A template without a Project element only runs its wizards. A
        /// WizardCancelledException leaves nothing behind and reaches the caller. The project always joins the open solution
        /// (Exclusive, which would close it first, is not served). Returns null, as Visual Studio does.
        /// </summary>
        public EnvDTE.Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive = false)
        {
            string[] parts = FileName.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var template = new VsTemplate(parts[0]);
            var replacements = template.Replacements(Destination, ProjectName, this.dte.TargetFrameworkVersion);
            VsTemplate.AddAppendedPairs(parts.Skip(1), replacements);

            var wizards = template.CreateWizards();
            bool existed = Directory.Exists(Destination);
            int projectCount = this.ProjectList.Count;
            var written = new List<string>();
            try
            {
                foreach (var wizard in wizards)
                {
                    wizard.RunStarted(this.dte, replacements, WizardRunKind.AsNewProject, new object[] { template.FullName });
                }

                if (template.Project != null)
                {
                    this.Generate(template, Destination, ProjectName, replacements, wizards, written);
                }

                foreach (var wizard in wizards)
                {
                    wizard.RunFinished();
                }
            }
            catch (WizardCancelledException)
            {
                this.ProjectList.RemoveRange(projectCount, this.ProjectList.Count - projectCount);
                written.ForEach(File.Delete);
                if (!existed && Directory.Exists(Destination))
                {
                    Directory.Delete(Destination, true);
                }

                throw;
            }

            return null;
        }

        private void Generate(VsTemplate template, string destination, string projectName, Dictionary<string, string> replacements, List<IWizard> wizards, List<string> written)
        {
            var element = template.Project;
            string source = element.Attribute("File").Value;
            string target = Replace((string)element.Attribute("TargetFileName"), replacements) ?? projectName + Path.GetExtension(source);
            string projectFile = Path.Combine(destination, target);
            template.Write(source, projectFile, VsTemplate.ReplacesParameters(element) ? replacements : null, written);
            var project = this.AddProject(projectFile);

            var items = new List<(string Source, string Target, bool Replace)>();
            template.AddItems(element, string.Empty, string.Empty, replacements, items);
            foreach (var item in items)
            {
                if (!wizards.All(x => x.ShouldAddProjectItem(item.Source)))
                {
                    continue;
                }

                template.Write(item.Source, Path.Combine(destination, item.Target), item.Replace ? replacements : null, written);
                if (project.Items.Any(x => string.Equals(HostProject.PathOf(x), item.Target, StringComparison.OrdinalIgnoreCase)))
                {
                    wizards.ForEach(x => x.ProjectItemFinishedGenerating(new HostProjectItem(project, item.Target, false)));
                }
            }

            wizards.ForEach(x => x.ProjectFinishedGenerating(project));
        }

        internal static string Replace(string text, Dictionary<string, string> replacements)
        {
            return text == null ? null : replacements.Aggregate(text, (current, pair) => current.Replace(pair.Key, pair.Value));
        }
    }

    /// <summary>
    /// A .vstemplate file: its template data, content and wizard extensions.
    /// </summary>
    internal sealed class VsTemplate
    {
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
        private readonly XElement root;

        public VsTemplate(string fullName)
        {
            this.FullName = Path.GetFullPath(fullName.Replace('\\', Path.DirectorySeparatorChar));
            this.root = XDocument.Load(this.FullName).Root;
        }

        public string FullName { get; }

        public string Name => this.Data("Name");

        public string ProjectType => this.Data("ProjectType");

        public bool Hidden => string.Equals(this.Data("Hidden"), "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The name of the folder that holds the template's folder: the category the New Project dialog lists it under.
        /// </summary>
        public string Category => Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(this.FullName)));

        public XElement Content => this.root.Element(Ns + "TemplateContent");

        public XElement Project => this.Content?.Element(Ns + "Project");

        public static IEnumerable<VsTemplate> Installed(IEnumerable<string> folders) =>
            folders.Where(Directory.Exists).SelectMany(x => Directory.GetFiles(x, "*.vstemplate", SearchOption.AllDirectories))
                .OrderBy(x => x, StringComparer.Ordinal).Select(x => new VsTemplate(x));

        public static bool ReplacesParameters(XElement element) => string.Equals((string)element.Attribute("ReplaceParameters"), "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The standard replacements Visual Studio makes, then the template's custom parameters.
        /// </summary>
        public Dictionary<string, string> Replacements(string destination, string projectName, string targetFrameworkVersion)
        {
            var replacements = new Dictionary<string, string>
            {
                ["$projectname$"] = projectName,
                ["$safeprojectname$"] = SafeName(projectName),
                ["$destinationdirectory$"] = destination,
                ["$targetframeworkversion$"] = targetFrameworkVersion,
                ["$Language$"] = this.ProjectType,
                ["$templatename$"] = this.Name,
            };
            for (int i = 1; i <= 10; i++)
            {
                replacements["$guid" + i + "$"] = Guid.NewGuid().ToString();
            }

            foreach (var parameter in this.Content?.Element(Ns + "CustomParameters")?.Elements(Ns + "CustomParameter") ?? new XElement[0])
            {
                replacements[(string)parameter.Attribute("Name")] = (string)parameter.Attribute("Value");
            }

            return replacements;
        }

        /// <summary>
        /// Adds the "$name$=value" pairs appended to a template's file name (the parts after its path), each split at its first "=".
        /// </summary>
        public static void AddAppendedPairs(IEnumerable<string> pairs, Dictionary<string, string> replacements)
        {
            foreach (string pair in pairs)
            {
                int separator = pair.IndexOf('=');
                replacements[pair.Substring(0, separator)] = pair.Substring(separator + 1);
            }
        }

        /// <summary>
        /// The wizard classes the WizardExtension elements name, each created from its assembly (loaded by name).
        /// </summary>
        public List<IWizard> CreateWizards() =>
            this.root.Elements(Ns + "WizardExtension")
                .Select(x => (IWizard)Assembly.Load(x.Element(Ns + "Assembly").Value.Trim()).CreateInstance(x.Element(Ns + "FullClassName").Value.Trim(), false) ?? throw new TypeLoadException("No wizard class " + x.Element(Ns + "FullClassName").Value))
                .ToList();

        /// <summary>
        /// Collects the files below a Project or Folder element: source relative to the template's folder, target relative to the
        /// project's folder (both with backslashes), and whether its parameters are replaced.
        /// </summary>
        public void AddItems(XElement parent, string sourceFolder, string targetFolder, Dictionary<string, string> replacements, List<(string, string, bool)> items)
        {
            foreach (var element in parent.Elements())
            {
                if (element.Name == Ns + "Folder")
                {
                    string name = (string)element.Attribute("Name");
                    string target = HostSolution.Replace((string)element.Attribute("TargetFolderName"), replacements) ?? name;
                    this.AddItems(element, sourceFolder + name + "\\", targetFolder + target + "\\", replacements, items);
                }
                else if (element.Name == Ns + "ProjectItem")
                {
                    string name = element.Value.Trim();
                    string target = HostSolution.Replace((string)element.Attribute("TargetFileName"), replacements) ?? name;
                    items.Add((sourceFolder + name, targetFolder + target, ReplacesParameters(element)));
                }
            }
        }

        /// <summary>
        /// Writes a file of the template (a path relative to its folder) to the target path, with the replacements made when given.
        /// </summary>
        public void Write(string source, string target, Dictionary<string, string> replacements, List<string> written)
        {
            target = target.Replace('\\', Path.DirectorySeparatorChar);
            string sourcePath = Path.Combine(Path.GetDirectoryName(this.FullName), source.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (replacements == null)
            {
                File.Copy(sourcePath, target, true);
            }
            else
            {
                File.WriteAllText(target, HostSolution.Replace(File.ReadAllText(sourcePath), replacements));
            }

            written.Add(target);
        }

        /// <summary>
        /// The project name as an identifier: each character that can't be in one becomes "_", and a leading digit gets "_" before it.
        /// </summary>
        private static string SafeName(string name)
        {
            string safe = Regex.Replace(name, @"[^\p{L}\p{Nd}_.]", "_");
            return char.IsDigit(safe[0]) ? "_" + safe : safe;
        }

        private string Data(string name) => this.root.Element(Ns + "TemplateData")?.Element(Ns + name)?.Value;
    }

    /// <summary>
    /// Stand-in for Visual Studio's New Project dialog. File.NewProject opens it on a category and template
    /// (/category:"…" /template:"…"); its user is played by ProjectName and Location: when both are set, the project is created from
    /// that template in Location\ProjectName and added to the open solution; when not, the user closed the dialog. A wizard's
    /// cancel closes it with nothing created.
    /// </summary>
    public class HostNewProjectDialog
    {
        private readonly VisualStudio dte;

        public HostNewProjectDialog(VisualStudio dte)
        {
            this.dte = dte;
        }

        public string ProjectName { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// Whether the last run of the dialog was cancelled by a template wizard.
        /// </summary>
        public bool Cancelled { get; private set; }

        internal void Show(string arguments)
        {
            this.Cancelled = false;
            string category = Regex.Match(arguments, "/category:\"([^\"]*)\"").Groups[1].Value;
            string name = Regex.Match(arguments, "/template:\"([^\"]*)\"").Groups[1].Value;
            if (this.ProjectName == null || this.Location == null)
            {
                return;
            }

            var template = VsTemplate.Installed(this.dte.ProjectTemplateFolders).FirstOrDefault(x => !x.Hidden && x.Name == name && x.Category == category);
            if (template == null)
            {
                throw new FileNotFoundException("The New Project dialog lists no template " + name + " under " + category + ".");
            }

            try
            {
                this.dte.Solution.AddFromTemplate(template.FullName, Path.Combine(this.Location, this.ProjectName), this.ProjectName, false);
            }
            catch (WizardCancelledException)
            {
                this.Cancelled = true;
            }
        }
    }
}
