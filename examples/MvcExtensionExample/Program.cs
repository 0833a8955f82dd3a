using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.KendoUI.Mvc.VSPackage;
using Telerik.VSX.WizardEngine.UI;
using VisualStudioHost;

namespace MvcExtensionExample
{
    /// <summary>
    /// Plays Visual Studio: copies the sample MVC project to a temporary folder, opens it in the Visual Studio stand-in, loads the
    /// package as Visual Studio does, then executes Convert, Configure (another skin) and Upgrade (a newer distribution) through the
    /// package's command target, printing after each what changed in the project folder; then Create project through the New
    /// Project dialog and a run of the simplified template, printing the new projects' files and configuration.
    /// </summary>
    public static class Program
    {
        private const string InstallFoldersVariable = "TELERIK_VSX_INSTALL_KendoUIMvc";

        public static int Main()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MvcData");
            string work = Path.Combine(Path.GetTempPath(), "MvcExtensionExample-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string projectFolder = Path.Combine(work, "MvcApp");
            CopyFolder(Path.Combine(data, "MvcApp"), projectFolder);
            string olderDistribution = Path.Combine(data, "KendoUI", "2015.1.224.545");
            string newerDistribution = Path.Combine(data, "KendoUI", "2015.2.805.545");
            Console.WriteLine("Sample project: " + projectFolder);

            var visualStudio = new VisualStudio(Path.Combine(work, "MvcApp.sln"));
            visualStudio.Select(visualStudio.OpenProject(Path.Combine(projectFolder, "MvcApp.csproj")));
            var package = new VsPackage();
            ((IVsPackage)package).SetSite(visualStudio);
            var commands = (IOleCommandTarget)package;

            Environment.SetEnvironmentVariable(InstallFoldersVariable, olderDistribution);
            Execute(commands, CommandIds.CommandName.ConvertProject, projectFolder, "Convert to the distribution 2015.1.224");

            WizardForm.UserChoices["SkinName"] = "silver";
            Execute(commands, CommandIds.CommandName.ConfigureProject, projectFolder, "Configure with the silver skin");
            WizardForm.UserChoices.Clear();

            Environment.SetEnvironmentVariable(InstallFoldersVariable, olderDistribution + Path.PathSeparator + newerDistribution);
            Execute(commands, CommandIds.CommandName.UpgradeProject, projectFolder, "Upgrade to the newer distribution (2015.2.805)");

            // Create project: the New Project dialog's user enters ShopSite; the template's wizard's user takes MVC 5 and Razor (the
            // first choices) and the silver skin.
            visualStudio.ProjectTemplateFolders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectTemplates"));
            visualStudio.NewProjectDialog.ProjectName = "ShopSite";
            visualStudio.NewProjectDialog.Location = work;
            WizardForm.UserChoices["SkinName"] = "silver";
            Guid commandSet = GuidList.MainCmdSet;
            int result = commands.Exec(ref commandSet, (uint)CommandIds.CommandName.CreateProject, 0, IntPtr.Zero, IntPtr.Zero);
            PrintNewProject(Path.Combine(work, "ShopSite"), string.Format("Create project ShopSite: MVC 5, Razor, silver skin (CreateProject 4368, result {0})", result));
            WizardForm.UserChoices.Clear();

            // The simplified template (MVC 4, Razor), created as Visual Studio's automation model does, in Visual Studio 2013, with the
            // stand-in distribution built for MVC 4.
            visualStudio.Version = "12.0";
            Environment.SetEnvironmentVariable(InstallFoldersVariable, Path.Combine(data, "KendoUI", "2014.3.1119.440"));
            var solution = (EnvDTE80.Solution2)visualStudio.Solution;
            solution.AddFromTemplate(solution.GetProjectTemplate("Telerik C# MVC 4 Web Application", "CSharp"), Path.Combine(work, "ShopSite4"), "ShopSite4", false);
            PrintNewProject(Path.Combine(work, "ShopSite4"), "Simplified template: ShopSite4, MVC 4, Razor, Visual Studio 12.0 (Solution2.AddFromTemplate)");

            Directory.Delete(work, true);
            return 0;
        }

        /// <summary>
        /// The files of the new project, then the lines of its project file (items of the copied files aside), configuration files and
        /// layouts that name the distribution (the templates name none, so each comes from the configuration).
        /// </summary>
        private static void PrintNewProject(string folder, string title)
        {
            Console.WriteLine();
            Console.WriteLine("== {0} ==", title);
            var files = Snapshot(folder);
            foreach (var file in files.Keys.OrderBy(x => x, StringComparer.Ordinal))
            {
                Console.WriteLine("+ " + file);
            }

            Console.WriteLine("Configuration:");
            foreach (var file in files.Where(x => !x.Key.EndsWith(".js") && !x.Key.EndsWith(".css") && !x.Key.Contains("EditorTemplates")).OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                foreach (var line in file.Value.Where(x => x.IndexOf("kendo", StringComparison.OrdinalIgnoreCase) >= 0 && !x.Contains("<Content Include=")))
                {
                    Console.WriteLine("  {0}: {1}", file.Key, line.Trim());
                }
            }
        }

        private static void Execute(IOleCommandTarget commands, CommandIds.CommandName command, string projectFolder, string title)
        {
            var before = Snapshot(projectFolder);
            Guid commandSet = GuidList.MainCmdSet;
            int result = commands.Exec(ref commandSet, (uint)command, 0, IntPtr.Zero, IntPtr.Zero);
            var after = Snapshot(projectFolder);

            Console.WriteLine();
            Console.WriteLine("== {0} ({1} {2}, result {3}) ==", title, command, (uint)command, result);
            if (before.Count == after.Count && before.All(x => after.ContainsKey(x.Key) && x.Value.SequenceEqual(after[x.Key])))
            {
                Console.WriteLine("(no change)");
            }

            foreach (var file in after.Keys.Union(before.Keys).OrderBy(x => x, StringComparer.Ordinal))
            {
                string[] old, now;
                before.TryGetValue(file, out old);
                after.TryGetValue(file, out now);
                if (old == null)
                {
                    Console.WriteLine("+ " + file);
                }
                else if (now == null)
                {
                    Console.WriteLine("- " + file);
                }
                else if (!old.SequenceEqual(now))
                {
                    Console.WriteLine("~ " + file);
                    if (Path.GetExtension(file) != ".dll")
                    {
                        PrintChangedLines(old, now);
                    }
                }
            }
        }

        /// <summary>
        /// The lines only the old text has (-) and those only the new text has (+).
        /// </summary>
        private static void PrintChangedLines(string[] old, string[] now)
        {
            var remaining = now.ToList();
            foreach (var line in old)
            {
                if (!remaining.Remove(line))
                {
                    Console.WriteLine("    - " + line.Trim());
                }
            }

            var kept = old.ToList();
            foreach (var line in now)
            {
                if (!kept.Remove(line))
                {
                    Console.WriteLine("    + " + line.Trim());
                }
            }
        }

        private static Dictionary<string, string[]> Snapshot(string folder) =>
            Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .ToDictionary(x => x.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'), File.ReadAllLines);

        private static void CopyFolder(string source, string target)
        {
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }
    }
}
